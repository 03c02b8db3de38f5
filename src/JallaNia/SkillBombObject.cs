/*
 * Routes bomb-crab network messages to SkillBomb instances. The constructor registers OnSkillBomb
 * for "sk_bomb" and OnInfoReceive for "sk_bomb_range". The first creates a bomb skill through
 * SkillSystem and starts it on the named crab. The second turns the server's kill list into
 * parallel fish and odds lists and hands them to the matching active bomb. Bombs add and remove
 * themselves from m_Skills through OnBombUsed and OnBombFinished, and they send their range
 * request through SendBombRangeFishes.
 */
using ValriZo;
using ALLAVEX;
using JallaNia;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillBombObject
    {
        private GameSystem m_GameSystem;
        private SkillSystem m_SkillSystem;

        /// <summary>
        /// Active bombs, searched by seat and crab sid when kill results arrive.
        /// </summary>
        public DynamicList<SkillBomb> m_Skills;
        public SkillBombObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;
            m_GameSystem = m_Client.getGameSystem();

            m_Skills = new DynamicList<SkillBomb>();

            SetRegister();
        }

        private void SetRegister()
        {
            m_SkillSystem.Register("sk_bomb", OnSkillBomb);
            m_SkillSystem.Register("sk_bomb_range", OnInfoReceive);
        }

        public void OnBombUsed(SkillBomb Bomb)
        {
            m_Skills.Add(Bomb);
        }

        public void OnBombFinished(SkillBomb Bomb)
        {
            m_Skills.Remove(Bomb);
        }


        /// <summary>
        /// 從前端轉發給其他人，所有人可以放出Bomb技能
        /// </summary>
        /// <param name="JsonData"></param>
        public void OnSkillBomb(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnBombCrabReceive] Data is NULL.");
                return;
            }

            int _SeatID = JsonData.ToInt("seat");
            int crabID = JsonData.ToInt("crab");
            string _Army = JsonData.ToString("army");
            int _ArmyID = JsonData.ToInt("army_id"); //判斷魚陣是誰派出的

            Fish2D _BombCarb = FishMaintainer.Instance.GetFishBySID(crabID);

            // A crab not found on this client stops the broadcast here with only a warning, and no
            // skill is created.
            if (_BombCarb == null)
            {
                Debug.LogWarning(GetType().Name + "OnSkillBomb Fish ID:" + crabID + " not exist!");
                return;
            }

            float _BaseScore = 20;
            // The callback sets the army before UseSkill so that GenerateArmy, which runs 1.4 s
            // into the skill, has it.
            m_SkillSystem.AddSkill(ESkillType.Bomb, _SeatID, _BaseScore, 1, (SkillModel Skill) =>
            {
                SkillBomb _Bomb = Skill as SkillBomb;
                _Bomb.SetArmy(_Army, _ArmyID);
                _Bomb.UseSkill(_BombCarb, this);
            });
        }

        /// <summary>
        /// Server廣播，接收Bomb陷阱那些魚死了
        /// </summary>
        public void OnInfoReceive(JSON JsonData)
        {
            if (JsonData == null)
            {
                Debug.LogWarning("[Skill][Boardcast : OnBombCrabReceive] Data is NULL.");
                return;
            }

            int _FishID = JsonData.ToInt("id");//炸彈蟹的ID
            int _KillerSeat = JsonData.ToInt("seat");
            int[] _Fish = JsonData.ToArray<int>("fish");
            int[] _Odds = JsonData.ToArray<int>("odds");
            double _TotalWin = JsonData.ToDouble("total_win");

            int _TotalOdds = JsonData.ToInt("total_odds");
            int _Bet = JsonData.ToInt("bet");
            double curCredit = JsonData.ToDouble("credits");

            Player _Player = m_GameSystem.getPlayer(_KillerSeat);
            if (_Player != null)
            {
                // The killer's credit is overwritten with the server value, not incremented.
                _Player.credit = curCredit;
            }


            List<Fish2D> _FishList;
            List<int> _OddsList;
            // Unknown fish stay as null entries, so each odds value remains at the same index as
            // its fish.
            ProccessData(ref _Fish, ref _Odds, out _FishList, out _OddsList, 0);


            SkillBomb _Bomb = m_Skills.Find((SkillBomb Bomb) =>
            {
                return Bomb.SeatID == _KillerSeat && Bomb.IsTarget(_FishID);
            });

            // With no matching active bomb and no crab, the win goes straight to the seat's money
            // display and coin total. The return also skips the main-player step below. If the
            // crab still exists, a bomb is created and fed the result right after UseSkill.
            if (_Bomb == null)
            {
                Fish2D _BombCarb = FishMaintainer.Instance.GetFishBySID(_FishID);

                if (_BombCarb == null)
                {
                    PlayerUIManager.Instance.UpdateUIPlayerMoney(_KillerSeat, _TotalWin);
                    if (_Player != null)
                        _Player.coin += _TotalWin;
                    return;
                }

                float _BaseScore = 20;
                m_SkillSystem.AddSkill(ESkillType.Bomb, _KillerSeat, _BaseScore, 1, (SkillModel Skill) =>
                {
                    SkillBomb _NewBomb = Skill as SkillBomb;
                    _NewBomb.UseSkill(_BombCarb, this);
                    _NewBomb.OnReceiveRangeData(_FishList, _OddsList, _TotalOdds, _TotalWin, _Bet);
                });
            }
            else
            {
                _Bomb.OnReceiveRangeData(_FishList, _OddsList, _TotalOdds, _TotalWin, _Bet);
            }

            //加分為了自己
            if (_KillerSeat == m_GameSystem.getMainPlayerSeat())
            {
                // Only the main player's win is queued in the game system, and the signal panel
                // then shows the server credit.
                m_GameSystem.AddMoneyToList(_TotalWin);
                if (PopWindow_Global.Instance != null)
                    PopWindow_Global.Instance.UISignalPanel.SetServerCoin(curCredit);
            }
        }
        /// <summary>
        /// 炸彈蟹爆炸範圍內的魚送去後端
        /// </summary>
        /// <param name="FishIDList"></param>
        public void SendBombRangeFishes(List<int> FishIDList)
        {
            JSON _SendData = new JSON();
            // Only the id list is sent; the server's answer comes back on "sk_bomb_range".
            _SendData["fish"] = FishIDList;
            m_SkillSystem.Send("sk_bomb_range", _SendData);
        }

        /// <summary>
        /// 分析資料
        /// </summary>
        /// <param name="FishID"></param>
        /// <param name="Odds"></param>
        /// <param name="FishList"></param>
        /// <param name="OddsList"></param>
        /// <param name="StartIndex"></param>
        private void ProccessData(ref int[] FishID, ref int[] Odds, out List<Fish2D> FishList, out List<int> OddsList, int StartIndex)
        {
            // Reads Odds at the same index as FishID, starting from StartIndex, so Odds must be at
            // least as long. For example, ids [5, 9] with odds [10, 30], where 9 is unknown, give
            // fish [fish 5, null] and odds [10, 30].
            FishList = new List<Fish2D>();
            OddsList = new List<int>();

            for (int i = StartIndex; i < FishID.Length; i++)
            {
                int _FishID = FishID[i];
                Fish2D _FoundFish = FishMaintainer.Instance.GetFishBySID(_FishID);
                if (_FoundFish != null)
                {
                    // Frozen and paralysis states are cleared on each found fish before it is
                    // handed to the bomb.
                    _FoundFish.RemoveFrozenState();
                    _FoundFish.RemoveParalysisState();
                }
                FishList.Add(_FoundFish);
                OddsList.Add(Odds[i]);
            }
        }
    }
}
