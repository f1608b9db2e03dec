// A plain stand-in for the Kongregate page and site, not Kongregate's code: written from what
// KongregateApi sends, it serves the page's JS API (kongregateUnitySupport and kongregate) and the
// site's REST answers (serveRequest, which the UnityEngine stand-in's WWW calls) from the one small
// store below. Purchases answer unpaid unless a test's own call sets store.paid.
var store = {
	apiKey: 'example-game-api-key',
	guest: { id: 0, name: 'Guest', token: '', items: [] },
	accounts: [
		{ id: 1001, name: 'ada', token: 'ada-token', items: [{ id: 1, identifier: 'sword' }], messages: [] },
		{ id: 1002, name: 'brook', token: 'brook-token', items: [{ id: 2, identifier: 'shield' }], messages: [] }
	],
	catalog: [
		{ identifier: 'sword', name: 'Sword', price: 20 },
		{ identifier: 'shield', name: 'Shield', price: 10 },
		{ identifier: 'potion', name: 'Potion', price: 2 }
	],
	nextItemId: 3,
	paid: false,
	loginListeners: [],
	// What the page has been shown or sent, the last of each kind.
	shown: {}
};
// The signed-in user, at first the guest.
store.user = store.guest;

function findAccount(id, name) {
	return store.accounts.filter(function (account) { return account.id == id || account.name === name; })[0];
}

var kongregateUnitySupport = {
	initAPI: function (objectName, methodName) {
		unityInstance.SendMessage(objectName, methodName, [store.user.id, store.user.name, store.user.token].join('|'));
	},
	getUnityObject: function () { return unityInstance; }
};

var kongregate = {
	services: {
		getUserId: function () { return store.user.id; },
		getUsername: function () { return store.user.name; },
		getGameAuthToken: function () { return store.user.token; },
		addEventListener: function (type, listener) {
			if (type === 'login') store.loginListeners.push(listener);
		},
		// Signs the guest in as the first account; nothing when someone is signed in already.
		showRegistrationBox: function () {
			if (store.user !== store.guest) return;
			store.user = store.accounts[0];
			store.loginListeners.forEach(function (listener) { listener(); });
		},
		privateMessage: function (message) { store.shown.privateMessage = message.content; },
		resizeGame: function (width, height) { store.shown.gameSize = { width: width, height: height }; },
		showFeedPostBox: function (content) { store.shown.feedPostBox = content; }
	},
	mtx: {
		// Null is the signed-in user, a name that account.
		requestUserItemList: function (userName, callback) {
			var user = userName === null ? store.user : findAccount(undefined, userName);
			callback(user ? { success: true, data: user.items } : { success: false });
		},
		// Paid, each catalog identifier becomes a new owned item of the signed-in user.
		purchaseItems: function (identifiers, callback) {
			if (store.paid) identifiers.forEach(function (identifier) {
				if (store.catalog.some(function (item) { return item.identifier === identifier; }))
					store.user.items.push({ id: store.nextItemId++, identifier: identifier });
			});
			callback({ success: store.paid });
		},
		purchaseItemsRemote: function (orderInfo, callback) {
			store.shown.orderInfo = orderInfo;
			callback({ success: store.paid });
		},
		showKredPurchaseDialog: function (method) { store.shown.kredPurchaseDialog = method; }
	},
	chat: {
		displayMessage: function (message, userName) { store.shown.chatMessage = { message: message, userName: userName }; },
		showTab: function (name, description, options) { store.shown.tab = { name: name, description: description, options: options }; }
	},
	stats: {
		submit: function (name, value) { store.shown.stat = { name: name, value: value }; }
	}
};

// The site, at the page's origin: query strings and POST bodies are url-encoded, answers are JSON.
function serveRequest(method, url, body) {
	var parts = url.split('?');
	var path = parts[0];
	var fields = {};
	((method === 'POST' ? body : parts[1]) || '').split('&').forEach(function (pair) {
		var field = pair.split('=').map(function (text) { return decodeURIComponent(text.replace(/\+/g, ' ')); });
		if (field[0]) fields[field[0]] = field[1];
	});
	var user = findAccount(fields.user_id, fields.username);
	var signedIn = fields.api_key === store.apiKey && user && user.token === fields.game_auth_token;
	function answer(status, value) { return { status: status, text: JSON.stringify(value) }; }
	function fail(status, description) { return answer(status, { success: false, error: status, error_description: description }); }

	if (path === '/api/authenticate.json')
		return signedIn ? answer(200, { success: true, user_id: user.id, username: user.name }) : fail(403, 'Invalid user, token or api key');
	if (path === '/api/items.json')
		return fields.api_key === store.apiKey ? answer(200, { success: true, items: store.catalog }) : fail(403, 'Invalid api key');
	if (path === '/api/private_message') {
		if (!user) return fail(404, 'No such user');
		user.messages.push(fields.content);
		return answer(200, { success: true });
	}
	if (path === '/api/user_info.json')
		return user ? answer(200, { success: true, user_id: user.id, username: user.name }) : fail(404, 'No such user');
	if (path === '/api/use_item.json') {
		if (!signedIn) return fail(403, 'Invalid user, token or api key');
		var item = user.items.filter(function (owned) { return owned.id == fields.id; })[0];
		if (!item) return fail(404, 'The user does not own that item');
		user.items.splice(user.items.indexOf(item), 1);
		return answer(200, { success: true });
	}
	return fail(404, 'Not found');
}
