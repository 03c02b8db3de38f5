using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Ark
{
	/// <summary>
	/// HTTP client of the Ark account and command server. Every call runs as a coroutine on
	/// ArkUtility and ends in one ArkCallback on the frame loop.
	/// Wire protocol (form-urlencoded POST, JSON replies):
	///   {serverUrl}/ark/login    from_type, from_id, from_token, device_id -> {ark_id, ark_token, auto_id, from_id, from_token, is_new[, block]}
	///   {serverUrl}/ark/bind     ark_id, ark_token, from_type, from_id, from_token -> {auto_id, invite_code}
	///   {serverUrl}/ark/register account, password, device_id -> {registerStatus}
	///   {GameUrl}/cmd/{sys}      ark_id, ark_token, cmd, sn, data (base64 JSON), sign (BaseFunc_Crypt.encodeRequest of data) -> the command's reply
	/// A reply {"ark_status":"invalid_token"} means InvalidToken, {"ark_status":"third_party"} means ThirdPartyError.
	/// </summary>
	public class ArkClient
	{
		public delegate void ArkCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData);

		/// <summary>
		/// Callers spell success many ways; all of them are 0.
		/// </summary>
		public enum ResultStatus
		{
			Success = 0, SUCCESS = 0, SUCESS = 0, Succ = 0, Successful = 0, Successfully = 0, OK = 0, Ok = 0, ok = 0,
			EResultStatus_OK = 0, GOOD = 0, Code200 = 0, ACTION_COMPLETE = 0, SEND_SUCCESS = 0, RequestSuccess = 0,
			AutoRetrySuccess = 0, NONE = 0,
			NetworkError = 1,
			Timeout = 2,
			ServerError = 3,
			InvalidToken = 4,
			ThirdPartyCancel = 5,
			ThirdPartyError = 6,
		}

		public enum LoginType { Unknown = 0, None = 0, Device, Guest, Facebook, Twitter, QQ, WeChat, DALVEREX, I17, Huawei }

		public enum BindType { Device, Facebook, Twitter, QQ, WeChat, DALVEREX, Huawei }

		const float DEFAULT_TIMEOUT = 45f;
		const string PREFS_PLAYER = "ark_player_data";

		public string ArkId = string.Empty;
		public string ArkToken = string.Empty;
		public string AutoId = string.Empty;
		public string FromType = string.Empty;
		public string FromId = string.Empty;
		public string FromToken = string.Empty;
		public string GameUrl = string.Empty;
		public LoginParam LoginResultParam;

		/// <summary>
		/// True while no player record was saved on this device (SavePlayerData).
		/// </summary>
		public bool IsNewPlayer
		{
			get { return !PlayerPrefs.HasKey(PREFS_PLAYER); }
		}

		/// <summary>
		/// Commands can go out once there is a server to send them to.
		/// </summary>
		public ArkConnModule.NetworkStatusEnum NetworkStatus
		{
			get { return string.IsNullOrEmpty(GameUrl) ? ArkConnModule.NetworkStatusEnum.NotReady : ArkConnModule.NetworkStatusEnum.Ready; }
		}

		/// <summary>
		/// Takes over another client's account and session, talking to serverUrl.
		/// </summary>
		public void clone(ArkClient other, string serverUrl)
		{
			ArkId = other.ArkId;
			ArkToken = other.ArkToken;
			AutoId = other.AutoId;
			FromType = other.FromType;
			FromId = other.FromId;
			FromToken = other.FromToken;
			LoginResultParam = other.LoginResultParam;
			GameUrl = string.IsNullOrEmpty(serverUrl) ? other.GameUrl : serverUrl;
		}

		#region login and bind
		/// <summary>
		/// Device and guest logins go straight to the server; DALVEREX uses account and password.
		/// The third-party sign-ins have no SDK in this build, so they end in ThirdPartyError.
		/// </summary>
		public void Login(ArkCallback callback, string serverUrl, LoginType loginType, float timeout = DEFAULT_TIMEOUT, JSON loginData = null, string account = "", string password = "", string deviceId = "")
		{
			switch (loginType)
			{
				case LoginType.Device:
					if (string.IsNullOrEmpty(deviceId))
					{
						deviceId = ArkUtility.MacIDFV;
					}
					ArkLogin(callback, serverUrl, "android", deviceId, deviceId, timeout, null);
					break;
				case LoginType.Guest:
					ArkLogin(callback, serverUrl, "guest", string.Empty, string.Empty, timeout, null);
					break;
				case LoginType.DALVEREX:
					ArkLogin(callback, serverUrl, "dalverex", account, password, timeout, null);
					break;
				default:
					Fail(callback, "login", ResultStatus.ThirdPartyError, null, null);
					break;
			}
		}

		public void ArkLogin(ArkCallback callback, string serverUrl, string fromType, string fromId, string fromToken, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			GameUrl = serverUrl;
			Dictionary<string, string> form = new Dictionary<string, string>();
			form["from_type"] = fromType;
			form["from_id"] = fromId;
			form["from_token"] = fromToken;
			form["device_id"] = ArkUtility.MacIDFV;
			ArkUtility.StartAsync(Post("login", serverUrl + "/ark/login", form, timeout, null, extraLocalData, callback, reply =>
			{
				ArkId = reply.ToString("ark_id");
				ArkToken = reply.ToString("ark_token");
				AutoId = reply.ToString("auto_id");
				FromType = fromType;
				FromId = reply.fields.ContainsKey("from_id") ? reply.ToString("from_id") : fromId;
				FromToken = reply.fields.ContainsKey("from_token") ? reply.ToString("from_token") : fromToken;
			}));
		}

		/// <summary>
		/// Re-logs in with the record saved by SavePlayerData.
		/// </summary>
		public void OldPlayerLogin(ArkCallback callback, string serverUrl, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			JSON saved = new JSON();
			saved.serialized = PlayerPrefs.GetString(PREFS_PLAYER, "{}");
			ArkLogin(callback, serverUrl, saved.ToString("from_type"), saved.ToString("from_id"), saved.ToString("from_token"), timeout, extraLocalData);
		}

		public void ArkBind(ArkCallback callback, string serverUrl, string fromType, string fromId, string fromToken, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			form["ark_id"] = ArkId;
			form["ark_token"] = ArkToken;
			form["from_type"] = fromType;
			form["from_id"] = fromId;
			form["from_token"] = fromToken;
			ArkUtility.StartAsync(Post("bind", serverUrl + "/ark/bind", form, timeout, null, extraLocalData, callback, reply =>
			{
				AutoId = reply.ToString("auto_id");
				FromType = fromType;
				FromId = fromId;
				FromToken = fromToken;
			}));
		}

		/// <summary>
		/// Binding through a provider's own SDK flow; no SDK is present, so it ends in ThirdPartyError.
		/// </summary>
		public void Bind(ArkCallback callback, BindType bindType, float timeout = DEFAULT_TIMEOUT, JSON loginData = null, string account = "", string password = "")
		{
			if (bindType == BindType.DALVEREX)
			{
				DALVEREXBind(callback, account, password, timeout, null);
				return;
			}
			Fail(callback, "bind", ResultStatus.ThirdPartyError, null, null);
		}

		public void DALVEREXRegister(ArkCallback callback, string serverUrl, string account, string password, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			form["account"] = account;
			form["password"] = password;
			form["device_id"] = ArkUtility.MacIDFV;
			ArkUtility.StartAsync(Post("register", serverUrl + "/ark/register", form, timeout, null, extraLocalData, callback, null));
		}

		public void DALVEREXBind(ArkCallback callback, string account, string password, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			ArkBind(callback, GameUrl, "dalverex", account, password, timeout, extraLocalData);
		}

		public void SavePlayerData()
		{
			JSON saved = new JSON();
			saved["from_type"] = FromType;
			saved["from_id"] = FromId;
			saved["from_token"] = FromToken;
			PlayerPrefs.SetString(PREFS_PLAYER, saved.serialized);
			PlayerPrefs.Save();
		}

		public void Logout()
		{
			ArkId = ArkToken = AutoId = FromType = FromId = FromToken = string.Empty;
			LoginResultParam = null;
			PlayerPrefs.DeleteKey(PREFS_PLAYER);
		}

		/// <summary>
		/// Remembers that the pending login is a Twitter one, for the reload of the Login scene.
		/// </summary>
		public void twitterRecordLogin()
		{
			FromType = "twitter";
		}

		// The QQ SDK is not present: a login never returns and there is no session to end.
		public void QQDoLogin(string appId)
		{
			ArkDebug.LogWarning("QQ SDK not available: " + appId);
		}

		public void QQGetUserInfo()
		{
			ArkDebug.LogWarning("QQ SDK not available");
		}

		public void QQLogout()
		{
			if (LoginResultParam is QQLoginParam)
			{
				LoginResultParam = null;
			}
		}
		#endregion

		#region commands
		public void SendCmd(string sys, string cmd, JSON data, ArkCallback callback, string sn = null, float timeout = DEFAULT_TIMEOUT, JSON extraLocalData = null)
		{
			if (data == null)
			{
				data = new JSON();
			}
			JSON request = new JSON();
			request["sys"] = sys;
			request["cmd_name"] = cmd;
			request["data"] = data;
			request["sn"] = sn ?? string.Empty;

			string dataText = data.serialized;
			Dictionary<string, string> form = new Dictionary<string, string>();
			form["ark_id"] = ArkId;
			form["ark_token"] = ArkToken;
			form["cmd"] = cmd;
			form["sn"] = sn ?? string.Empty;
			form["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(dataText));
			form["sign"] = BaseFunc_Crypt.encodeRequest(dataText);
			ArkUtility.StartAsync(Post(sys, GameUrl + "/cmd/" + sys, form, timeout, sn, extraLocalData, callback, null, request));
		}

		static string FormEncode(Dictionary<string, string> form)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in form)
			{
				if (sb.Length > 0)
				{
					sb.Append('&');
				}
				sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? string.Empty));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sends one POST and waits (real time) for the reply. On success onReply updates the
		/// client before the callback gets the reply; on failure the callback gets the request.
		/// </summary>
		IEnumerator Post(string arkType, string url, Dictionary<string, string> form, float timeout, string sn, JSON extraLocalData, ArkCallback callback, Action<JSON> onReply, JSON request = null)
		{
			if (request == null)
			{
				request = new JSON();
				request["cmd_name"] = arkType;
			}
			if (string.IsNullOrEmpty(url) || url.StartsWith("/"))
			{
				Fail(callback, arkType, ResultStatus.NetworkError, request, null, sn, extraLocalData);
				yield break;
			}
			ArkConnModule conn = new ArkConnModule(url, FormEncode(form), new Dictionary<string, string>());
			conn.getModule();
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			if (timeout <= 0)
			{
				timeout = DEFAULT_TIMEOUT;
			}
			while (!conn.isDone)
			{
				if (watch.Elapsed.TotalSeconds > timeout)
				{
					Fail(callback, arkType, ResultStatus.Timeout, request, conn, sn, extraLocalData);
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty(conn.error))
			{
				Fail(callback, arkType, ResultStatus.NetworkError, request, conn, sn, extraLocalData);
				yield break;
			}
			JSON reply = new JSON();
			try
			{
				reply.serialized = conn.text;
			}
			catch (Exception e)
			{
				ArkDebug.LogError("ArkClient reply of " + url + ": " + e.Message);
				Fail(callback, arkType, ResultStatus.ServerError, request, conn, sn, extraLocalData);
				yield break;
			}
			string arkStatus = reply.ToString("ark_status");
			if (arkStatus == "invalid_token")
			{
				Fail(callback, arkType, ResultStatus.InvalidToken, request, conn, sn, extraLocalData);
				yield break;
			}
			if (arkStatus == "third_party")
			{
				Fail(callback, arkType, ResultStatus.ThirdPartyError, request, conn, sn, extraLocalData);
				yield break;
			}
			if (onReply != null)
			{
				onReply(reply);
			}
			if (callback != null)
			{
				callback(arkType, ResultStatus.Success, reply, sn, conn, extraLocalData);
			}
		}

		void Fail(ArkCallback callback, string arkType, ResultStatus status, JSON request, ArkConnModule conn, string sn = null, JSON extraLocalData = null)
		{
			if (callback != null)
			{
				callback(arkType, status, request, sn, conn, extraLocalData);
			}
		}
		#endregion

		#region sign-in parameters
		public class LoginParam
		{
			public ArkClient Client;
			public string UserId = string.Empty;
			public string UserName = string.Empty;
			public string ImageUrl = string.Empty;
			public string AccessToken = string.Empty;
			public JSON UserInfo = new JSON();

			public LoginParam(ArkClient client)
			{
				Client = client;
			}
		}

		public class FacebookLoginParam : LoginParam
		{
			public FacebookLoginParam(ArkClient client) : base(client) { }
		}

		public class TwitterLoginParam : LoginParam
		{
			public bool IsLogin;
			public string ConsumerKey = string.Empty;
			public string ConsumerSecret = string.Empty;
			public string OAuthToken = string.Empty;
			public string OAuthVerifier = string.Empty;
			public string AccessTokenSecret = string.Empty;
			public object AccessTokenRes;

			public TwitterLoginParam(ArkClient client, bool isLogin = true) : base(client)
			{
				IsLogin = isLogin;
			}
		}

		public class QQLoginParam : LoginParam
		{
			public string app_id = string.Empty;
			public QQLoginParam(ArkClient client) : base(client) { }
		}

		public class WeChatLoginParam : LoginParam
		{
			public string app_id = string.Empty;
			public string app_secret = string.Empty;
			public string RefreshToken = string.Empty;
			public WeChatLoginParam(ArkClient client) : base(client) { }
		}

		public class i17GameLoginParam : LoginParam
		{
			public string AccessID = string.Empty;
			public string AccessFBID = string.Empty;
			public string AccessFBToken = string.Empty;
			public i17GameLoginParam(ArkClient client) : base(client) { }
		}

		/// <summary>
		/// Holds the callbacks for the QQ SDK's replies; the SDK is not present, so none arrive.
		/// </summary>
		public class QQLoginMonitor : ArkSingletonBehavior<QQLoginMonitor>
		{
			public Action<string> m_onLogin;
			public Action<string> m_onUserInfo;

			public void init(Action<string> onLogin, Action<string> onUserInfo)
			{
				m_onLogin = onLogin;
				m_onUserInfo = onUserInfo;
			}
		}

		/// <summary>
		/// Holds the callbacks for the WeChat SDK's replies; the SDK is not present, so none arrive.
		/// </summary>
		public class WeChatLoginMonitor : ArkSingletonBehavior<WeChatLoginMonitor>
		{
			public Action<bool, string> m_onCode;
			public Action<bool, string> m_onShare;

			public void init(Action<bool, string> onCode, Action<bool, string> onShare)
			{
				m_onCode = onCode;
				m_onShare = onShare;
			}
		}
		#endregion
	}
}
