/*
 * Carries the PK-mode weapon messages between client and server: shots, blast (hit) requests, bet
 * upgrades and weapon-info queries, and turns the replies into game updates. Init must run first,
 * since it registers onShoot and onBlast for the two PK commands and caches the game systems they
 * use. A shot reply with a zero bullet count for the main seat stops local firing, and shots by
 * other seats go to WeaponManager for replay. A blast reply becomes a DieFishData list; fish with
 * no local object are credited at once, and the list then goes to HitFishRequestCallback, which
 * sets award times, raises FishDieEvent and asks FishMaintainer to kill the fish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FishCore;
using JallaNia;
using UnityEngine;
using UnitySteer2D.Behaviors;
using Object = System.Object;

namespace ValriZo
{
    /// <summary>
    /// Command names used both for sending and for registering the reply handlers, so Shoot, Blast
    /// and their replies share the same strings.
    /// </summary>
    class PK_WeaponSystemCmd
    {
        public string pk_shoot = "pk_w1";
        public string pk_blast = "pk_w2";
    }

    // 砲彈與魚部分/////////
    public class FishPK_WeaponSystem : BaseSystem
    {
        float NETWORK_TIMEOUT_WARNING = 1;
        int NETWORK_TIMEOUT_WARNING_TIMES = 10;
        int SHOOT_TIMEOUT_ERROR = 10;
        int SHOOT_TIMEOUT_WARNING = 3;

        private bool isNetworkWarning = false;
        private int m_iWarningTimes = 0;
        private bool isShootError = false;
        private bool isShootWarning = false;

        private bool m_Cheat = false;

        /// <summary>
        /// Supplies the JSON key names for every message field this class reads or writes.
        /// </summary>
        private WeaponData m_WeaponData = new WeaponData();

        private PK_WeaponSystemCmd m_WeaponSystemCmd = new PK_WeaponSystemCmd();

        private Dictionary<string, float> m_TimeoutMap = new Dictionary<string, float>();
        private Dictionary<string, float> m_UpdateTimeout = new Dictionary<string, float>();

        public Action<FishDieEventArgs> FishDieEvent;
        public Action<int> BetUpgradeEvent;
        public Action<JSON[]> WeaponListEvent;
        public Action<JSON> ThemeUnlockEvent;
        public Action<float> NetworkBlockShootEvent;
        public Action NetworkErrorEvent;

        /// <summary>
        /// Set when the server reports zero bullets for the main seat; FishPK_WeaponManager stops
        /// sending shots while it is true. Nothing in this class sets it back.
        /// </summary>
        public bool m_UserShootEnd = false;

        private GameSystem m_GameSystem;
        private FishPK_GameSystem m_PKGameSys;

        public FishPK_WeaponSystem(GameClient gameClient) : base(gameClient, "pkweapon")
        {
        }

        public override void OnDestroy()
        {
            // With every subscriber dropped, no handler is called or kept alive after teardown;
            // both timeout maps are emptied too.
            FishDieEvent = null;
            BetUpgradeEvent = null;
            WeaponListEvent = null;
            ThemeUnlockEvent = null;
            NetworkBlockShootEvent = null;
            NetworkErrorEvent = null;
            m_TimeoutMap.Clear();
            m_UpdateTimeout.Clear();
        }

        public string RegisterName
        {
            get { return GetType().Name; }
        }

        public override void Init()
        {
            // Replies to Shoot and Blast reach onShoot and onBlast only through these
            // registrations.
            Register(m_WeaponSystemCmd.pk_shoot, onShoot);
            Register(m_WeaponSystemCmd.pk_blast, onBlast);
            m_GameSystem = m_GameClient.getGameSystem();

            m_PKGameSys = m_GameClient.getPKGameSystem();
        }

        #region Launch Procedure (Launch - Server - Check - Client)
        #region Launch
        public void onThemeUnlock( JSON Data)
        {
            if (ThemeUnlockEvent != null)
                ThemeUnlockEvent(Data);
        }

        /// <summary>
        /// This method is used to send the shoot message
        /// 發射
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="id">Id.</param>
        public void Shoot(int x, int y, string id)
        {
            // The seat is read from the main player when the message is sent and goes out with the
            // position and bullet ID.
            Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();

            int seat = player.seat;
            JSON jsonData = new JSON();
            jsonData[m_WeaponData.x] = x;
            jsonData[m_WeaponData.y] = y;
            jsonData[m_WeaponData.id] = id;
            jsonData[m_WeaponData.seat] = seat;

            Send(m_WeaponSystemCmd.pk_shoot, jsonData);
        }
        #endregion Launch
        #region Server

        public Action<int, int> Event_Bullet;

        private void onShoot(JSON data)
        {
            // Each shot reply carries the position, bullet ID, seat and the pk_bullets count for
            // that seat.
            int startPosX = data.ToInt(m_WeaponData.x);
            int startPosY = data.ToInt(m_WeaponData.y);
            string sBullletID = data.ToString(m_WeaponData.id);
            int iSeatID = data.ToInt(m_WeaponData.seat);
            int iBulletNo = data.ToInt(m_WeaponData.pk_bullets);
            
            // A zero count for the main seat ends local firing; for other seats the count only
            // reaches Event_Bullet.
            if (iSeatID == m_GameSystem.getMainPlayerSeat() && 0 == iBulletNo)
            {
                m_UserShootEnd = true;           
            }

            // Raised for every seat before the player lookup, so listeners get the count even when
            // the player is unknown.
            if (Event_Bullet != null)
            {
                Event_Bullet(iBulletNo, iSeatID);
            }
            

            Player player = m_GameSystem.getPlayer(iSeatID);
            if (player == null)
            {
                return;
            }
            int weapon = player.weapon;
            int bet = player.bet_value;

            // The main seat's own shot already played its effect in PlayerShoot, so only other
            // seats are forwarded for replay.
            if (iSeatID != m_GameSystem.getMainPlayerSeat())
            {
                ReceiveShootRequestCallback(startPosX, startPosY, weapon, new[] { sBullletID }, bet, iSeatID, -1);
            }
        }
        #endregion Server

        #region Check
        /// <summary>
        /// Sends the bullet ID, the main seat and the fish ID list in one pk_blast message.
        /// </summary>
        public void Blast(string id, List<int> fishes)
        {
            int seat = m_GameSystem.getMainPlayerSeat();
            JSON jsonData = new JSON();
            jsonData[m_WeaponData.id] = id;
            jsonData[m_WeaponData.seat] = seat;
            jsonData[m_WeaponData.fish_id_list] = fishes;
            Send(m_WeaponSystemCmd.pk_blast, jsonData);
        }

        public void onBlast(JSON data)
        {
            string id = data.ToString(m_WeaponData.id);
            int seat = data.ToInt(m_WeaponData.seat);
            int bet = data.ToInt(m_WeaponData.bet);
            double credit = data.ToDouble(m_WeaponData.pk_score);
            // fish_dead_dict maps each killed fish's server ID, as a string key, to its odds, coin
            // and optional item table.
            JSON dieFishDict = data.ToJSON(m_WeaponData.fish_dead_dict);

            Player player = m_GameSystem.getPlayer(seat);
            if (player == null)
            {
                return;
            }

            List<DieFishData> fishList = new List<DieFishData>();
            foreach (var item in dieFishDict.fields)
            {
                // Convert.ToInt32 throws on a key that is not a number, which ends the handling of
                // the whole reply.
                Int32 sid = System.Convert.ToInt32(item.Key);
                int odds = 0, coin = 0;
                JSON itemDict = null;
                JSON fishData = (JSON)item.Value;
                odds = fishData.ToInt(m_WeaponData.odds);
                coin = fishData.ToInt(m_WeaponData.coin);
                itemDict = fishData.ToJSON(m_WeaponData.item_dict);

                DieFishData dieFish = new DieFishData();
                dieFish.Sid = sid;
                dieFish.Wins = coin;
                dieFish.Odds = odds;

                if (itemDict != null)
                {
                    dieFish.Item = new List<DieFishData.item>();
                    foreach (var itemChild in itemDict.fields)
                    {
                        // Item keys are item types and values are counts, both read through
                        // Convert.ToInt16, so a value outside the Int16 range throws.
                        Int16 itemType = System.Convert.ToInt16(itemChild.Key);
                        int itemCount = System.Convert.ToInt16(itemChild.Value);
                        dieFish.AddItem(itemType, itemCount);
                    }
                }
                // Added before the local lookup, so fish with no local object are still passed on
                // to HitFishRequestCallback.
                fishList.Add(dieFish);

                // With no local fish object to animate, the coins go to the player and the UI at
                // once and any items drop for the seat.
                Fish2D fish2D = FishMaintainer.Instance.SetFishKillPlayerByServerID(sid, seat);
                if(fish2D == null)
                {
                    m_GameSystem.getPlayer(seat).coin += dieFish.Wins;
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(seat, dieFish.Wins, false);
                    if (PlayerUIManager.Instance.AddPK_Coin != null)
                    {
                        PlayerUIManager.Instance.AddPK_Coin(dieFish.Wins, seat, 0.1f);
                    }
                    // Item starts empty and is filled from the reply's item table, so a fish with
                    // none drops nothing.
                    if (dieFish.Item.Count > 0)
                        DropItemManager.Instance.DropItem(dieFish, seat);
                    continue;
                }

                // With a local fish, its position is stored so the award and drop start where it
                // was; the coins are not added here.
                dieFish.Pos = fish2D.transform.position;
                if (dieFish.Item.Count > 0)
                    DropItemManager.Instance.DropItem(dieFish, seat);
            }

            // The blast's total credit, bullet ID and bet go along with the list.
            HitFishRequestCallback(credit, id, fishList, bet, seat);
        }

        #endregion Check
        #endregion

        #region upgrade bet
        public void onPressBetUpgrade()
        {
            Send("bet_upgrade", null);
        }
        public void onBetUpgrade(JSON data)
        {
            // On success the main player's gem total is replaced, and the reward gold of the new
            // highest bet level, taken from the bet-level table, is added to the money list before
            // BetUpgradeEvent gets the level.
            if (data.ToBoolean("ok"))
            {
                int betMax = data.ToInt("bet_type_max");

                int gem = data.ToInt("gem");

                Player player = m_GameSystem.getMainPlayer();
                player.gem = gem;

                int bonus = EntityLibrary.TableManager.GetBetLevel((uint)betMax).RewardGold;

                //顯示升級獎金
                m_GameSystem.AddMoneyToList(bonus, false, CreditType.None, 0, ItemType.Coin);

                if (BetUpgradeEvent != null)
                {
                    BetUpgradeEvent(betMax);
                }
            }
            else
            {
                Debug.Log("Upgrade bet fail", Debug.PrintLevel.all);
            }
        }
        #endregion

        #region pk club
        public void OnReceiveClubMessage(string Cmd, IEventClubMember Sender, System.EventArgs Args, Action<string, IEventClubMember, EventArgs> CallBack = null)
        {
      
        }
        #endregion

        #region 武器

        /// <summary>
        /// Asks the server for the weapon list of the main player's seat.
        /// </summary>
        public void onGunInfo()
        {
            Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();

            int seat = player.seat;
            JSON jsonData = new JSON();
            jsonData["seat"] = seat;

            Send("weapon_info",jsonData);
        }

        /// <summary>
        /// Builds a fixed list of item entries, each enabled with limit_time -1, used in place of
        /// the server list when m_Cheat is set.
        /// </summary>
        private JSON[] CheatMode()
        {
            JSON itemFire = new JSON();
            itemFire["item_id"] = 50001;
            itemFire["enable"] = true;
            itemFire["limit_time"] = -1;

            JSON itemElectric = new JSON();
            itemElectric["item_id"] = 51001;
            itemElectric["enable"] = true;
            itemElectric["limit_time"] = -1;

            JSON itemFreeze = new JSON();
            itemFreeze["item_id"] = 51002;
            itemFreeze["enable"] = true;
            itemFreeze["limit_time"] = -1;

            JSON itemDrill = new JSON();
            itemDrill["item_id"] = 51003;
            itemDrill["enable"] = true;
            itemDrill["limit_time"] = -1;

            JSON itemLaser = new JSON();
            itemLaser["item_id"] = 51004;
            itemLaser["enable"] = true;
            itemLaser["limit_time"] = -1;

            JSON itemBomb = new JSON();
            itemBomb["item_id"] = 51005;
            itemBomb["enable"] = true;
            itemBomb["limit_time"] = -1;

            JSON itemMissile = new JSON();
            itemMissile["item_id"] = 51006;
            itemMissile["enable"] = true;
            itemMissile["limit_time"] = -1;

            JSON itemWheel = new JSON();
            itemWheel["item_id"] = 51007;
            itemWheel["enable"] = true;
            itemWheel["limit_time"] = -1;

            JSON itemBeamTurret = new JSON();
            itemBeamTurret["item_id"] = 51008;
            itemBeamTurret["enable"] = true;
            itemBeamTurret["limit_time"] = -1;

            JSON itemBeamTurretReally = new JSON();
            itemBeamTurretReally["item_id"] = 51009;
            itemBeamTurretReally["enable"] = true;
            itemBeamTurretReally["limit_time"] = -1;
            JSON[] powerList =
            {
            itemFire,
            itemElectric,
            itemFreeze,
            itemDrill,
            itemLaser,
            itemBomb,
            itemMissile,
            };
            return powerList;
        }

        public void onReGunInfo(JSON data)
        {
            // The server's info array is read even when the local list replaces it below.
            JSON[] weapons = data.ToArray<JSON>("info");

            if (m_Cheat)
            {
                JSON[] _CheatDatta = CheatMode();
                if (WeaponListEvent != null && _CheatDatta != null)
                    WeaponListEvent(_CheatDatta);
                else
                    Debug.LogError("_CheatDatta NULL");
            }
            else
            {
                // With no subscriber the list is dropped.
                if (WeaponListEvent != null)
                    WeaponListEvent(weapons);

            }
        }

        #endregion

        #region Data Processing
        /// <summary>
        /// Passes another seat's shot to the weapon manager as a Vector3 at z 0, with iBulletType
        /// given as both bullet type and weapon type.
        /// </summary>
        private void ReceiveShootRequestCallback(int iMouseX, int iMouseY, int iBulletType, string[] strBulletID, int iBet, int iSeatID, int target, bool isViolent = false)
        {
            WeaponManager.Instance.OtherPlayerShootData(new Vector3(iMouseX, iMouseY, 0), iBulletType, strBulletID, iBulletType, iSeatID, iBet, isViolent, target);
        }

        #region Hit Procedure (Hit - Server - Check - Client)
        #region Hit
        public void SendHitRequest(string strBulletID, int iBulletType,List<int> veciFishID)
        {
            // An empty list sends nothing; FishPK_WeaponManager.HitFishRequest already returns
            // before this call for an empty list.
            if (veciFishID == null || veciFishID.Count == 0)
            {
                Debug.LogError("[ArkSystemHandler]HitRequest fish id list is null");
                return;
            }
            Blast(strBulletID, veciFishID);
        }

        #endregion Hit
        #region Server

        #endregion Server
        #region Check
        /// <summary>
        /// Callback when the hit fish request is initiated
        /// </summary>
        /// <param name="FishCredit">credit of this hit.</param>
        /// <param name="strBulletID">bullet id.</param>
        /// <param name="dieFishArray">killed fishes.</param>
        /// <param name="iBet">bet value.</param>
        /// <param name="iSeatID">Serial number of this user</param>
        public void HitFishRequestCallback(double FishCredit, string strBulletID, List<DieFishData> dieFishArray, int iBet, int iSeatID = -1)
        {
            // A null or empty list ends here with no event and no kill.
            if (dieFishArray == null || dieFishArray.Count == 0)
                return;

            //logic part
            List<DieFishData> newDieFishArray = new List<DieFishData>();

            // The event carries the seat, bullet ID and total credit of the blast; only fish kept
            // by the loop below are added to it.
            FishDieEventArgs dieFishEventArgs = new FishDieEventArgs();
            dieFishEventArgs.PlaySeat = iSeatID;
            dieFishEventArgs.DieFishDataList.Clear();
            dieFishEventArgs.BulletID = strBulletID;
            dieFishEventArgs.FishCredits = FishCredit;
            dieFishEventArgs.creditType = CreditType.blast;


            int mixMaxOdds = 0;
            float fMaxMixStayTime = 0.0f;
            bool bContainDouble = false;
            //logic part
            for (int i = 0; i < dieFishArray.Count; i++)
            {
                int sid = dieFishArray[i].Sid;
                int subType = dieFishArray[i].SubType;
                Fish2D fish2D = FishMaintainer.Instance.SetFishKillPlayerByServerID(sid, iSeatID);
                // A fish is kept only if it has a local object and the bet is non-zero; the rest
                // are logged and left out of both lists.
                if (fish2D != null && iBet != 0)
                {
                    // A special fish is left out of this kill, and left for its own feature
                    // handling; the fish after it are still processed.
                    if (IsCustomFeatureFish(fish2D))
                        continue;

                    dieFishArray[i].Type = (int)fish2D.type;
                    dieFishArray[i].SubType = (int)fish2D.SubType;
                    dieFishArray[i].Pos = fish2D.transform.position;
                    dieFishArray[i].Kind = (int)fish2D.kind;

                    // Double and boss fish feed the longest stay time, used below when the main
                    // player kills several fish at once with a double fish among them.
                    if (FishRules.IsDoubleFish((Fish2D.enumFishKind)dieFishArray[i].Kind) || FishRules.IsBossFish((Fish2D.enumFishKind)dieFishArray[i].Kind))
                    {
                        if (dieFishArray[i].Odds > mixMaxOdds)
                        {
                            mixMaxOdds = dieFishArray[i].Odds;
                        }

                        if(FishRules.IsDoubleFish((Fish2D.enumFishKind)dieFishArray[i].Kind))
                        {
                            bContainDouble = true;
                        }

                        float fTempStayTime = FishMaintainer.Instance.GetFishStayTime(dieFishArray[i].Kind, false, false, dieFishArray[i].Odds);
                        if (fTempStayTime > fMaxMixStayTime)
                        {
                            fMaxMixStayTime = fTempStayTime;
                        }
                    }


                    // Both lists get the same objects in the same order, so index i in the next
                    // loop refers to the same fish in each.
                    dieFishEventArgs.DieFishDataList.Add(dieFishArray[i]);
                    newDieFishArray.Add(dieFishArray[i]);
                }
                else
                {
                    Debug.LogWarning($"[WeaponSystem] HitFishRequestCallback fish2D is null:{i.ToString()}, sid:{sid.ToString()}, subType:{subType.ToString()}, iBet: {iBet.ToString()}");
                }
            }

            bool bMainPlayerMix = false;
            // The size test counts the input list, fish dropped above included. Example: a double
            // fish with stay time 3 and a normal fish, killed by the main seat, both get 3, so
            // their awards show together.
            if(dieFishArray.Count > 1 && iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() && bContainDouble)
            {
                bMainPlayerMix = true;
            }
            for (int i = 0; i < dieFishEventArgs.DieFishDataList.Count; ++i)
            {
                float fTimeSec = 0.0f;
                if (bMainPlayerMix)
                {
                    fTimeSec = fMaxMixStayTime;
                }
                else
                {

                    // Otherwise each fish gets its own stay time; whether it counts as a winnings
                    // fish is judged from the first entry of the input list.
                    fTimeSec = FishMaintainer.Instance.GetFishStayTime(dieFishEventArgs.DieFishDataList[i].Kind, false, FishRules.IsWinningsFish((Fish2D.enumFishKind)dieFishArray[0].Kind), dieFishEventArgs.DieFishDataList[i].Odds);
                }

                dieFishEventArgs.DieFishDataList[i].ShowAwardsTime = fTimeSec;
                newDieFishArray[i].ShowAwardsTime = fTimeSec;
            }


            // Raised only when at least one fish passed the filter.
            if (dieFishEventArgs.DieFishDataList.Count > 0)
            {
                FishDieEvent(dieFishEventArgs);
            }

            if (FishMaintainer.Instance == null)
            {
                Debug.LogError($"{GetType().Name} HitFishRequestCallback FishMaintainer.Instance is null!!");
                return;
            }

            // KillFishes gets the kept fish with their award times already set.
            if(newDieFishArray.Count > 0)
                FishMaintainer.Instance.KillFishes(iSeatID, iBet, newDieFishArray);
        }

        /// <summary>
        /// True for the listed crab, fire storm and flash shark types and for the SpecialFish_Wind
        /// subtype; HitFishRequestCallback leaves such fish out of the normal kill.
        /// </summary>
        bool IsCustomFeatureFish(Fish2D Fish)
        {
            switch (Fish.type)
            {
                case Fish2D.enumFishType.enumType_BombCrab:
                case Fish2D.enumFishType.enumType_LaserCrab:
                case Fish2D.enumFishType.enumType_DrillCrab:
                case Fish2D.enumFishType.enumType_FireStorm:
                case Fish2D.enumFishType.enumType_WheelCrab:
                case Fish2D.enumFishType.enumType_MultiBombCrab:
                case Fish2D.enumFishType.enumType_FlashShark:
                case Fish2D.enumFishType.enumType_SerialDrillCrab:

                return true;
                default:
                    if (Fish.SubType == Fish2D.enumFishSubType.SpecialFish_Wind) //color shark
                        return true;
                return false;
            }
        }
        #endregion Check
        #endregion
        #endregion

        #region 私有方法
        public void ClearTimeoutMap()
        {
            // The warning count is reset along with the timeout entries.
            m_iWarningTimes = 0;
            m_TimeoutMap.Clear();
        }
        #endregion
    }
}
