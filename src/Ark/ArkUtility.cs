using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Ark
{
	/// <summary>
	/// Runs coroutines for plain classes on a component of the DontDestroyOnLoad ArkObject, and
	/// gives the device ids and string helpers of the Ark SDK.
	/// </summary>
	public class ArkUtility : ArkSingletonBehavior<ArkUtility>
	{
		static string s_sFallbackId;

		public static void StartAsync(IEnumerator routine)
		{
			Inst.StartCoroutine(routine);
		}

		public static Coroutine StartAsyncAndReturn(IEnumerator routine)
		{
			return Inst.StartCoroutine(routine);
		}

		public static void StopAsync(IEnumerator routine)
		{
			Inst.StopCoroutine(routine);
		}

		public static void StopAsyncByCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				Inst.StopCoroutine(routine);
			}
		}

		/// <summary>
		/// The device's own id.
		/// </summary>
		public static string MacIDFV
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}

		/// <summary>
		/// Replaces a device id that is not unique (all-zero IDFV, the shared 02:00:00:00:00:00 MAC):
		/// a random id made once per run; the caller stores it.
		/// </summary>
		public static string MacIDFV_FaFaFa
		{
			get
			{
				if (s_sFallbackId == null)
				{
					s_sFallbackId = Guid.NewGuid().ToString("N");
				}
				return s_sFallbackId;
			}
		}

		public static AndroidJavaObject UnityActivity
		{
			get
			{
				using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					return player.GetStatic<AndroidJavaObject>("currentActivity");
				}
			}
		}

		public static byte[] StringToBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s ?? string.Empty);
		}

		/// <summary>
		/// Returns the text as it reads after a UTF-8 round trip (invalid surrogates replaced).
		/// </summary>
		public static string StringToUTF8(string s)
		{
			return Encoding.UTF8.GetString(StringToBytes(s));
		}
	}
}
