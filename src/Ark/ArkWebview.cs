using System;
using System.Text;
using System.Collections.Generic;
using Kogarasi.WebView;
using UnityEngine;


namespace Ark
{
	public class ArkWebview
	{
		/// <summary>
		/// Lives on the shared "ArkObject" GameObject, whose name is passed to webview.Init, so the
		/// native side can send these messages to it.
		/// </summary>
		private class WebviewMonitor : ArkSingletonBehavior<WebviewMonitor> 
		{
			/// <summary>
			/// URLs with this scheme are handled in-game instead of being shown as pages.
			/// </summary>
			const string arkPrefix = "ark://";

			// message from JS
			public virtual void JsCallback(string result)
			{
				ArkDebug.Log ("JsCallback: " + result);
				ArkWebview.Inst.JsCallback(result);
			}

			public virtual void onLoadStart(string url)
			{
				ArkDebug.Log ("onLoadStart, url: " + url);
				// only specific URL is ark features by convension
				if (url.StartsWith (arkPrefix)) {
					ArkWebview.Inst.Hide ();

					int pos = url.IndexOf ('/', arkPrefix.Length);
					if (pos == -1) {
						return;
					} 
					else if (pos < arkPrefix.Length) {
						ArkDebug.Log ("Invalid ark url: " + url);
						return;
					}

					var dispatcher = url.Substring (arkPrefix.Length, pos - arkPrefix.Length);
					ArkDebug.Log ("dispatcher: " + dispatcher);
					// An unknown dispatcher is only logged, after the view has already been
					// hidden.
					if (ArkWebview.Inst.ArkUrlCallbacks.ContainsKey (dispatcher)) {
						ArkWebview.Inst.ArkUrlCallbacks [dispatcher] (url.Substring(pos + 1));
					}
					else {
						ArkDebug.Log ("Invalid ark url dispatcher: " + dispatcher);
					}
				}
				else if (url == "about:blank")
				{
					// The about:blank that hiding loads is not reported to LoadCallback.
					return;
				}
				else {
					if (ArkWebview.Inst.LoadCallback != null) {
						ArkWebview.Inst.LoadCallback.onLoadStart (url);
					}
				}
			}


			public virtual void onLoadFinish(string url)
			{
				if ( url == "about:blank" || url.StartsWith(arkPrefix))
				{
					
					if (ArkWebview.Inst.CloseCallback != null)
					{
						ArkWebview.Inst.CloseCallback();
					}
				}
				else if (ArkWebview.Inst.LoadCallback != null) {
					ArkWebview.Inst.LoadCallback.onLoadFinish (url);
				}
			}

			public virtual void onLoadFail(string url)
			{
				if ( url == "about:blank" || url.StartsWith(arkPrefix))
				{
					if (ArkWebview.Inst.CloseCallback != null)
					{
						ArkWebview.Inst.CloseCallback();
					}						

				}
				else if (ArkWebview.Inst.LoadCallback != null) {
					ArkWebview.Inst.LoadCallback.onLoadFail (url);
				}
			}
		}

		public delegate void WebviewJsCallback(JSON webData, string rawData); 

		/// <summary>
		/// Receives every page message, and the loaders replace it when given a non-null callback.
		/// </summary>
		public WebviewJsCallback GameJsCallback = null;

		/// <summary>
		/// Static and shared by all instance methods; it is assigned only inside Inst and cleared
		/// by Dispose.
		/// </summary>
		protected static IWebView webview;
		public IWebViewCallback LoadCallback;
		public event Action CloseCallback;

		/// <summary>
		/// Holds the last value passed to SetVisibility, not a state read back from the native
		/// view.
		/// </summary>
		private bool showing = false;

		public static void setCloseButtonHideBeforeInit()
		{
			// Changes the tag handed to webview.Init from "open" to "close". A change made after
			// Inst has created the view does not reach it.
			closeBtnTag = "close";
		}

		public Dictionary<string, Action<string>> ArkUrlCallbacks = new Dictionary<string, Action<string>>();
		public static string closeBtnTag = "open";

