/*
 * Shared game settings: a static language object, a sound flag, and fixed video (1280×640) and
 * ocean (1584×804) sizes. Per-player bet and weapon choices sit alongside them. DieFishData
 * carries a dying fish's values into the animations.
 */
using UnityEngine;
using OceanKing;
using System;

namespace OceanKing
{
	public class OceanKingGameData
	{
		public static OC_MultLang MultLang;
		public static bool IsSoundOn = false;

		public int PlayerID;
		public int BetID;
		public int WeaponType;
		public int BulletType;
		public static int conVideoWidth = 1280;
		public static int conVideoHeight = 640;
		public static int conOceanWidth = 1584;
		public static int conOceanHeight = 804;
	}

	//從OCEANKING_MANAGER傳遞資料到動畫中，為了減少SERVER資料的修改
	public class DieFishData
	{
		public int Type,Odds,Wins;
		public int Sid;
		public int SubType;
		public string FeatureID;
		/// <summary>
		/// Defaults mark every field as unset: -1 for the numbers, subtype 0 and an empty feature
		/// ID.
		/// </summary>
		public DieFishData()
		{
			Type=-1;
			Odds=-1;
			Wins=-1;
			Sid=-1;
			SubType=0;
			FeatureID=string.Empty;
		}
		
		public DieFishData(int type , int odds , int wins , int sid, int subType , string featureID = "")
		{
			Type = type;
			Odds = odds;
			Wins = wins;
			Sid = sid;
			SubType = subType;
			FeatureID = featureID;
		}
	}
}
