/*
 * Enums for the OceanKing game: language choice, feature kinds, weapon kinds and bullet kinds,
 * several with alias members.
 */
using UnityEngine;

namespace OceanKing
{
    public enum OC_MultLang
    {
        EN,
        ZH_HANT,
        ZH_HANS,
        English = EN,
    }

    //特效種類
    public enum OceanKing_FeatureKind
    {
        BombCrab = 0,
        VortexFish,
        LightningChain,
        ElecCrab,
        DrillCrab,
        NON,
    }


    //武器種類
    public enum WeaponType
    {
        NORMAL,		//0
        MACHINEGUN,	//1
        RADAR,		//2
        ELETRIC,	//3
        DRILL,		//4
        MAX,
        /// <summary>
        /// Aliases share the underlying value, so AutoWeapon, ELEC and ELETRIC are all 3, and a
        /// switch cannot list two of them as separate cases.
        /// </summary>
        AutoWeapon = ELETRIC,
        MultiplyWeapon = DRILL,
        ELEC = ELETRIC,
        DRILLCRAB = DRILL,
    }


    //子彈種類
    public enum BulletType
    {
        NET,
        FIRE,
        LOCKON,
        ELETRIC,
        DRILL,
        MAX,
        Drill = DRILL,
        BigBoss = ELETRIC,
    }
}
