/*
 * Declares the shared data types of Fish2D. Two structs hold per-kind and per-type settings, two
 * delegates serve path callbacks, and enums cover kind, type, layer, update mode, state, subtype
 * and zombie state. The only code is two constructors that copy their arguments into fields. Most
 * enum members take implicit numbers, so inserting or reordering members shifts every number after
 * them.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
	public partial class Fish2D : MonoBehaviour
	{
		/// <summary>
		/// Per-kind settings: odds bounds, sizes, die values, life time and a credits flag.
		/// </summary>
		public struct _fishKind
		{
			/// <summary>
			/// The parameter order differs from the field order. lifeTime is the eighth argument,
			/// before fArrayWidth_, though it is declared last.
			/// </summary>
			public _fishKind(string name_, int minOdds_, int maxOdds_, float fWidth_, float fLength_, float DieSteer_, float DieStayTime_, float lifeTime, float fArrayWidth_, float fArrayLength_, bool bUpdateCredits_)
			{
				this.name = name_;
				this.MinOdds = minOdds_;
				this.MaxOdds = maxOdds_;
				this.fWidth = fWidth_;
				this.fLength = fLength_;
				this.DieSteer = DieSteer_;
				this.DieStayTime = DieStayTime_;
				this.lifeTime = lifeTime;
				this.fArrayWidth = fArrayWidth_;
				this.fArrayLength = fArrayLength_;
				this.bUpdateCredits = bUpdateCredits_;
			}

			public string name;

			public int MinOdds;

			public int MaxOdds;

			public float fWidth;

			public float fLength;

			public float DieSteer;

			public float DieStayTime;

			public float fArrayWidth;

			public float fArrayLength;

			public bool bUpdateCredits;

			public float lifeTime;
		}

		/// <summary>
		/// Per-type settings that tie a type to an enumFishKind along with its rate, priority,
		/// forces, view factors and MaxCount.
		/// </summary>
		public struct _fishType
		{
			public _fishType(string name_, Fish2D.enumFishKind kind_, float rate_, int priority_, float fSpeedForce_, float SteerForce_, float ProjectArea_, float SeparationFactor_, float ViewRadiusFactor_, float ViewAngleFactor_, int MaxCount_)
			{
				this.name = name_;
				this.kind = kind_;
				this.rate = rate_;
				this.priority = priority_;
				this.fSpeedForce = fSpeedForce_;
				this.SteerForce = SteerForce_;
				this.ProjectArea = ProjectArea_;
				this.SeparationFactor = SeparationFactor_;
				this.ViewRadiusFactor = ViewRadiusFactor_;
				this.ViewAngleFactor = ViewAngleFactor_;
				this.MaxCount = MaxCount_;
			}

			public string name;

			public Fish2D.enumFishKind kind;

			public float rate;

			public int priority;

			public float fSpeedForce;

			public float SteerForce;

			public float ProjectArea;

			public float SeparationFactor;

			public float ViewRadiusFactor;

			public float ViewAngleFactor;

			public int MaxCount;
		}

		public delegate void PathInitDelegate();

		/// <summary>
		/// Receives the name of the path event being reported.
		/// </summary>
		public delegate void PathEventDelegate(string eventName);

		/// <summary>
		/// Numbered from 0 in order, so enumFishDragon is 19 and enumPixie is 139. It is declared
		/// in the same order as enumFishType, so matching members share a number.
		/// </summary>
		public enum enumFishKind
		{
			enumFishGurnard,
			enumFishNemo,
			enumFishButterfly,
			enumFishPufferFish,
			enumFishSeaSnail,
			enumFishFlatFish,
			enumFishLobster,
			enumFishSailFish,
			enumFishOctopus,
			enumFishAnglerFish,
			enumFishSeaTurtle,
			enumFishSawtoothShark,
			enumFishMantaRay,
			enumGiantNemo,
			enumGiantButterfly,
			enumGiantPufferFish,
			enumFishShark,
			enumFishKillerWhale,
			enumFishHumpbackWhale,
			enumFishDragon,
			enumFishKingLacoste,
			enumFishBombCrab,
			enumFishLaserCrab,
			enumFishDrillCrab,
			enumFishKingSpiderCrab,
			enumFishMerMaid,
			enumGoldenGiantNemo,
			enumFishGoldenShark,
			enumFishLobsterKing,
			enumFishTreasureTurtle,
			enumFishJellyFish,
			enumFishSmallJellyFish,
			enumFishDragonTurtle,
			enumFishInkFish,
			enumFishMultiBombCrab,
			enumFishKingAnglerFish,
			enumFishKingTaco,
			enumFishGoldenKillerWhale,
			enumGoldenGiantPufferFish,
			enumFishSturgeon,
			enumFishLinePufferFish,
			enumFishCombine01,
			enumFishCombine02,
			enumFishCombine03,
			enumFishCombine04,
			enumFishCombine05,
			enumFishCombine06,
			enumFishSingleGurnard,
			enumFishSingleNemo,
			enumGoldenGiantButterfly,
			enumFishCombine07,
			enumFishCombine08,
			enumFishCombine09,
			enumFishCombine10,
			enumFishFlashShark,
			enumFishTwistFish,
			enumFishArmy01,
			enumFishArmy02,
			enumFishArmy03,
			enumFishArmy04,
			enumFishArmy05,
			enumFishKingTaco01,
			enumFishKingTaco02,
			enumFishKingTaco03,
			enumFishKingTaco04,
			enumFishKingTaco05,
			enumFishKingTaco06,
			enumFishLineBombCrab,
			enumFishLineDrillCrab,
			enumFishLineButterfly,
			enumFishArmy06,
			enumFishArmy07,
			enumFishArmy08,
			enumFishArmy09,
			enumFishArmy10,
			enumFishTreasureBowl,
			enumFishCakeFish,
			enumFishSingleLobster,
			enumTwisterGurnard,
			enumTwisterNemo,
			enumTwisterPuffer,
			enumTwisterSnail,
			enumTwisterLobster,
			enumTwisterAngler,
			enumFishFireStorm,
			enumFishWheelCrab,
			enumFishArmy11,
			enumFishArmy12,
			enumFishArmy13,
			enumFishArmy14,
			enumFishArmy15,
			enumFishArmy16,
			enumFishArmy17,
			enumFishArmy18,
			enumFishArmy19,
			enumFishArmy20,
			enumRedSailFish,
			enumLionFish,
			enumLightMataRay,
			enumFishArmy21,
			enumFishArmy22,
			enumFishArmy23,
			enumFishArmy24,
			enumFishArmy25,
			enumFishArmy26,
			enumFishArmy27,
			enumFishArmy28,
			enumFishArmy29,
			enumFishArmy30,
			enumFifaFish,
			enumMoonRabbit,
			enumJackOLantern,
			enumTurkeyFeast,
			enumChristmasFish,
			enumLuckyCat,
			enumFish2019,
			enumZalnelinFish,
			enumSaintPatrick,
			enumEasterFish,
			enumGemFish,
			enumKangarooFish,
			enumDragonBoat,
			enumVietnamGirl,
			enumFishArmy31,
			enumFishArmy32,
			enumFishArmy33,
			enumFishArmy34,
			enumFishArmy35,
			enumFishArmy36,
			enumFishArmy37,
			enumFishArmy38,
			enumFishArmy39,
			enumFishArmy40,
			enumCHTanabataFish,
			enumGoldenToad,
			enumMatryoshkaFish,
			enumVampireDuke,
			enumZombieFish,
			enumSerialDrillCrab,
			enumPixie
		}

		/// <summary>
		/// Has the same 140 members in the same order as enumFishKind. For example, enumType_Pixie
		/// is 139, like enumPixie.
		/// </summary>
		public enum enumFishType
		{
			enumType_Gurnard,
			enumType_Nemo,
			enumType_Butterfly,
			enumType_PufferFish,
			enumType_SeaSnail,
			enumType_FlatFish,
			enumType_Lobster,
			enumType_SailFish,
			enumType_Octopus,
			enumType_AnglerFish,
			enumType_SeaTurtle,
			enumType_SawtoothShark,
			enumType_MantaRay,
			enumType_GiantNemo,
			enumType_GiantButterfly,
			enumType_GiantPufferFish,
			enumType_Shark,
			enumType_KillerWhale,
			enumType_HumpbackWhale,
			enumType_FireDragon,
			enumType_KingLacoste,
			enumType_BombCrab,
			enumType_LaserCrab,
			enumType_DrillCrab,
			enumType_KingSpiderCrab,
			enumType_MerMaid,
			enumType_GoldenGiantNemo,
			enumType_GoldenShark,
			enumType_LobsterKing,
			enumType_TreasureTurtle,
			enumType_JellyFish,
			enumType_SmallJellyFish,
			enumType_DragonTurtle,
			enumType_InkFish,
			enumType_MultiBombCrab,
			enumType_KingAnglerFish,
			enumType_KingTaco,
			enumType_GoldenKillerWhale,
			enumType_GoldenGiantPufferFish,
			enumType_Sturgeon,
			enumType_LinePufferFish,
			enumType_Combine01,
			enumType_Combine02,
			enumType_Combine03,
			enumType_Combine04,
			enumType_Combine05,
			enumType_Combine06,
			enumType_SingleGurnard,
			enumType_SingleNemo,
			enumType_GoldenGiantButterfly,
			enumType_Combine07,
			enumType_Combine08,
			enumType_Combine09,
			enumType_Combine10,
			enumType_FlashShark,
			enumType_TwistFish,
			enumType_Army01,
			enumType_Army02,
			enumType_Army03,
			enumType_Army04,
			enumType_Army05,
			enumType_KingTaco_01,
			enumType_KingTaco_02,
			enumType_KingTaco_03,
			enumType_KingTaco_04,
			enumType_KingTaco_05,
			enumType_KingTaco_06,
			enumType_LineBombCrab,
			enumType_LineDrillCrab,
			enumType_LineButterfly,
			enumType_Army06,
			enumType_Army07,
			enumType_Army08,
			enumType_Army09,
			enumType_Army10,
			enumType_TreasureBowl,
			enumType_CakeFish,
			enumType_SingleLobster,
			enumType_TwisterGurnard,
			enumType_TwisterNemo,
			enumType_TwisterPuffer,
			enumType_TwisterSnail,
			enumType_TwisterLobster,
			enumType_TwisterAngl,
			enumType_FireStorm,
			enumType_WheelCrab,
			enumType_Army11,
			enumType_Army12,
			enumType_Army13,
			enumType_Army14,
			enumType_Army15,
			enumType_Army16,
			enumType_Army17,
			enumType_Army18,
			enumType_Army19,
			enumType_Army20,
			enumType_RedSailFish,
			enumType_LionFish,
			enumType_LightMataRay,
			enumType_Army21,
			enumType_Army22,
			enumType_Army23,
			enumType_Army24,
			enumType_Army25,
			enumType_Army26,
			enumType_Army27,
			enumType_Army28,
			enumType_Army29,
			enumType_Army30,
			enumType_FifaFish,
			enumType_MoonRabbit,
			enumType_JackOLantern,
			enumType_TurkeyFeast,
			enumType_ChristmasFish,
			enumType_LuckyCat,
			enumType_Fish2019,
			enumType_ZalnelinFish,
			enumType_SaintPatrick,
			enumType_EasterFish,
			enumType_GemFish,
			enumType_KangarooFish,
			enumType_DragonBoat,
			enumType_VietnamGirl,
			enumType_Army31,
			enumType_Army32,
			enumType_Army33,
			enumType_Army34,
			enumType_Army35,
			enumType_Army36,
			enumType_Army37,
			enumType_Army38,
			enumType_Army39,
			enumType_Army40,
			enumType_CHTanabataFish,
			enumType_GoldenToad,
			enumType_MatryoshkaFish,
			enumType_VampireDuke,
			enumType_ZombieFish,
			enumType_SerialDrillCrab,
			enumType_Pixie,
			/// <summary>
			/// Follows Pixie and takes the next number, 140, so it has no counterpart in
			/// enumFishKind.
			/// </summary>
			enumLineOff_Leave,
			/// <summary>
			/// Both are aliases of enumType_FireDragon (19). Comparing them gives equal values, and
			/// Enum.ToString may return any of the three names.
			/// </summary>
			enumType_Dragon = enumType_FireDragon,
			FISH_10_FIRE_DRAGON = enumType_FireDragon
		}

		/// <summary>
		/// Many members share values, so they cannot be told apart once stored. KingTaco is 0,
		/// Lobster 1 and BombCrab 2, and later members restart counting from any explicit value.
		/// </summary>
		public enum enumFishLayer
		{
			KingTaco,
			Lobster,
			BombCrab,
			MultiBombCrab = 2,
			WheelCrab = 2,
			DrillCrab = 2,
			ElecCrab = 2,
			SerialDrillCrab = 2,
			/// <summary>
			/// Follows SerialDrillCrab = 2, so FlatFish is 3.
			/// </summary>
			FlatFish,
			KingLobster = 8,
			KingSpiderCrab = 8,
			KingLacoste = 8,
			DragonTurtle = 9,
			Nemo = 10,
			Butterfly = 11,
			Gurnard = 12,
			PufferFish = 13,
			SeaSnail = 13,
			LionFish = 13,
			SailFish = 13,
			RedSailFish = 13,
			Octopus = 13,
			AnglerFish = 13,
			SmallJellyFish = 13,
			LightMataRay = 13,
			SeaTurtle = 20,
			SawtoothShark = 20,
			MantaRay = 20,
			TreasureTurtle = 21,
			Wukon = 22,
			GiantNemo = 30,
			GiantButterfly = 30,
			GiantPufferFish = 30,
			Shark = 30,
			Mermaind = 40,
			KillerWhale = 50,
			GoldenGiantNemo = 50,
			GoldenGiantButterfly = 50,
			GoldenGiantPufferFish = 50,
			GoldenShark = 50,
			GoldenKillerWhale = 50,
			GoldenHumpbackWhale = 50,
			Sturgeon = 50,
			HumpbackWhale = 55,
			InkFish = 60,
			KingAnglerFish = 60,
			FlashShark = 60,
			TwistFish = 60,
			JellyFish = 60,
			Army = 60,
			TreasureBowl = 61,
			CakeFish = 61,
			FireStorm = 61,
			GoldenDragon = 62,
			Combine01 = 19,
			Combine02 = 19,
			Combine03 = 19,
			Combine04 = 19,
			Combine05 = 19,
			Combine06 = 19,
			Combine07 = 19,
			Combine08 = 19,
			Combine09 = 19,
			Combine10 = 19,
			/// <summary>
			/// The only negative values. KingTaco3 is -12, the lowest.
			/// </summary>
			KingTaco1 = -2,
			KingTaco2 = -2,
			KingTaco3 = -12,
			KingTaco4 = -2,
			KingTaco5 = -6,
			KingTaco6 = -7,
			FifaFish = 51,
			MoonRabbit = 51,
			JackOLantern = 51,
			TurkeyFeast = 51,
			ChristmasFish = 51,
			LuckyCat = 64,
			Fish2019 = 51,
			CombineFish = 12,
			ZalnelinFish = 64,
			SaintPatrick = 51,
			EasterFish = 51,
			GemFish = 51,
			KangarooFish = 51,
			VietnamGirl = 51,
			DragonBoat = 56,
			CHTanabataFish = 63,
			GoldenToad = 64,
			MatryoshkaFish = 51,
			VampireDuke = 51,
			ZombieFish = 51,
			Pixie = 51
		}

		public enum enumFishUpdateType
		{
			enumPhysicsUpdate,
			enumPathUpdate,
			enumUnitySteerUpdate
		}

		/// <summary>
		/// Implicit numbers run from 0 to 8.
		/// </summary>
		public enum enumFishState
		{
			enumFishIdle,
			enumFishMoving,
			enumFishGeting,
			enumFishLocked,
			enumFishCatched,
			enumFishCatching,
			/// <summary>
			/// This marker is 6. enumFishSpawn (7) and enumFishDie (8) are numbered after it,
			/// outside the 0 to 5 run it follows.
			/// </summary>
			enumTotalFishState,
			enumFishSpawn,
			enumFishDie
		}

		public enum enumFishSubType
		{
			SpecialFish_None,
			SpecialFish_Wind,
			SpecialFish_Flash,
			SpecialFish_Laser,
			SpecialFish_Drill,
			SpecialFish_Bomb,
			SpecialFish_Treature,
			SpecialFish_FireStorm,
			/// <summary>
			/// Jumps to 10, so 8 and 9 are unused. specialFish_SerialDrill becomes 11 and
			/// SpecialFish_Total 12.
			/// </summary>
			SpecialFish_MultiBomb = 10,
			specialFish_SerialDrill,
			SpecialFish_Total,
			/// <summary>
			/// Both aliases equal SpecialFish_None, which is 0.
			/// </summary>
			None = SpecialFish_None,
			enumFish = SpecialFish_None
		}

		public enum enumZombieState
		{
			Idle,
			Move,
			Slow,
			Stop
		}
	}
}
