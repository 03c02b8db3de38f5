/*
 * Turns the server's "sk_flash" broadcast into a SkillFlash run. It reads the flash fish, the sids
 * of the killed fish with their odds and the total win, resolves the sids to client fish and asks
 * SkillSystem to create the skill; the creation callback hands those lists to SkillFlash.UseSkill.
 * If the flash fish is missing on the client, the seat is credited with the win directly and no
 * skill is created. SendFlashRangeFishes sends a list of fish sids under "sk_flash_range".
 */
using System.Collections.Generic;
using ValriZo;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillFlashObject
    {
        GameSystem      m_GameSystem;
        SkillSystem     m_SkillSystem;

        public SkillFlashObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem   = SkillSys;
            m_GameSystem    = m_Client.getGameSystem();

            SetRegister();
        }
        void SetRegister()
        {
            m_SkillSystem.Register("sk_flash" ,OnInfoReceive);      
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                    UnityEngine.Debug.LogWarning("[Skill][Boardcast : OnFlashReceive] Data is NULL.");
                    return;
            }
            int _FlashFishSID   = JsonData.ToInt("id");
            int _Seat           = JsonData.ToInt("seat");
            // "fish" and "odds" are read as parallel arrays; ProccessData reads Odds at the same
            // index as each fish, so "odds" must be at least as long as "fish".
            int[] _FishIDs      = JsonData.ToArray<int>("fish");
            int[] _Odds         = JsonData.ToArray<int>("odds");
            double _Win         = JsonData.ToDouble("total_win");
            int _TotalOdds      = JsonData.ToInt("total_odds");

            Fish2D _FlashFish = FishMaintainer.Instance.GetFishBySID(_FlashFishSID);
            // Without the flash fish, no animation can be shown, so the win goes straight to the
            // seat's UI money and player coin balance.
            if (_FlashFish == null)
            {
                    UnityEngine.Debug.LogError(GetType().Name + " :OnInfoReceive Flash Fish2D is null!");
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(_Seat, _Win);
                    m_GameSystem.getPlayer(_Seat).coin += _Win;
                    return;
            }

            List<Fish2D> _FishList;
            List<int> _OddsList;
            ProccessData(ref _FishIDs , ref _Odds ,out _FishList , out _OddsList, 0);
            // Only the main player's win is added to the GameSystem money list; other seats are
            // credited through the skill's awards.
            if (_Seat == m_GameSystem.getMainPlayerSeat())
            {
                m_GameSystem.AddMoneyToList(_Win);
            }

            // The lists, total odds and win are captured here and used only when SkillSystem runs
            // the creation callback.
            m_SkillSystem.AddSkill(ESkillType.Flash, _Seat, 0, 1, 
            (SkillModel Skill) => 
            {
                SkillFlash _Flash = Skill as SkillFlash;
                _Flash.UseSkill( _FlashFish,  _FishList, _OddsList, _TotalOdds,  _Win);
            });
        }
        /// <summary>
        /// The payload holds only "fish"; a null array is sent as an empty one.
        /// </summary>
        public void SendFlashRangeFishes(int FlashFishID, int[] FishIDs)
        {
            JSON _Data = new JSON(); 
            _Data["fish"] = (FishIDs != null) ? FishIDs : new int[0];
            m_SkillSystem.Send("sk_flash_range", _Data);
        }
        /// <summary>
        /// Builds parallel lists starting at StartIndex, which is 0 here. Missing fish stay in
        /// FishList as null, so index i still matches OddsList[i]. Fish that are present have their
        /// frozen and paralysis states removed before the flash plays.
        /// </summary>
        void ProccessData(ref int[] FishID , ref int[] Odds , out List<Fish2D> FishList , out List<int> OddsList, int StartIndex)
        {
            FishList    = new List<Fish2D>();
            OddsList    = new List<int>();
            for (int i = StartIndex ; i < FishID.Length ; i ++)
            {
                int sid = FishID[i];
                Fish2D fish     = FishMaintainer.Instance.GetFishBySID(sid);
                FishList.Add(fish);
                OddsList.Add(Odds[i]);
                if (fish != null)
                {
                    fish.RemoveFrozenState();
                    fish.RemoveParalysisState();
                }
            }
        }
        /// <summary>
        /// Returns null for a null or empty array and skips sids with no fish object. Flash-type
        /// fish are inserted at the front, so sids 5, 8 (flash) and 9 give the order 8, 5, 9.
        /// </summary>
        List<Fish2D> GetDieFishes(int[] Fishes)
        {
            List<Fish2D> FishList;
            if (Fishes == null || Fishes.Length == 0) return null;
            FishList = new List<Fish2D>();
            for (int i = 0 ; i < Fishes.Length ; i ++)
            {
                int sid = Fishes[i];
                UnityEngine.GameObject fishObject = FishMaintainer.Instance.GetFishObjectBySID(sid);
            
 
                if (fishObject != null)
                {
                    Fish2D fish = fishObject.GetComponent<Fish2D>();
                    fish.RemoveFrozenState();
                    fish.RemoveParalysisState();
                    if (fish.SubType == Fish2D.enumFishSubType.SpecialFish_Flash) 
                        FishList.Insert(0,fish);
                    else
                        FishList.Add(fish);

                }
            }
            return FishList;
        }
    }

}
