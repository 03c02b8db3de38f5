/*
 * Classifies fish for gameplay rules. Almost every method is a stateless static predicate that
 * tests an enumFishKind or enumFishSubType against a fixed set, using switch fall-through or a
 * single equality, so its result depends only on the argument. The sets overlap: one kind can be a
 * boss, a winnings fish and a shaking fish at once. A new kind therefore has to be placed in each
 * list separately. OddsMax is the one lookup and reads the shared Fish2D.FishKind table.
 * EFishEventType holds numeric event codes.
 */
using UnitySteer2D.Behaviors;
using enumFishKind = UnitySteer2D.Behaviors.Fish2D.enumFishKind;
using enumFishSubType = UnitySteer2D.Behaviors.Fish2D.enumFishSubType;

public static class FishRules
{
	/// <summary>
	/// True for the ten Combine kinds and six named kinds. The plain enumFishKingTaco counts here,
	/// but its numbered variants 01 to 06 do not, and enumFishDragonTurtle also returns true from
	/// IsBossFish.
	/// </summary>
	public static bool IsWinningsFish(enumFishKind Kind)
	{
		switch (Kind)
		{
			case enumFishKind.enumFishCombine01:
			case enumFishKind.enumFishCombine02:
			case enumFishKind.enumFishCombine03:
			case enumFishKind.enumFishCombine04:
			case enumFishKind.enumFishCombine05:
			case enumFishKind.enumFishCombine06:
			case enumFishKind.enumFishCombine07:
			case enumFishKind.enumFishCombine08:
			case enumFishKind.enumFishCombine09:
			case enumFishKind.enumFishCombine10:
			case enumFishKind.enumFishDragonTurtle:
			case enumFishKind.enumFishKingAnglerFish: // 海怪-大王魚
			case enumFishKind.enumFishKingTaco:
			case enumFishKind.enumFishTreasureBowl:
			case enumFishKind.enumFishCakeFish:
			case enumFishKind.enumFishKingLacoste: // 海怪-大鱷魚
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// A superset of IsKingTaco: the seven taco kinds plus the angler, Lacoste and spider-crab
	/// kings. Any kind for which IsKingTaco is true is true here as well.
	/// </summary>
	public static bool IsOceanKing(enumFishKind Kind)
	{
		switch (Kind)
		{
			case enumFishKind.enumFishKingTaco01: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco02: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco03: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco04: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco05: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco06: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingAnglerFish: //kingfish-大王魚
			case enumFishKind.enumFishKingTaco:
			case enumFishKind.enumFishKingLacoste: // 海怪-大鱷魚
			case enumFishKind.enumFishKingSpiderCrab: // 海怪-大蜘蛛蟹
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Matches only the numbered and plain taco kinds. Use IsOceanKing for the wider group that
	/// adds the other kings.
	/// </summary>
	public static bool IsKingTaco(enumFishKind Kind)
	{
		switch (Kind)
		{
			case enumFishKind.enumFishKingTaco01: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco02: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco03: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco04: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco05: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco06: // kingfish-拉霸金海星
			case enumFishKind.enumFishKingTaco: //  拉霸Taco
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Every kind that returns true here also returns true from IsBossAwardType, which adds only
	/// enumFishDragon.
	/// </summary>
	public static bool IsBossFish(enumFishKind Kind) //BOSS鱼,分界炸弹
	{
		switch (Kind)
		{
			case enumFishKind.enumFishLobsterKing: //龙虾
			case enumFishKind.enumFishJellyFish: // 水母
			case enumFishKind.enumFishDragonTurtle: //烏龜
			case enumFishKind.enumFishInkFish: // 烏賊
			case enumFishKind.enumFishHumpbackWhale://座頭鯨魚
			case enumFishKind.enumFishSturgeon://鱘龍魚
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// A subset of IsBossFish without the lobster king and the humpback whale, so those two bosses
	/// return true there and false here.
	/// </summary>
	public static bool IsElecticBossFish(enumFishKind Kind)
	{
		// 電的boss，給特效用
		switch (Kind)
		{
			case enumFishKind.enumFishJellyFish: // 水母
			case enumFishKind.enumFishDragonTurtle: //烏龜
			case enumFishKind.enumFishInkFish: // 烏賊
			case enumFishKind.enumFishSturgeon: //鱘龍魚
				return true;

			default:
				return false;
		}
	}

	public static bool IsBossAwardType(enumFishKind Kind)
	{
		switch (Kind)
		{
			case enumFishKind.enumFishLobsterKing: //龙虾
			case enumFishKind.enumFishJellyFish: // 水母
			case enumFishKind.enumFishDragonTurtle: //烏龜
			case enumFishKind.enumFishInkFish: // 烏賊
			case enumFishKind.enumFishHumpbackWhale://座頭鯨魚
			case enumFishKind.enumFishDragon://火龍【過場】
			case enumFishKind.enumFishSturgeon://鱘龍魚
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Any subtype other than None counts, SpecialFish_Treature and SpecialFish_Wind included. It
	/// is therefore true whenever IsTreasureFish is true or GetSubTypeKey returns a non-empty key.
	/// </summary>
	public static bool IsFeatureFish(enumFishSubType SubType)// 特殊魚 ex：女巫，百發子
	{
		if (SubType == enumFishSubType.None)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public static bool IsTreasureFish(enumFishSubType SubType)
	{
		if (SubType == enumFishSubType.SpecialFish_Treature)// 明天再來
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsGemFish(enumFishKind Kind)
	{
		if (Kind == enumFishKind.enumGemFish)// 寶石
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsGoldenToad(enumFishKind Kind)
	{
		if (Kind == enumFishKind.enumGoldenToad)// 金蟾
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsMatryoshkaFish(enumFishKind Kind)
	{
		if (Kind == enumFishKind.enumMatryoshkaFish)// 娃娃魚
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Integer overload that compares against the enum member cast to int. For any subtype s,
	/// IsTreasureFish((int)s) equals IsTreasureFish(s), and an int that matches no member returns
	/// false.
	/// </summary>
	public static bool IsTreasureFish(int SubType)
	{
		if (SubType == (int)enumFishSubType.SpecialFish_Treature)// 明天再來
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsZalnelinFish(enumFishKind Kind)
	{
		if (Kind == enumFishKind.enumZalnelinFish)// 耀星鱻
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Only the gurnard and nemo kinds. The twister variants such as enumTwisterGurnard and
	/// enumTwisterNemo are distinct kinds and return false.
	/// </summary>
	public static bool IsFlockFish(enumFishKind Kind)
	{
		switch (Kind)
		{
			case enumFishKind.enumFishGurnard:
			case enumFishKind.enumFishNemo:
				return true;
			default:
				return false;
		}
	}

	// 雙倍
	public static bool IsDoubleFish(enumFishKind Kind)
	{
		// Thirty kinds. Membership here is independent of the hide checks: enumFishShark, for
		// example, returns true here but false from IsFireStormHide and IsSpecialHide.
		switch (Kind)
		{
			case enumFishKind.enumFifaFish:
			case enumFishKind.enumMoonRabbit:
			case enumFishKind.enumJackOLantern:
			case enumFishKind.enumTurkeyFeast:
			case enumFishKind.enumChristmasFish:
			case enumFishKind.enumLuckyCat:
			case enumFishKind.enumFish2019:
			case enumFishKind.enumSaintPatrick:
			case enumFishKind.enumEasterFish:
			case enumFishKind.enumKangarooFish:
			case enumFishKind.enumDragonBoat:
			case enumFishKind.enumVietnamGirl:
			case enumFishKind.enumCHTanabataFish:
			case enumFishKind.enumVampireDuke:
			case enumFishKind.enumZombieFish:
			case enumFishKind.enumPixie:
			case enumFishKind.enumGiantNemo:
			case enumFishKind.enumGiantButterfly:
			case enumFishKind.enumGiantPufferFish:
			case enumFishKind.enumFishShark:
			case enumFishKind.enumFishKillerWhale:
			case enumFishKind.enumFishMerMaid:
			case enumFishKind.enumGoldenGiantNemo:
			case enumFishKind.enumFishGoldenShark:
			case enumFishKind.enumRedSailFish:
			case enumFishKind.enumLionFish:
			case enumFishKind.enumLightMataRay:
			case enumFishKind.enumFishGoldenKillerWhale:
			case enumFishKind.enumGoldenGiantPufferFish:
			case enumFishKind.enumGoldenGiantButterfly:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Four kinds, and enumFishKingSpiderCrab is the only one of them that IsOceanKing also
	/// accepts.
	/// </summary>
	public static bool IsNeedShakeFish(enumFishKind Kind)// 需要震動的魚
	{
		switch (Kind)
		{
			case enumFishKind.enumFishDragon:
			case enumFishKind.enumFishKingSpiderCrab:// 海怪-大蜘蛛蟹
			case enumFishKind.enumFishLobsterKing:
			case enumFishKind.enumFishDragonTurtle:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Exactly the three kinds that IsGoldenToad, IsMatryoshkaFish and IsZalnelinFish each test on
	/// their own, so the result equals the OR of those three.
	/// </summary>
	public static bool IsNotRepulseFish(enumFishKind Kind)// 不會因為彈砲影響的魚
	{
		switch (Kind)
		{
			case enumFishKind.enumGoldenToad://金蟾
			case enumFishKind.enumMatryoshkaFish://娃娃魚
			case enumFishKind.enumZalnelinFish: //耀星鱻
				return true;
			default:
				return false;
		}
	}

	//處理牽引鏈果實動畫
	public static bool IsDragonFish(enumFishKind Kind)// 處理牽引鏈果實動畫
	{
		// enumFishDragon also returns true from IsBossAwardType, IsNeedShakeFish, FishComingStay
		// and IsFireStormHide, but false from IsBossFish and IsSpecialHide.
		if (Kind == enumFishKind.enumFishDragon)// 京劇龍
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Only SpecialFish_Wind maps to "Twister". Every other subtype, None included, yields
	/// string.Empty, so callers should test for empty before using the key.
	/// </summary>
	public static string GetSubTypeKey(enumFishSubType SubType)
	{
		if (SubType == enumFishSubType.SpecialFish_Wind)
		{
			return "Twister";
		}
		else
		{
			return string.Empty;
		}
	}

	public static int OddsMax(enumFishKind Kind)
	{
		// Indexes Fish2D.FishKind by the enum's integer value, so the table must hold each kind's
		// entry at position (int)Kind, in enum order.
		Fish2D._fishKind fishKind = Fish2D.FishKind[(int)Kind];
		return fishKind.MaxOdds;
	}


	#region 會遮魚
	/// <summary>
	/// Members without an explicit value take the previous value plus one. HUMPBACK_WHALE_LEAVE is
	/// 502, DRAGON_TURTLE_LEAVE is 510, and KING_SPIDERCRAB_LEAVE through KING_ANGLER_LEAVE run
	/// from 1002 to 1008.
	/// </summary>
	public enum EFishEventType
	{
		FISH_WAVE_ENTER = 1,  // 魚群來
		TWISTER_ENTER = 3,  //龍捲
		THUNDER_ENTER = 5,  //落雷
		DRILL_CRAB_ENTER = 7, // 電鑽蟹
		BOMB_CRAB_ENTER = 9,  // 炸彈蟹
		MULTIBOMB_CRAB_ENTER = 11,  //連環炸彈蟹
		WHEEL_CRAB_ENTER = 13, // 暴風蟹	
		WUKON_ENTER = 15, // 无双魚
		FISH_LEAVE = 17,
		HUMPBACK_WHALE_ENTER = 501,//座頭鯨魚來
		HUMPBACK_WHALE_LEAVE,//座頭鯨魚走
		KING_LOBSTER_ENTER,//龍蝦王來
		KING_LOBSTER_LEAVE,//龍蝦王走
		JELLY_FISH_ENTER,//水母來
		JELLY_FISH_LEAVE,//水母走
		INK_FISH_ENTER,//烏賊來
		INK_FISH_LEAVE,//烏賊走
		DRAGON_TURTLE_ENTER,//烏龜來
		DRAGON_TURTLE_LEAVE,//烏龜走
		KING_SPIDERCRAB_ENTER = 1001,//螃蟹王來
		KING_SPIDERCRAB_LEAVE,//螃蟹王走
		KING_TACO_ENTER,//金海星來
		KING_TACO_LEAVE,//金海星走

		KING_LACOSTE_ENTER,//大鱷魚來	海怪
		KING_LACOSTE_LEAVE,//大鱷魚走	海怪

		KING_ANGLER_ENTER,//大王魚來    海怪
		KING_ANGLER_LEAVE,//大王魚走	海怪

		/// <summary>
		/// Pinned to 1009, the value right after KING_ANGLER_LEAVE. Inserting a member into the
		/// 1001 run would push KING_ANGLER_LEAVE onto 1009 and duplicate this code.
		/// </summary>
		GOLDENTOAD_ENTER = 1009,  //金蟾來
		GOLDENTOAD_LEAVE = 1010,	      //金蟾走

		BG_01 = 2001,//背景01
		BG_02 = 2002,//背景02
		BG_03 = 2003,//背景03
		BG_04 = 2004,//背景04
		KING_SPIDERCRAB_BG = 2005,//螃蟹背景
		/// <summary>
		/// Declared after the 2000 codes but valued 19 and 21, continuing the odd enter codes 1 to
		/// 17. Declaration order does not affect explicit values.
		/// </summary>
		BLACK_HOLE_BOSS_ENTER = 19,
		DEEP_SEA_BOMBERMAN_ENTER = 21,
		/// <summary>
		/// The FISH_EVENT_ names are aliases that share values with earlier members. Enum.ToString
		/// on such a value may print either name, and a switch cannot list both names as separate
		/// cases.
		/// </summary>
		FISH_EVENT_FISH_ARMY_ENTER = FISH_WAVE_ENTER,
		FISH_EVENT_CHANGE_BG1 = BG_01,
		FISH_EVENT_CHANGE_BG2 = BG_02,
		FISH_EVENT_CHANGE_BG3 = BG_03,
		FISH_EVENT_CHANGE_BG4 = BG_04,
		FISH_EVENT_CHANGE_KING_BG = KING_SPIDERCRAB_BG,
	}
	#endregion


	#region 魚的透明程度，用於控制破局火時是否要打到
	/// <summary>
	/// 會消失並且不會殺魚時，射到魚時可以回傳的火球
	/// </summary>
	public static bool IsFireStormHide(Fish2D Fish)
	{
		// Matches 32 kinds, then falls back to the subtype rule. Compared with IsSpecialHide, it
		// adds enumFishDragon, the treasure bowl, the cake fish, the treasure turtle and the
		// subtype rule, but omits enumFishKingSpiderCrab. A null Fish throws
		// NullReferenceException on the first read.
		if (Fish.kind == enumFishKind.enumFifaFish || //FIFA
			Fish.kind == enumFishKind.enumMoonRabbit || //月兔
			Fish.kind == enumFishKind.enumJackOLantern || //杰克燈
			Fish.kind == enumFishKind.enumTurkeyFeast || //二合一
			Fish.kind == enumFishKind.enumChristmasFish || //聖誕
			Fish.kind == enumFishKind.enumLuckyCat || //招財貓
			Fish.kind == enumFishKind.enumFish2019 || //兩猪魚
			Fish.kind == enumFishKind.enumZalnelinFish || //耀星鱻
			Fish.kind == enumFishKind.enumSaintPatrick || // 萬聖節
			Fish.kind == enumFishKind.enumEasterFish || // 愚人節
			Fish.kind == enumFishKind.enumGemFish || // 寶石
			Fish.kind == enumFishKind.enumKangarooFish || // 袋鼠海豚
			Fish.kind == enumFishKind.enumDragonBoat || // 端午
			Fish.kind == enumFishKind.enumVietnamGirl || // 越南女孩
			Fish.kind == enumFishKind.enumCHTanabataFish || // 七夕
			Fish.kind == enumFishKind.enumGoldenToad ||
			Fish.kind == enumFishKind.enumMatryoshkaFish ||
			Fish.kind == enumFishKind.enumVampireDuke || // 吸血鬼公爵(会被破局火射到但不会被打死)
			Fish.kind == enumFishKind.enumZombieFish || // 殭屍魚(会被破局火射到但不会被打死)
			Fish.kind == enumFishKind.enumSerialDrillCrab || // 電鑽蟹
			Fish.kind == enumFishKind.enumPixie ||//小魚仙
			Fish.kind == enumFishKind.enumFishDragon ||//京劇龍
			Fish.kind == enumFishKind.enumFishBombCrab || //4)炸彈蟹
			Fish.kind == enumFishKind.enumFishLaserCrab || //5)雷射蟹
			Fish.kind == enumFishKind.enumFishDrillCrab || //6)電鑽蟹
			Fish.kind == enumFishKind.enumFishTreasureBowl || //8白嫖魚
			Fish.kind == enumFishKind.enumFishCakeFish || //9蛋糕魚
			Fish.kind == enumFishKind.enumFishFireStorm || //10破局火
			Fish.kind == enumFishKind.enumFishWheelCrab || //12暴風蟹
			Fish.kind == enumFishKind.enumFishTreasureTurtle || //13箱子烏龜
			Fish.kind == enumFishKind.enumFishMultiBombCrab || //14連環炸彈蟹
			Fish.kind == enumFishKind.enumFishFlashShark //15閃電鯊魚
			)
		{
			return true;
		}
		// Reached only when the kind matched nothing above. Any fish for which IsFeatureFish is
		// true on its SubType returns true, whatever its kind.
		if (Fish.SubType != enumFishSubType.None)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 會消失但是不會殺魚時
	/// </summary>
	public static bool IsSpecialHide(Fish2D Fish)
	{
		// Checks the kind only and never SubType. A feature fish of an unlisted kind therefore
		// returns false here yet true from IsFireStormHide.
		if (Fish.kind == enumFishKind.enumFifaFish || //FIFA
			Fish.kind == enumFishKind.enumMoonRabbit || //月兔
			Fish.kind == enumFishKind.enumJackOLantern || //杰克燈
			Fish.kind == enumFishKind.enumTurkeyFeast || //二合一
			Fish.kind == enumFishKind.enumChristmasFish || //聖誕
			Fish.kind == enumFishKind.enumLuckyCat || //招財貓
			Fish.kind == enumFishKind.enumFish2019 || //兩猪魚
			Fish.kind == enumFishKind.enumZalnelinFish || //耀星鱻
			Fish.kind == enumFishKind.enumSaintPatrick || // 萬聖節
			Fish.kind == enumFishKind.enumEasterFish || // 愚人節
			Fish.kind == enumFishKind.enumGemFish || // 寶石
			Fish.kind == enumFishKind.enumKangarooFish || // 袋鼠海豚
			Fish.kind == enumFishKind.enumDragonBoat || // 端午
			Fish.kind == enumFishKind.enumVietnamGirl || // 越南女孩
			Fish.kind == enumFishKind.enumCHTanabataFish || // 七夕
			Fish.kind == enumFishKind.enumGoldenToad ||
			Fish.kind == enumFishKind.enumMatryoshkaFish ||
			Fish.kind == enumFishKind.enumVampireDuke || // 吸血鬼公爵(会被破局火射到但不会被打死)
			Fish.kind == enumFishKind.enumZombieFish || // 殭屍魚(会被破局火射到但不会被打死)
			Fish.kind == enumFishKind.enumSerialDrillCrab || // 電鑽蟹
			Fish.kind == enumFishKind.enumPixie ||//小魚仙
			Fish.kind == enumFishKind.enumFishBombCrab ||//2)炸彈蟹
			Fish.kind == enumFishKind.enumFishLaserCrab ||//3)雷射蟹
			Fish.kind == enumFishKind.enumFishDrillCrab ||//4)電鑽蟹
			Fish.kind == enumFishKind.enumFishKingSpiderCrab ||//9)海怪-大蜘蛛蟹
			Fish.kind == enumFishKind.enumFishFireStorm || //10破局火
			Fish.kind == enumFishKind.enumFishWheelCrab || //12暴風蟹
			Fish.kind == enumFishKind.enumFishMultiBombCrab || //14連環炸彈蟹
			Fish.kind == enumFishKind.enumFishFlashShark //15閃電鯊魚
			)
		{
			return true;
		}
		return false;
	}

	#endregion

	#region 產生魚群時魚是否要因為其他的魚已經被遮住而飛到畫面外
	/// <summary>
	/// 不會因此飛走的魚
	/// </summary>
	public static bool FishComingStay(enumFishKind Kind)
	{
		// Any kind not listed, bosses and ocean kings included, returns false by default.
		switch (Kind)
		{
			case enumFishKind.enumCHTanabataFish:// 七夕
			case enumFishKind.enumGoldenToad:// 金蟾
			case enumFishKind.enumFishDragon:// 京劇龍
			case enumFishKind.enumLuckyCat:// 招財貓
			case enumFishKind.enumGemFish://寶石魚
				return true;
			default:
				return false;
		}
	}
	#endregion

	#region 雙子落雷免疫
	/// <summary>
	/// 根據目前雙子落雷的說法例外獎池，跟會殺魚的蟹
	/// </summary>
	public static bool ThunderTwoExceptBonusFish(enumFishKind Kind)
	{
		// Twenty-six kinds: the treasure bowl and cake fish, the six Twister variants and
		// enumFishTwistFish, every crab kind including the line and serial ones, and the gem,
		// toad, matryoshka, Zalnelin and lucky-cat kinds. enumLuckyCat is the only IsDoubleFish
		// kind in this list, and enumPixie and enumVampireDuke are not in it.
		switch (Kind)
		{
			case enumFishKind.enumFishTreasureBowl://白嫖魚
			case enumFishKind.enumFishCakeFish://蛋糕魚
			case enumFishKind.enumTwisterGurnard://龍蒟醬魚
			case enumFishKind.enumTwisterNemo://龍小丑
			case enumFishKind.enumTwisterPuffer://龍河豚
			case enumFishKind.enumTwisterSnail://龍南翁
			case enumFishKind.enumTwisterLobster://龍龍蝦
			case enumFishKind.enumTwisterAngler://龍大王
			case enumFishKind.enumFishFireStorm://破局火
			case enumFishKind.enumFishWheelCrab://暴風蟹
			case enumFishKind.enumFishBombCrab://炸彈蟹
			case enumFishKind.enumFishLaserCrab://雷射蟹
			case enumFishKind.enumFishDrillCrab://電鑽蟹
			case enumFishKind.enumFishKingSpiderCrab://大蜘蛛蟹
			case enumFishKind.enumFishTreasureTurtle://箱子烏龜
			case enumFishKind.enumLuckyCat://招財貓
			case enumFishKind.enumZalnelinFish://耀星鱻
			case enumFishKind.enumGemFish://寶石魚
			case enumFishKind.enumGoldenToad://金蟾
			case enumFishKind.enumMatryoshkaFish://娃娃魚
			case enumFishKind.enumSerialDrillCrab://電鑽螃蟹
			case enumFishKind.enumFishFlashShark://閃電鯊魚
			case enumFishKind.enumFishTwistFish://龍捲魚
			case enumFishKind.enumFishLineBombCrab://炸彈蟹(導彈)
			case enumFishKind.enumFishLineDrillCrab://電鑽蟹(導彈)
			case enumFishKind.enumFishMultiBombCrab://連環炸彈蟹
				return true;
			default:
				return false;
		}
	}
	#endregion
}
