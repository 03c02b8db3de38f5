/*
 * Numbers each machine game in the order it was created. Every member has an explicit value, so
 * reordering members does not change any ID. Default is 0 and means no machine. The slot games run
 * from 1 to 74 with no gaps, and a separate game sits far away at 500.
 */
using UnityEngine;

//遊戲創建順序
public enum MachineID
{
    Default = 0,

    M_DolphinsNight = 1,

    M_WildWedding = 2,

    M_HomerunBaseball = 3,

    M_LostEgypt = 4,

    M_HelloDoggy = 5,

    M_FortunePanda = 6,

    M_SAYURI = 7,

    M_CalriTia = 8,

    M_MoneyMage = 9,

    M_GodOfWealthEX = 10,

    M_Volcano = 11,

    M_Aladdin = 12,

    M_GongXiFaCai = 13,

    M_Rooster88 = 14,

    M_Medusa = 15,

    M_GladiatorEX = 16,

    M_RobinOfSherwood = 17,

    M_MeetAlice = 18,

    M_IrishLuck = 19,

    M_SexyEvil = 20,

    M_CaptainJack = 21,

    M_FireSpin = 22,

    M_Hercules = 23,

    M_FortuneTree = 24,

    M_DayOfTheDead = 25,

    M_HoHoHo = 26,

    M_TheThreeLittlePigs = 27,

    M_WitchForest = 28,

    M_5DragonLegend = 29,

    M_EasterIsland = 30,

    M_MonkeyKing = 31,

    M_SherlockHolmes = 32,

    M_JungleQueen = 33,

    M_FruitCarnival = 34,

    M_SambaCarnival = 35,

    M_Zeus = 36,

    M_WuZetian = 37,

    M_WildFishing = 38,

    M_HighwayGold = 39,

    M_FortuneOfLegends = 40,

    M_MeetAliceEX = 41,

    M_FuXingGaoZhao = 42,

    M_FortunePandaEX = 43,

    M_BeachBabes = 44,

    M_FortuneCat = 45,

    M_RobinOfSherwoodEX = 46,

    M_HelloDoggyDeluxe = 47,

    M_ArcaneEgypt = 48,

    M_ThreeMusketeers = 49,

    M_GoldenPiggy = 50,

    M_DragonKnight = 51,

    M_FortuneLantern = 52,

    M_WildFishingEX = 53,

    M_SongkranFestival = 54,

    M_Daruma = 55,

    M_MonsterFamily = 56,

    M_GummyParty = 57,

    M_Atlantis = 58,

    M_BridgeOfLove = 59,

    M_AbyssalTrek = 60,

    // --- 以上是MAX 遊戲 --- 
    M_BingoBingo = 61,

    M_PresidentMania = 62,

    M_RoyalAgent = 63,

    M_LionSafari = 64,

    M_Mafia = 65,

    M_VolcanoEX = 66,

    M_DolphinsNightEX = 67,

    M_CalriTiaEX = 68,

    M_HelloDoggyEX = 69,

    M_DragonGate = 70,

    M_LostEgyptEx = 71,

    M_IrishLuckEx = 72,

    M_Mulan = 73,

    M_Onmyoji = 74,

    /// <summary>
    /// SLOTMAX is 75, one past M_Onmyoji at 74, so a range from 1 to SLOTMAX - 1 covers all 74 slot
    /// IDs and skips Default.
    /// </summary>
    SLOTMAX = 75,

    /// <summary>
    /// At 500 this is well outside 1–75, so any range bounded by SLOTMAX leaves it out.
    /// </summary>
    M_dalverexOceanKing2 = 500,
    
    /// <summary>
    /// MAX is 501, one above the highest member, so it bounds the whole enum and not only the slot
    /// games.
    /// </summary>
    MAX = 501,
}
