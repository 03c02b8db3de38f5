/*
 * Keeps logging settings in a process-wide singleton: the client and batch settings passed to
 * StartSendSchduler. Static helpers map the device's network reachability and a login source name
 * to the numbers and enum values the logs use. The nested API singleton holds the current user id
 * and builds the JSON for an account creation record from it.
 */
using UnityEngine;

namespace Ark
{
	/// <summary>
	/// Ark analytics: account data for the "log" system of ArkClient and the send schedule.
	/// </summary>
	public class ArkLog
	{
		public enum Channel { Apk }
		public enum Gender { Unknown }
		public enum OpenType { Unknown, Device, Guest, Facebook, Twitter, QQ, WeChat, DALVEREX, Huawei }

		static readonly ArkLog s_inst = new ArkLog();
		public static ArkLog Inst { get { return s_inst; } }

		public ArkClient SendClient;
		public int SendIntervalSec;
		public int SendBatchCount;

		/// <summary>
		/// 0: no network, 1: mobile data, 2: Wi-Fi or cable.
		/// </summary>
		public static int GetNetwork()
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaLocalAreaNetwork: return 2;
				case NetworkReachability.ReachableViaCarrierDataNetwork: return 1;
				default: return 0;
			}
		}

		public static OpenType GetOpenType(string fromType)
		{
			// Null is treated as empty and matching ignores case, so "Facebook" and "FACEBOOK"
			// both give Facebook. Anything not listed, including null, gives Unknown.
			switch ((fromType ?? string.Empty).ToLower())
			{
				case "android": return OpenType.Device;
				case "guest": return OpenType.Guest;
				case "facebook": return OpenType.Facebook;
				case "twitter": return OpenType.Twitter;
				case "qq": return OpenType.QQ;
				case "wechat": return OpenType.WeChat;
				case "dalverex": return OpenType.DALVEREX;
				case "huawei": return OpenType.Huawei;
				default: return OpenType.Unknown;
			}
		}

		/// <summary>
		/// Sets the client and the batching that log events are sent with.
		/// </summary>
		public void StartSendSchduler(ArkClient client, int intervalSec, int batchCount, bool sendNow)
		{
			SendClient = client;
			SendIntervalSec = intervalSec;
			SendBatchCount = batchCount;
		}

		public class API
		{
			static readonly API s_inst = new API();
			public static API Inst { get { return s_inst; } }

			public string UserId = string.Empty;

			public void SetUserId(string userId)
			{
				UserId = userId;
			}

			public JSON GetAccountCreateData(OpenType openType, string openId, string name, string email, Gender gender, int birthday, JSON extra)
			{
				JSON json = new JSON();
				// SetUserId must be called first, or the record carries an empty user_id.
				json["user_id"] = UserId;
				// Enum values are sent as their names, so OpenType.Guest is written as "Guest".
				json["open_type"] = openType.ToString();
				json["open_id"] = openId;
				json["name"] = name;
				json["email"] = email;
				json["gender"] = gender.ToString();
				json["birthday"] = birthday;
				if (extra != null)
				{
					json["extra"] = extra;
				}
				return json;
			}
		}
	}
}