		private static ArkWebview inst = null;
		/// <summary>
		/// First access creates the monitor and the native webview, so closeBtnTag must be set
		/// before this runs.
		/// </summary>
		public static ArkWebview Inst
		{
			get
			{
				if (inst == null)
				{
					inst = new ArkWebview();
					// The monitor must exist before Init so that native callbacks have a receiver.
					ArkSingletonBehavior<WebviewMonitor>.EnsureExist();
					webview = new WebViewAndroid();

					webview.Init("ArkObject", closeBtnTag);
				}
				return inst;
			}
		}

		/// <summary>
		/// Messages arrive as Base64 of UTF-8 text. "ArkClose" hides the view and is passed on as
		/// {"ArkClose":"ArkClose"}, and other text is handed to JSON as serialized data.
		/// </summary>
		public void JsCallback(string encodedMsg)
		{
			try 
			{
				// Text that is not valid Base64 throws here and goes to the catch path.
				var rawMsg = Encoding.UTF8.GetString (Convert.FromBase64String (encodedMsg));
				if ((string.Compare (rawMsg, "ArkClose") == 0))
				{
					this.Hide();
				}

				if (Inst.GameJsCallback != null) {
					JSON data = new JSON ();
					if (rawMsg != "ArkClose") {
						// The raw text is handed to JSON as serialized data. If that throws, the
						// catch path passes null data with the decoded text.
						data.serialized = rawMsg;
					} else {
						data ["ArkClose"] = "ArkClose";
					}
					GameJsCallback (data, rawMsg);
				}
			}
			catch
			{
				//return plain string.
				if (Inst.GameJsCallback != null) {
					// Decoding again tells a Base64 failure apart from a later failure. On a
					// Base64 failure the encoded string itself is passed on.
					string rawMsg = null;
					try {
						rawMsg = Encoding.UTF8.GetString (Convert.FromBase64String (encodedMsg));
					}
					catch(Exception e) {
						ArkDebug.Log (e.ToString());
						rawMsg = encodedMsg;
					}
					finally {						
						// The callback still runs with whatever rawMsg holds, so game code hears
						// about every message, with null data.
						GameJsCallback (null, rawMsg);
					}

				}
			}
		}

		public void Dispose () {
			// Ends the native view and clears the shared reference, while inst itself is kept.
			webview.Term();
			webview = null;
		}

		public void SetMargins(int left, int top, int right, int bottom)
		{
			webview.SetMargins (left, top, right, bottom);
		}

		public void SetVisibility(bool state, bool loadBlankOnHide = true)
		{
			webview.SetVisibility(state);
			showing = state;

			// Loading about:blank on hide runs the close path in onLoadFinish, which raises
			// CloseCallback.
			if (!state && loadBlankOnHide) {
				webview.LoadURL ("about:blank", "ark://");
			}
		}

		public bool Enable 
		{
			get       
			{
				return showing; 
			}
			set
			{
				// Setting false also loads about:blank, so it raises CloseCallback the same way
				// Hide does.
				SetVisibility (value);
			}
		}

		public void Show()
		{
			SetVisibility(true);
		}
		public void Hide(bool loadBlankOnHide = true)
		{
			SetVisibility(false, loadBlankOnHide);
		}

		public void LoadUrl(string url, 
		                    WebviewJsCallback webviewCallback = null,
		                    string onClosePressedUrl = "ark://")
		{
			// A null callback keeps the previous GameJsCallback rather than clearing it.
			if (webviewCallback != null) {
				GameJsCallback = webviewCallback;
			}

			// onClosePressedUrl is passed to the native LoadURL together with the page URL.
			webview.LoadURL (url, onClosePressedUrl);
		}

		public void LoadData(string data, WebviewJsCallback webviewCallback= null)
		{
			if (webviewCallback != null) {
				GameJsCallback = webviewCallback;
			}

			webview.LoadData(data);
		}


		public void EvaluateJS(string js)
		{
			webview.EvaluateJS(js);
		}

		public void SetBackgroundColor(string color)
		{
			webview.SetBackgroundColor(color);
		}

