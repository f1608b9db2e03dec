using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Zenrorel.Net.Auth.Kongregate
{
    /// <summary>
    /// Provides a wrapper for the Kongregate API.
    /// </summary>
    /// <example>
    /// <item>
    /// <code>
    /// using System;
    /// 
    /// using UnityEngine;
    /// 
    /// public class Foo : MonoBehaviour
    /// {
    ///     public bool loaded = false;
    /// 
    ///     private void Start()
    ///     {
    ///         KongregateApi.Instance.Init();
    ///         KongregateApi.Instance.Initialized += Initialized;
    ///     }
    ///     
    ///     private void Initialized(object sender, EventArgs args)
    ///     {
    ///         loaded = true;
    ///     }
    /// }
    /// </code>
    /// </item>
    /// </example>
    public class KongregateApi : Core.Singleton<KongregateApi>
    {
        /// <summary>
        /// Indicates if the API have been initialized and the underlying js api is ready to use.
        /// </summary>
        /// <value><c>true</c> if the api is initialized; otherwise, <c>false</c>.</value>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Get the Kongregate user id of the user currently logged in.
        /// </summary>
        /// <value>The user identifier.</value>
        /// <remarks>
        /// If the user is a guest account, id 0 and name "Guest" is returned
        /// </remarks>
        public int UserId { get; private set; }
        /// <summary>
        /// Gets the name of the user currently logged in.
        /// </summary>
        /// <value>The name of the user id.</value>
        /// <remarks>
        /// If the user is a guest account, name "Guest" is returned
        /// </remarks>
        public string UserName { get; private set; }
        /// <summary>
        /// Get the current GameAuthToken.
        /// </summary>
        /// <value>The game auth token.</value>
        public string GameAuthToken { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the current logged in user is a Guest Kongregate account.
        /// </summary>
        /// <value><c>true</c> if this instance is guest; otherwise, <c>false</c>.</value>
        public bool IsGuest { get { return UserId == 0 || UserName == "Guest"; } }

        public event EventHandler Initialized;
        public event EventHandler InitializationFailed;
        public event EventHandler UserSignedIn;
        public event EventHandler UserSignedInFailed;
        public event EventHandler ItemPurchased;

        /// <summary>
        /// Maps a request id to the callback waiting for its reply. An entry stays until a reply
        /// with that id arrives.
        /// </summary>
        private IDictionary<int, Action<KongregateResult>> callbacks = new Dictionary<int, Action<KongregateResult>>();
        /// <summary>
        /// Static and only ever incremented, so ids are never reused while the process lives.
        /// </summary>
        private static int nextCallbackId = 0;

        private const string AUTHENTICATE_REST_URL      = "/api/authenticate.json?user_id={1}&game_auth_token={2}&api_key={0}";
        private const string ITEMS_REST_URL             = "/api/items.json?api_key={0}";
        private const string PRIVATE_MESSAGE_REST_URL   = "/api/private_message";
        private const string USER_INFO_REST_URL         = "/api/user_info.json";
        private const string USER_ITEMS_REST_URL        = "/api/user_items.json?api_key={0}&user_id={1}";
        private const string USE_ITEM_REST_URL          = "/api/use_item.json";

        /// <summary>
        /// Your game's Kongregate API key which be found on the MTX dashboard.
        /// </summary>
        public string apiKey;

        #region MonoBehaviour Methods

        private void Awake()
        {
            // Replies from the page are sent by SendMessage to the object named 'KongregateApi',
            // so it must survive scene loads.
            DontDestroyOnLoad(gameObject);

            // With these defaults IsGuest is true until a sign-in reply arrives.
            IsInitialized = false;
            UserId = 0;
            UserName = "Guest";
            GameAuthToken = string.Empty;
        }

        #endregion

        /// <summary>
        /// Deferrs the initial API to the underlying kongregate js API.
        /// </summary>
        public void Init()
        {
            // The strings name the receiving GameObject and method; renaming either stops the
            // reply. The check does nothing when the support script is absent.
            Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){ kongregateUnitySupport.initAPI('KongregateApi', 'OnKongregateAPILoaded');};");
            // Raises InitializationFailed if no reply came within 5 seconds. A later reply still
            // sets IsInitialized and raises Initialized.
            Invoke("CheckApiInitialization", 5);
        }

        #region Methods

        #region KongregateAPI Methods

        /// <summary>
        /// Attempts to retrieve the list of items owned by the currently logged in user of the current game. 
        /// </summary>
        /// <param name="callback"></param>
        public void RequestUserItemList(Action<KongregateResult> callback)
        {
            RequestUserItemList(null, callback);
        }

        /// <summary>
        /// Attempts to retrieve the list of Items owned by the usernamed user of the current game.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="callback">Callback.</param>
        public void RequestUserItemList(string userName, Action<KongregateResult> callback)
        {
            int id = RegisterCallback(callback);
            // Null is sent as the JS literal null rather than a quoted string.
            string user = userName == null ? "null" : "\"" + EscapeJsString(userName) + "\"";
            // The reply is joined as "id|success|json"; the handler reads fields by position, so
            // this order must match it.
            Application.ExternalEval("kongregate.mtx.requestUserItemList(" + user + ", function(result){" +
                "\tvar data = JSON.stringify(result); " +
                "\tvar params = [" + id + ", result.success, data].join('|');" +
                "\tkongregateUnitySupport.getUnityObject().SendMessage('KongregateApi', 'OnKongregateRequestUserItemList', params);" +
                "});");
        }

        /// <summary>
        /// Attempts to make purchases of one or more items. The documentation for the Kongregate API states that
        /// "there is no check to ensure that the buyerRef matches that of the logged in player", so purchasing an
        /// item on behalf of another player would be a pain in the ass and not worth it.
        /// 
        /// This function needs to be called from a click event due to the fact that the game has a popup restrictor
        /// which triggers if the player is using any method to get past flash and onto the browser popups.
        /// </summary>
        /// <param name="items">Items.</param>
        /// <param name="callback">Callback.</param>
        public void PurchaseItems(string[] items, Action<KongregateResult> callback)
        {
            // An empty array registers no callback, so the callback is never called. A null array
            // throws.
            if (items.Length != 0)
            {
                int id = RegisterCallback(callback);
                
                string data = string.Empty;
                // Each item is escaped and quoted, followed by ", ".
                foreach (string item in items)
                    data += "\"" + EscapeJsString(item) + "\", ";
                data.Substring(0, data.Length - 2);
                
                Application.ExternalEval("kongregate.mtx.purchaseItems([" + data + "], function(result){" +
                    "\tvar params = [" + id + ", result.success].join('|');" +
                    "\tkongregateUnitySupport.getUnityObject().SendMessage('KongregateApi', 'OnKongregatePurchaseItems', params);" +
                    "});");
            }
        }

        /// <summary>
        /// http://developers.kongregate.com/docs/client/purchaseItemsRemote
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <param name="callback"></param>
        public void PurchaseItemsRemote(string orderInfo, Action<KongregateResult> callback)
        {
            int id = RegisterCallback(callback);
            Application.ExternalEval("kongregate.mtx.purchaseItemsRemote(\"" + EscapeJsString(orderInfo) + "\", function(result){" + 
                "\tvar data = JSON.stringify(result); " +
                "\tvar params = [" + id + ", result.success, data].join('|');" +
                "\tkongregateUnitySupport.getUnityObject().SendMessage('KongregateApi', 'OnKongregatePurchaseItemsRemote', params);" +
                "});");
        }

        /// <summary>
        /// Triggers an ingame window for purchasing Kreds with the specified currency.
        /// Dialog size: 750x300
        /// 
        /// This function needs to be called from a click event due to the fact that the game has a popup restrictor 
        /// which triggers if the player is using any method to get past flash and onto the browser popups.
        /// </summary>
        /// <param name="purchaseMethod">The currency code for the purchase method you want to direct the user to.</param>
        public void ShowKredPurchaseDialog(string purchaseMethod)
        {
            // ExternalCall passes the arguments as values, so they need no escaping. The
            // ExternalEval calls build source text and must escape.
            Application.ExternalCall("kongregate.mtx.showKredPurchaseDialog", purchaseMethod);
        }

        #endregion
        #region KongregateAPI Services Methods

        public void OnlinePrivateMessage(string content)
        {
            Application.ExternalEval("kongregate.services.privateMessage({ content: \"" + EscapeJsString(content) + "\"});");
        }

        public void ResizeGame(int width, int height)
        {
            Application.ExternalCall("kongregate.services.resizeGame", width, height);
        }

        public void ShowFeedPostBox(string content)
        {
            Application.ExternalCall("kongregate.services.showFeedPostBox", content);
        }

        public void ShowRegistrationBox()
        {
            // The login listener is added to the page once, so each login sends one sign-in message.
            Application.ExternalEval(
                "kongregate.services.kongregateApiLogin || kongregate.services.addEventListener('login', kongregate.services.kongregateApiLogin = function(){" +
                    "\tvar services = kongregate.services;" +
                    "\tvar params=[services.getUserId(), services.getUsername(), services.getGameAuthToken()].join('|');" +
                    "\tkongregateUnitySupport.getUnityObject().SendMessage('KongregateApi', 'OnKongregateUserSignedIn', params);" +
                "});"
            );
            Application.ExternalCall("kongregate.services.showRegistrationBox");
        }
        #endregion

        #region KongregateAPI Chat Methods

        public void DisplayChatMessage(string message, string userName)
        {
            Application.ExternalCall("kongregate.chat.displayMessage", message, userName);
        }

        public void ShowTab(string name, string description, float size)
        {
            Application.ExternalEval("kongregate.chat.showTab(\"" + EscapeJsString(name) + "\", \"" + EscapeJsString(description) + "\", {size:" + size + "});");
        }

        #endregion

        #region KongregateAPI Stats Methods

        public void SubmitStat(string statName, int value)
        {
            Application.ExternalCall("kongregate.stats.submit", statName, value);
        }
        #endregion
        #region KongregateAPI REST Methods

        /// <summary>
        ///     Authenticate PARAMETERS - REQUIRED: api_key, user_id, game_auth_token; OPTIONAL: callback.
        /// </summary>
        public void Authenticate(string userId, string gameAuthToken, Action<KongregateRESTResult> callback)
        {
            // Placeholders are by index: {0} apiKey, {1} userId, {2} gameAuthToken, whatever their
            // order in the template.
            StartCoroutine(DoGetRequest(string.Format(AUTHENTICATE_REST_URL, apiKey, userId, gameAuthToken), callback));
        }

        public void RequestAvailableItems(Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoGetRequest(string.Format(ITEMS_REST_URL, apiKey), callback));
        }

        /// <summary>
        ///     Offline Private Message
        /// </summary> 
        /// <param name="userId">The user id.</param>
        /// <param name="content">The content.</param>
        public void OfflinePrivateMessage(int userId, string content, Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoPostRequest(PRIVATE_MESSAGE_REST_URL, new Dictionary<string,string> {{"api_key", apiKey}, {"user_id", userId.ToString()}, {"content", content}}, callback));
        }
        /// <summary>
        ///     Offline Private Message sent to users username.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="content">The content.</param>
        public void OfflinePrivateMessage(string userName, string content, Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoPostRequest(PRIVATE_MESSAGE_REST_URL, new Dictionary<string,string> {{"api_key", apiKey}, {"username", userName}, {"content", content}}, callback));
        }

        /// <summary>
        ///     Get Game User Info
        /// </summary>
        /// <param name="userId">The user id.</param>
        public void UserInfo(int userId, Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoGetRequest(USER_INFO_REST_URL + string.Format("?user_id={0}", userId), callback));
        }

        /// <summary>
        ///     Get Game User Info
        /// </summary>
        /// <param name="userName">The user name.</param>
        public void UserInfo(string userName, Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoGetRequest(USER_INFO_REST_URL + string.Format("?username={0}", userName), callback));
        }

        public void UseItem(string gameAuthToken, string userId, string itemId, Action<KongregateRESTResult> callback)
        {
            StartCoroutine(DoPostRequest(USE_ITEM_REST_URL, new Dictionary<string, string>
                {{"api_key", apiKey},
                    {"game_auth_token", gameAuthToken},
                    {"user_id", userId},
                    {"id", itemId}
                }, callback));
        }

        #endregion

        #region Rest helpers
        private IEnumerator DoGetRequest(string url, Action<KongregateRESTResult> callback)
        {
            // Logs only the part before '?', so the api_key and token in the query stay out of the
            // log.
            Debug.Log("DoGetRequest " + url.Split('?')[0]);

            WWW www = new WWW(url);
            yield return www;

            ProcessRequestResult(www, callback);
        }
        
        private IEnumerator DoPostRequest(string url, IDictionary<string, string> data, Action<KongregateRESTResult> callback)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> param in data)
            {
                form.AddField(param.Key, param.Value);
            }

            // Passing form data makes WWW send a POST.
            WWW www = new WWW(url, form.data);
            yield return www;

            ProcessRequestResult(www, callback);
        }

        private void ProcessRequestResult(WWW www, Action<KongregateRESTResult> callback)
        {
            // A null error counts as success. Data holds the response text in both branches.
            if (www.error == null)
            {
                Debug.Log("ProcessRequestResult " + www.text);
                callback(new KongregateRESTResult {Success = true, Data = www.text});
            }
            else
            {
                Debug.Log("ProcessRequestResult " + www.error);
                callback(new KongregateRESTResult {Success = false, Error = www.error, Data = www.text});
            }
        }

        private int RegisterCallback(Action<KongregateResult> callback)
        {
            // Hands out 0, 1, 2, … in registration order.
            int id = nextCallbackId;
            callbacks.Add(id, callback);
            nextCallbackId++;
            return id;
        }

        private void CallCallback(int callbackId, KongregateResult result)
        {
            Action<KongregateResult> callback;
            // Unknown or already-used ids are ignored. The entry is removed only after the
            // callback returns, so it stays if the callback throws.
            if (callbacks.TryGetValue(callbackId, out callback))
            {
                callback(result);
                callbacks.Remove(callbackId);
            }
        }

        private static string EscapeJsString(string value)
        {
            // Null becomes an empty JS string.
            if (value == null) return string.Empty;
            // The output is only for use inside double-quoted JS literals. Backslashes are doubled
            // first so the ones added afterwards are not doubled again. Example: a"b becomes a\"b.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
        }
        #endregion

        #region Kongregate API callbacks from JS

        /// <summary>
        /// Receives user info in the same "id|name|token" form as a sign-in.
        /// </summary>
        public void OnKongregateAPILoaded(string userInfoString)
        {
            Debug.Log("Kongregate API LOADED");
            // Set before the handlers run, so subscribers already see IsInitialized true. The
            // sign-in events fire before Initialized.
            IsInitialized = true;
            OnKongregateUserSignedIn(userInfoString);
            OnInitialized();
        }

        public void OnKongregateUserSignedIn(string userInfoString)
        {
            Debug.Log("Kongregate User Signed In");
            string[] userInfo = userInfoString.Split('|');
            // Throws on a non-numeric id. Fewer than three fields throws an index error.
            UserId = Int32.Parse(userInfo[0]);
            UserName = userInfo[1];
            GameAuthToken = userInfo[2];
            
            Debug.Log(UserId);
            Debug.Log(UserName);    
            // A guest counts as a failed sign-in, so loading as a guest raises UserSignedInFailed.
            if (!IsGuest)
            {
                OnUserSignedIn();
            }
            else
            {
                OnUserSignedInFailed();
            }
        }

        /// <summary>
        /// Runs once, 5 seconds after Init.
        /// </summary>
        private void CheckApiInitialization()
        {
            if (!IsInitialized)
            {
                OnInitializationFailed();
            }
        }

        public void OnKongregatePurchaseItems(string parameters)
        {
            Debug.Log("OnKongregatePurchaseItems");
            Debug.Log(parameters);
            string[] results = parameters.Split('|');
            int callbackId = Int32.Parse(results[0]);
            // Boolean.Parse ignores case, so the "true"/"false" produced by the JS join parses.
            // Any other text throws.
            bool success = Boolean.Parse(results[1]);

            // The purchase reply carries only the id and the success flag, so there is no data to
            // pass on.
            KongregateResult result = new KongregateResult {Success = success, Data = String.Empty};
            // The reply has no error detail, so a fixed message is used.
            if (!success) result.Error = "Unknown Error";
            CallCallback(callbackId, result);
            if (success) OnItemPurchased();
        }

        public void OnKongregatePurchaseItemsRemote(string parameters)
        {
            Debug.Log("OnKongregatePurchaseItemsRemote");
            Debug.Log(parameters);
            string[] results = parameters.Split(new[] {'|'}, 3);
            int callbackId = Int32.Parse(results[0]);
            bool success = Boolean.Parse(results[1]);
            string data = results[2];

            KongregateResult result = new KongregateResult {Success = success, Data = data};
            if (!success) result.Error = "Unknown Error";
            CallCallback(callbackId, result);
            if (success) OnItemPurchased();
        }

        public void OnKongregateRequestUserItemList(string parameters)
        {
            Debug.Log("OnKongregateRequestUserItemList");
            Debug.Log(parameters);
            string[] results = parameters.Split(new[] {'|'}, 3);
            int callbackId = Int32.Parse(results[0]);
            bool success = Boolean.Parse(results[1]);
            string data = results[2];

            KongregateResult result = new KongregateResult {Success = success, Data = data};
            if (!success) result.Error = "Unknown Error";
            CallCallback(callbackId, result);
        }

        #endregion
        #endregion

        #region Event Methods

        private void OnInitialized()
        {
            // The event is null when there are no subscribers.
            if (Initialized != null) Initialized(this, EventArgs.Empty);
        }

        private void OnInitializationFailed()
        {
            if (InitializationFailed != null) InitializationFailed(this, EventArgs.Empty);
        }

        private void OnUserSignedIn()
        {
            if (UserSignedIn != null) UserSignedIn(this, EventArgs.Empty);
        }

        private void OnUserSignedInFailed()
        {
            if (UserSignedInFailed != null) UserSignedInFailed(this, EventArgs.Empty);
        }

        private void OnItemPurchased()
        {
            if (ItemPurchased != null) ItemPurchased(this, EventArgs.Empty);
        }
        #endregion
    }
}
