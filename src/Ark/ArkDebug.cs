/*
 * Logging helpers whose calls are compiled away unless the ArkDebug symbol is defined; warnings
 * and errors go to the Unity console, prefixed as "[ArkDebug.Warning] " or "[ArkDebug.Error] ". It
 * also keeps a hidden on-screen GUIText that survives scene loads, sits under the shared ArkObject
 * root and is moved by ArkDebugMover.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Ark
{
	public static class ArkDebug
	{


		static string prefixStr = "[ArkDebug.";
		static string infoStr = "Info] ";
		static string warningStr = "Warning] ";
		static string errorStr = "Error] ";

		static GameObject textGameObj = null;
		public static float PosX = 0.2f;
		public static float PosY = 1.0f;
		public static int FontSize = 12;

		public static GUIText GuiText;
		
		/// <summary>
		/// Rebuilds when either reference is null, which for Unity objects also covers a destroyed
		/// one; PosX, PosY and FontSize are read only at creation time.
		/// </summary>
		static void ensureTextGameObjExist() 
		{
			if ((textGameObj == null) || (GuiText == null))
			{
				textGameObj = new GameObject("DebugObject", typeof(GUIText));
				textGameObj.transform.localPosition = new Vector3(PosX, PosY, 0);
				UnityEngine.Object.DontDestroyOnLoad(textGameObj);

				GuiText = textGameObj.GetComponent<GUIText>();
				GuiText.fontSize = FontSize;
				GuiText.enabled = false;
				ArkObject.AddGameObject(textGameObj);
				ArkSingletonBehavior<ArkDebugMover>.EnsureExist();
			}
		}
		
		
		[Conditional("ArkDebug")]
		public static void Log(string msg)
		{
		}

		[Conditional("ArkDebug")]
		public static void LogWarning(string msg)
		{
			UnityEngine.Debug.LogWarning(prefixStr + warningStr + msg);
		}

		[Conditional("ArkDebug")]
		public static void LogError(string msg)
		{
			UnityEngine.Debug.LogError(prefixStr + errorStr + msg);
		}


	}
}
