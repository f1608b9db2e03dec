/*
 * Tests KongregateApi against a page opened from kongregate.js, with the assertions reading back
 * callbacks, raised events and what the page recorded under store. The constructor opens a fresh
 * page for each test, takes KongregateApi.Instance and copies the page's store.apiKey into it.
 * Tests change page state with Application.ExternalEval, such as paying, renaming an item or
 * replacing a page function, and read state back with Application.Evaluate. Most assertions follow
 * the calls directly, so the tests expect each callback to have run before its call returns. The
 * Json and Identifiers helpers parse a result's Data as JSON.
 */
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
		/// <summary>
		/// Assigned in the constructor, which xUnit runs anew before every test, so each test
		/// starts on a page opened just for it.
		/// </summary>
		private readonly KongregateApi api;

		public KongregateApiTests()
		{
			// OpenPage replaces Application.page, so store changes made by an earlier test are
			// gone, and the page's unityInstance.SendMessage reaches GameObjects by name.
			Application.OpenPage("kongregate.js");
			api = KongregateApi.Instance;
			// Evaluate turns the page's JS string into a .NET string, so the cast holds as long as
			// store.apiKey is a string.
			api.apiKey = (string)Application.Evaluate("store.apiKey");
		}

		[Fact]
		public void InstanceIsOneObjectNamedKongregateApi()
		{
			Assert.Same(api, KongregateApi.Instance);
			Assert.Equal("KongregateApi", api.gameObject.name);
			// Find returns the first GameObject in the static list with that name, which is how
			// the page's SendMessage to "KongregateApi" reaches this component.
			Assert.Same(api.gameObject, GameObject.Find("KongregateApi"));
		}

		[Fact]
		public void InitAsTheGuestFailsTheSignInThenInitializes()
		{
			var events = new List<string>();
			api.UserSignedInFailed += (sender, args) => events.Add("UserSignedInFailed");
			api.Initialized += (sender, args) => events.Add("Initialized");

			// With the page's starting account, the test expects the sign-in failure before
			// Initialized, and both during Init.
			api.Init();

			Assert.Equal(new[] { "UserSignedInFailed", "Initialized" }, events);
			Assert.True(api.IsInitialized);
			Assert.True(api.IsGuest);
		}

		[Fact]
		public async Task InitWithoutKongregateOnThePageFailsAfterFiveSeconds()
		{
			// Opening with no script files leaves an empty page, so nothing on the page answers
			// Init and failure is expected from a timer.
			Application.OpenPage();
			// A separate component on its own GameObject; AddComponent runs its Awake.
			KongregateApi own = new GameObject("Game").AddComponent<KongregateApi>();
			// The failure event may come later on another thread, so it is awaited through a
			// TaskCompletionSource, and TrySetResult ignores a second raise.
			var failed = new TaskCompletionSource<bool>();
			own.InitializationFailed += (sender, args) => failed.TrySetResult(true);
			Stopwatch watch = Stopwatch.StartNew();

			own.Init();

			// WhenAny returns the failed task only if the event came before the ten-second delay;
			// otherwise the delay wins and Assert.Same fails instead of the test hanging.
			Assert.Same(failed.Task, await Task.WhenAny(failed.Task, Task.Delay(TimeSpan.FromSeconds(10))));
			// The 4.9 lower bound leaves 0.1 s of timer slack below five seconds; a failure at 0.2
			// s, for example, would fall outside the range.
			Assert.InRange(watch.Elapsed.TotalSeconds, 4.9, 10);
			Assert.False(own.IsInitialized);
		}

		[Fact]
		public void ShowRegistrationBoxSignsTheAccountIn()
		{
			int signedIn = 0;
			api.UserSignedIn += (sender, args) => signedIn++;

			// The registration box is expected to sign in account 1001 "ada" and raise
			// UserSignedIn exactly once before the call returns.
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
			// accounts[1] is the account the named request below asks for as "brook"; the "|"
			// checks that an identifier holding a separator comes back intact.
			Application.ExternalEval("store.accounts[1].items[0].identifier = 'shield|oak'");
			KongregateResult mine = null, named = null, unknown = null;

			api.RequestUserItemList(result => mine = result);
			api.RequestUserItemList("brook", result => named = result);
			// An unknown user name is expected to fail with the error text "Unknown Error" rather
			// than return an empty list.
			api.RequestUserItemList("nobody", result => unknown = result);

			Assert.Equal(new[] { "sword" }, Identifiers(mine, "data"));
			Assert.Equal(new[] { "shield|oak" }, Identifiers(named, "data"));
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

			// Until store.paid is set, the page refuses the purchase; setting it lets the later
			// purchases succeed.
			api.PurchaseItems(new[] { "potion" }, result => unpaid = result);
			Application.ExternalEval("store.paid = true");
			api.PurchaseItems(new[] { "potion", "shield" }, result => paid = result);
			// An empty item array is expected never to call back, so empty stays null.
			api.PurchaseItems(new string[0], result => empty = result);
			api.RequestUserItemList(result => items = result);

			Assert.False(unpaid.Success);
			Assert.Equal("Unknown Error", unpaid.Error);
			Assert.True(paid.Success);
			// Only the paid purchase raises ItemPurchased, so the count is 1.
			Assert.Equal(1, purchased);
			Assert.Null(empty);
			// The paid items follow the starting "sword" in order, and the refused potion is not
			// added.
			Assert.Equal(new[] { "sword", "potion", "shield" }, Identifiers(items, "data"));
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

			// Replacing the page function shows that the whole callback object reaches Data as
			// JSON, here with its own order field.
			Application.ExternalEval("kongregate.mtx.purchaseItemsRemote = function (orderInfo, callback) { callback({ success: true, order: orderInfo }); }");
			api.PurchaseItemsRemote("gold|50", result => remote = result);
			Assert.Equal("gold|50", Json(remote).GetProperty("order").GetString());
		}

		[Fact]
		public void MessagesAndPostsArriveUnchanged()
		{
			// The text holds quotes, a backslash and a newline, so equality checks that it reaches
			// the page unchanged.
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
			// Evaluate returns JS numbers as double, so the float 2.5f is compared as 2.5.
			Assert.Equal(2.5, Application.Evaluate("store.shown.tab.options.size"));
		}

		[Fact]
		public void ResizeGameAndSubmitStatArrive()
		{
			api.ResizeGame(800, 600);
			api.SubmitStat("wins", 3);

			// Joining the fields inside the page gives one string to compare; for example, 800 and
			// 600 make "800x600".
			Assert.Equal("800x600", Application.Evaluate("store.shown.gameSize.width + 'x' + store.shown.gameSize.height"));
			Assert.Equal("wins=3", Application.Evaluate("store.shown.stat.name + '=' + store.shown.stat.value"));
		}

		[Fact]
		public void AuthenticateChecksTheUsersToken()
		{
			api.ShowRegistrationBox();
			KongregateRESTResult valid = null, wrong = null;

			api.Authenticate(api.UserId.ToString(), api.GameAuthToken, result => valid = result);
			api.Authenticate(api.UserId.ToString(), "not-the-token", result => wrong = result);

			Assert.True(valid.Success);
			Assert.Equal("ada", Json(valid).GetProperty("username").GetString());
			Assert.False(wrong.Success);
			// WWW builds the error from the status, splitting the HttpStatusCode name into words,
			// so 403 gives "403 Forbidden".
			Assert.Equal("403 Forbidden", wrong.Error);
			// Data still holds the response body on failure, here JSON with success false.
			Assert.False(Json(wrong).GetProperty("success").GetBoolean());
		}

		[Fact]
		public void RequestAvailableItemsListsTheCatalog()
		{
			KongregateRESTResult items = null;

			api.RequestAvailableItems(result => items = result);

			Assert.True(items.Success);
			// The REST catalog is under "items", while client item lists use "data", hence
			// Identifiers' list name.
			Assert.Equal(new[] { "sword", "shield", "potion" }, Identifiers(items, "items"));
		}

		[Fact]
		public void OfflinePrivateMessagesReachTheAccountByIdAndByName()
		{
			KongregateRESTResult byId = null, byName = null;

			// Both messages go to the account brook, id 1002; the "&" and "+" would change meaning
			// if left unescaped in form or query text, so the joined result checks they arrive as
			// sent.
			api.OfflinePrivateMessage(1002, "tea & cake", result => byId = result);
			api.OfflinePrivateMessage("brook", "1 + 1 = 2", result => byName = result);

			Assert.True(byId.Success);
			Assert.True(byName.Success);
			Assert.Equal("tea & cake|1 + 1 = 2", Application.Evaluate("store.accounts[1].messages.join('|')"));
		}

		[Fact]
		public void UserInfoByIdAndByName()
		{
			KongregateRESTResult byId = null, byName = null, unknown = null;

			api.UserInfo(1002, result => byId = result);
			api.UserInfo("ada", result => byName = result);
			api.UserInfo("nobody", result => unknown = result);

			Assert.Equal("brook", Json(byId).GetProperty("username").GetString());
			Assert.Equal(1001, Json(byName).GetProperty("user_id").GetInt32());
			Assert.False(unknown.Success);
			// An unknown name comes back as HTTP 404, which WWW turns into "404 Not Found".
			Assert.Equal("404 Not Found", unknown.Error);
		}

		[Fact]
		public void UseItemRemovesTheItemOnce()
		{
			api.ShowRegistrationBox();
			KongregateRESTResult used = null, again = null;
			KongregateResult items = null;

			// Item id "1" is expected to name the user's only item; the second use finds it gone
			// and fails.
			api.UseItem(api.GameAuthToken, api.UserId.ToString(), "1", result => used = result);
			api.UseItem(api.GameAuthToken, api.UserId.ToString(), "1", result => again = result);
			api.RequestUserItemList(result => items = result);

			Assert.True(used.Success);
			Assert.False(again.Success);
			// The client item list is empty afterwards, so the REST removal shows through both
			// interfaces.
			Assert.Empty(Identifiers(items, "data"));
		}

		private static JsonElement Json(KongregateResult result)
		{
			// Data is expected to hold raw JSON text; the cast throws if it holds anything else.
			return JsonDocument.Parse((string)result.Data).RootElement;
		}

		private static IEnumerable<string> Identifiers(KongregateResult result, string listName)
		{
			// Select is lazy, so the identifiers are read when the assertion enumerates them.
			return Json(result).GetProperty(listName).EnumerateArray().Select(item => item.GetProperty("identifier").GetString());
		}
	}
}