		public void LoadBoard(string frontendUrl, 
			                  WebviewJsCallback webviewCallback = null, 
			                  Dictionary<string, object> param = null)
		{
			if ( !frontendUrl.EndsWith("/")) 
			{
				frontendUrl += "/";
			}
			if (webviewCallback != null) {
				GameJsCallback = webviewCallback;
			}
			// Unlike the other loaders, this always replaces the callback, so passing null clears
			// it.
			GameJsCallback = webviewCallback;

			string urlExtraParam = string.Empty;
			if (param != null) {
				// For example, {"lang":"en"} gives ".../Board/act/web?lang=en", and an empty
				// dictionary leaves a bare "?".
				urlExtraParam = "?" + DictionaryToUrlString(param);
			}

			webview.LoadURL(frontendUrl + "Board/act/web" + urlExtraParam, "ark://");
		}

		public void LoadGift(string frontendUrl,
							 string arkId,
							 string arkToken,
			                 WebviewJsCallback webviewCallback = null,
			                 bool showBackBtn = false)
		{

			// The id and token are packed into one JSON object, which LoadEncodedUrl turns into a
			// path segment.
			JSON data = new JSON ();
			data ["ark_id"] = arkId;
			data ["ark_token"] = arkToken;

			Dictionary<string, object> extraParam = null;
			// When the back button is not wanted, disableGoPayment=true is added as a query
			// parameter.
			if (!showBackBtn) {
				extraParam = new Dictionary<string, object> {{"disableGoPayment", "true"}};}

			LoadEncodedUrl (frontendUrl, "Gift/Reward/", data, webviewCallback, extraParam);
		}

		public void LoadTimeLimitedEvent(string frontendUrl,
			string arkId,
			string arkToken,
			WebviewJsCallback webviewCallback = null)
		{

			JSON data = new JSON ();
			data ["ark_id"] = arkId;
			data ["ark_token"] = arkToken;

			LoadEncodedUrl (frontendUrl, "SignIn/limit/", data, webviewCallback);
		}

		public void Load7DaySignIn( string frontendUrl, string arkId, string arkToken,
			WebviewJsCallback webviewCallback = null)
		{
			JSON data = new JSON ();
			data ["ark_id"] = arkId;
			data ["ark_token"] = arkToken;

			LoadEncodedUrl (frontendUrl, "SignIn/7/", data, webviewCallback);
		}

		public void LoadEncodedUrl( string frontendUrl, string plainPath, JSON dataToEncode, 
			WebviewJsCallback webviewCallback = null,
			Dictionary<string, object> extraParam = null)
		{

			if ( !frontendUrl.EndsWith("/")) 
			{
				frontendUrl += "/";
			}
			if (!plainPath.EndsWith("/")) 
			{
				plainPath += "/";
			}

			// The JSON is carried as a path segment in standard Base64, which may contain '+', '/'
			// and '='.
			var base64EncodeData = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(dataToEncode.serialized));

			// The logged URL includes the encoded data, with its id and token.
			ArkDebug.Log ("LoadEncodedUrl: " + frontendUrl + plainPath + base64EncodeData);

			if (webviewCallback != null) {
				GameJsCallback = webviewCallback;
			}
				
			string urlExtraParam = string.Empty;
			if (extraParam != null) {
				urlExtraParam = "?" + DictionaryToUrlString(extraParam);
				ArkDebug.Log ("LoadEncodedUrl: " + frontendUrl + plainPath + base64EncodeData + urlExtraParam);
			}

			// The path and query are joined as they are, with no URL escaping.
			webview.LoadURL (frontendUrl + plainPath + base64EncodeData + urlExtraParam, "ark://");
		}


		public void LoadWithActivity(string url, string urlOnBackPressed = "", string data = null)
		{
			// Opens a separate activity through the Unity activity's Java method instead of the
			// overlay view, and GameJsCallback is not changed. The Java call takes url, data,
			// urlOnBackPressed, which is a different order from this method's parameters.
			ArkUtility.UnityActivity.Call("openWebviewActivity", url, data, urlOnBackPressed);
		}

		/// <summary>
		/// Keys and values are joined without URL escaping: {"a":1,"b":"x"} gives "a=1&amp;b=x". A
		/// null value throws.
		/// </summary>
		public static string DictionaryToUrlString(Dictionary<string, object> dict)
		{
			// The array is sized by Count, so each pair fills one slot in enumeration order.
			string[] itemStringArray = new string[dict.Count];
			var index = 0;
			foreach (var item in dict)
			{
				itemStringArray[index] = item.Key + "=" + item.Value.ToString();
				index++;
			}

			return string.Join("&", itemStringArray);
		}
	}
}
