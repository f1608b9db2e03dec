using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

using UnityEngine;
using Xunit;

using Zenrorel.Net.Auth.Kongregate;

namespace Zenrorel.Tests
{
	/// <summary>
	/// Each test runs on a freshly opened page with the Kongregate stand-in, through KongregateApi.Instance.
	/// </summary>
	public class KongregateApiTests
	{
		private readonly KongregateApi api;

		public KongregateApiTests()
		{
			Application.OpenPage("kongregate.js");
			api = KongregateApi.Instance;
		}

		[Fact]
		public void InstanceIsOneObjectNamedKongregateApi()
		{
			Assert.Same(api, KongregateApi.Instance);
			Assert.Equal("KongregateApi", api.gameObject.name);
			Assert.Same(api.gameObject, GameObject.Find("KongregateApi"));
		}

		[Fact]
		public void InitAsTheGuestFailsTheSignInThenInitializes()
		{
			var events = new List<string>();
			api.UserSignedInFailed += (sender, args) => events.Add("UserSignedInFailed");
			api.Initialized += (sender, args) => events.Add("Initialized");

			api.Init();

			Assert.Equal(new[] { "UserSignedInFailed", "Initialized" }, events);
			Assert.True(api.IsInitialized);
			Assert.True(api.IsGuest);
		}

		[Fact]
		public async Task InitWithoutKongregateOnThePageFailsAfterFiveSeconds()
		{
			Application.OpenPage();
			KongregateApi own = new GameObject("Game").AddComponent<KongregateApi>();
			var failed = new TaskCompletionSource<bool>();
			own.InitializationFailed += (sender, args) => failed.TrySetResult(true);
			Stopwatch watch = Stopwatch.StartNew();

			own.Init();

			Assert.Same(failed.Task, await Task.WhenAny(failed.Task, Task.Delay(TimeSpan.FromSeconds(10))));
			Assert.InRange(watch.Elapsed.TotalSeconds, 4.9, 10);
			Assert.False(own.IsInitialized);
		}

		[Fact]
		public void ShowRegistrationBoxSignsTheAccountIn()
		{
			int signedIn = 0;
			api.UserSignedIn += (sender, args) => signedIn++;

			api.ShowRegistrationBox();

			Assert.Equal(1, signedIn);
			Assert.False(api.IsGuest);
			Assert.Equal(1001, api.UserId);
			Assert.Equal("ada", api.UserName);
			Assert.Equal("ada-token", api.GameAuthToken);
		}

		[Fact]
		public void ItemListsComeBackToTheirCallbacks()
		{
			api.ShowRegistrationBox();
			KongregateResult mine = null, named = null, unknown = null;

			api.RequestUserItemList(result => mine = result);
			api.RequestUserItemList("brook", result => named = result);
			api.RequestUserItemList("nobody", result => unknown = result);

			Assert.Equal(new[] { "sword" }, Identifiers(mine));
			Assert.Equal(new[] { "shield" }, Identifiers(named));
			Assert.False(unknown.Success);
			Assert.Equal("Unknown Error", unknown.Error);
		}

		[Fact]
		public void PurchaseItemsAnswersUnpaidUntilPaid()
		{
			api.ShowRegistrationBox();
			int purchased = 0;
			api.ItemPurchased += (sender, args) => purchased++;
			KongregateResult unpaid = null, paid = null, empty = null, items = null;

			api.PurchaseItems(new[] { "potion" }, result => unpaid = result);
			Application.ExternalEval("store.paid = true");
			api.PurchaseItems(new[] { "potion", "shield" }, result => paid = result);
			api.PurchaseItems(new string[0], result => empty = result);
			api.RequestUserItemList(result => items = result);

			Assert.False(unpaid.Success);
			Assert.Equal("Unknown Error", unpaid.Error);
			Assert.True(paid.Success);
			Assert.Equal(1, purchased);
			Assert.Null(empty);
			Assert.Equal(new[] { "sword", "potion", "shield" }, Identifiers(items));
		}

		[Fact]
		public void PurchaseItemsRemoteAndTheKredDialogReachThePage()
		{
			int purchased = 0;
			api.ItemPurchased += (sender, args) => purchased++;
			KongregateResult remote = null;
			Application.ExternalEval("store.paid = true");

			api.PurchaseItemsRemote("order-7", result => remote = result);
			api.ShowKredPurchaseDialog("offers");

			Assert.True(remote.Success);
			Assert.Equal(1, purchased);
			Assert.Equal("order-7", Application.Evaluate("store.shown.orderInfo"));
			Assert.Equal("offers", Application.Evaluate("store.shown.kredPurchaseDialog"));
		}

		[Fact]
		public void MessagesAndPostsArriveUnchanged()
		{
			const string text = "say \"hi\" \\ then\nbye";

			api.OnlinePrivateMessage(text);
			api.ShowFeedPostBox(text);
			api.DisplayChatMessage(text, "ada");
			api.ShowTab(text, text, 2.5f);

			Assert.Equal(text, Application.Evaluate("store.shown.privateMessage"));
			Assert.Equal(text, Application.Evaluate("store.shown.feedPostBox"));
			Assert.Equal(text, Application.Evaluate("store.shown.chatMessage.message"));
			Assert.Equal("ada", Application.Evaluate("store.shown.chatMessage.userName"));
			Assert.Equal(text, Application.Evaluate("store.shown.tab.name"));
			Assert.Equal(text, Application.Evaluate("store.shown.tab.description"));
			Assert.Equal(2.5, Application.Evaluate("store.shown.tab.options.size"));
		}

		[Fact]
		public void ResizeGameAndSubmitStatArrive()
		{
			api.ResizeGame(800, 600);
			api.SubmitStat("wins", 3);

			Assert.Equal("800x600", Application.Evaluate("store.shown.gameSize.width + 'x' + store.shown.gameSize.height"));
			Assert.Equal("wins=3", Application.Evaluate("store.shown.stat.name + '=' + store.shown.stat.value"));
		}

		private static IEnumerable<string> Identifiers(KongregateResult result)
		{
			Assert.True(result.Success);
			return JsonDocument.Parse((string)result.Data).RootElement.GetProperty("data").EnumerateArray()
				.Select(item => item.GetProperty("identifier").GetString());
		}
	}
}
