/*
 * Numbers the language sets: the lobby and early games count up from 0, ending at _RobinHood as
 * 23, while the later block restarts at 900.
 */
namespace ALLAVEX
{
public enum MultLangSet
{
   Default = -1,
   _Lobby,
   _Magic_Brush,
   _The_Ocean,
   _Fast_Food_Restaurant,
   _Animal_Mafia,
   _Happy_Hour,
   _Monster_Family,
   _Wild_Wild_West,
   _Lost_Egypt,
   _Pirate_Bay,
   _Meet_Alice,
   _Marco_Polo,
   _God_Of_Wild,
   _Dragon_Treasure,
   _African_Wild,
   _Spin_Fighters,
   _Salon_Boss,
   _Candy_Shop,
   _Homerunbaseball,
   _Christmas,
   _WeAreHeroines,
   _ChineseNewYear,
   _WildWedding,
   _RobinHood,
   /// <summary>
   /// Members from here count up from 900, so _IntoTheMine is 915.
   /// </summary>
   _Social = 900,
   _TicketCenter,
   _RainBowLuck,
   _PaintEaster,
   _FIFA,
   _Aladdin,
   _HalloWin,
   _Gladiator,
   _MadBoxZombies,
   _ThreePigs,
   _TicketJackBeans,
   _ForTunePanda,
   _MonsterBuster,
   _ZombieNewYear,
   _ThreeKingdoms,
   _IntoTheMine,//915
   _DolphinNight,
   _CalriTia,
   _Volcano,
   _MoneyMage,
   _SexyEvil,
   _FaFaFa,
   _GoldenHen,
   _HelloDoggy,
   _Geisha,//924
   _Medusa,
   _HotShot,
   _CaptainJack,
   _GAMEID,
   _Hercules,
   /// <summary>
   /// Max is 930, one past _Hercules, not the number of members.
   /// </summary>
   Max
}
}
