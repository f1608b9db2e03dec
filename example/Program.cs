// The host's part: in the Unity player on a Kongregate page, the page and a game script do this.
// Here it opens the page with the Kongregate stand-in and uses KongregateApi as a game script would.
using System;

using UnityEngine;

using Zenrorel.Net.Auth.Kongregate;

Application.OpenPage("kongregate.js");

KongregateApi api = KongregateApi.Instance;
// The field that the Unity inspector would set.
api.apiKey = (string)Application.Evaluate("store.apiKey");

api.Initialized += (sender, args) => Console.WriteLine("Initialized");
api.UserSignedInFailed += (sender, args) =>
{
	Console.WriteLine("Signed in as the guest: " + api.UserName + " (id " + api.UserId + "); showing the registration box");
	api.ShowRegistrationBox();
};
api.UserSignedIn += (sender, args) =>
{
	Console.WriteLine("Signed in: " + api.UserName + " (id " + api.UserId + ", token " + api.GameAuthToken + ")");
	api.RequestUserItemList(result => Console.WriteLine("Item list: " + result.Data));
	api.Authenticate(api.UserId.ToString(), api.GameAuthToken, result => Console.WriteLine("Authenticate: " + result.Data));
};
api.Init();
