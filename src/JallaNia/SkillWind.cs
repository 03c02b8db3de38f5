/*
 * Runs the vortex skill. UseSkill shows the wind effect near the seat's weapon and grows it,
 * shakes the camera for the local player, opens the declare board, and pulls each listed fish in,
 * shrinking it to nothing over the skill's duration. UnuseSkill then shrinks the wind away. Once
 * that tween ends, it sends one award per listed fish, with the total win and odds split evenly,
 * and ends the skill through the base class.
 */
using DG.Tweening;
using UnityEngine;
using UnitySteer2D.Behaviors;
using ValriZo;


namespace JallaNia
{
    public class SkillWind : SkillModel
    {
        [SerializeField]
        private GameObject m_Wind;

        [SerializeField]
        private float m_Duration = 3.0f;

        [SerializeField]
        private float m_BoardDisapperTime = 1.0f;
        [SerializeField]
        private float m_FishDieTime = 0.2f;

        private double m_TotalWin;

        private int m_TotalOdds;

        /// <summary>
        /// Set from the first fish id in UseSkill and reused as the declare board id and in each
        /// award.
        /// </summary>
        private int m_WindId = -1;

        private const string m_FishKillKey = "KillingFishKey";

        /// <summary>
        /// Same order and length as the fish ids; a slot stays null when that fish was not found.
        /// </summary>
        private Fish2D[] m_DieFishes;

        private double m_PlayerBet;

        private Camera m_MainCamera;

        public void UseSkill(double Win, int Odds, int[] Fishes)
        {
            // Fishes must hold at least one id, because this index runs before FeatureVortex
            // checks for an empty array.
            m_WindId = Fishes[0];
            m_Wind.SetActive(true);
            // The wind starts at a tenth of its current scale and grows to 1 over half a second.
            m_Wind.transform.localScale *= 0.1f;
            m_Wind.transform.DOScale(1f, 0.5f);
            if (AudioManager.Instance != null)
            {
                float AudioVolumeRate = m_IsPlayerSelf ? 1f : 0.4f;
                AudioManager.Instance.PlayOneShot("15_wind_main", AudioVolumeRate);
            }
            Vector3 WeaponPos = WeaponManager.Instance.GetWeaponParent(SeatID).transform.position;
            // Seats 0 and 1 put the wind 200 units above their weapon; other seats put it 190
            // below.
            float YMove = SeatID <= 1 ? 200 : -190;
            m_Wind.transform.position = WeaponPos + new Vector3(0, YMove, 0);

            bool _IsOtherPlayer = SeatID != GameClient.Instance.getGameSystem().getMainPlayerSeat();
            m_TotalWin = Win;
            m_TotalOdds = Odds;
            // Win per odd, as a double: Win 500 and Odds 50 give 10. Odds 0 gives infinity, or NaN
            // when Win is also 0, rather than an exception.
            double m_PerTotalWin = Win / Odds;
            if (m_IsPlayerSelf)
            {
                float _ShakeTime = m_Duration;
                if (m_MainCamera == null)
                {
                    m_MainCamera = Camera.main;
                }
                m_MainCamera.DOShakePosition(m_Duration, new Vector3(10, 10, 0), 30, 90, true)
                            .SetEase(Ease.OutExpo)
                            .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }
            ShowDeclaredBoard(1, "SpecialDeclare_Vortex", "14_wind_title", 0.5f, -1, 0, 0.0f, 0.0f, () =>
            {
                m_DeclaredBoard.id = m_WindId;
                // For the main player the board refresh waits 2 seconds, ignoring time scale;
                // other seats refresh at once.
                if (!_IsOtherPlayer)
                {
                    DOVirtual.DelayedCall(2f, () =>
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 0.0f);
                        m_DeclaredBoard.isIntial = true;
                    }, true);
                }
                else
                {
                    ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 0.0f);
                    m_DeclaredBoard.isIntial = true;
                }
                SetDeclaredFinalMoney(m_TotalWin, m_TotalOdds);
            });

            FeatureVortex(Fishes, m_PerTotalWin);

            m_LimitTime = m_Duration;

            UseSkill();
        }

        public override void UnuseSkill()
        {
            m_Wind.transform.DOScale(0, m_BoardDisapperTime).OnComplete(() =>
            {
                m_Wind.SetActive(false);
                //技能結算顯示
                for (int i = 0; i < m_DieFishes.Length; i++)
                {
                    // The odds split is an integer division, so 100 odds over 3 fish gives 33
                    // each, 99 in all; the win split stays fractional.
                    int _Odds = m_TotalOdds / m_DieFishes.Length;
                    var _Win = m_TotalWin / m_DieFishes.Length;
                    // A fish that was not found still gets a share, declared under id 0.
                    if (m_DieFishes[i] != null)
                        AddFishIDToDeclared(m_DieFishes[i].sid);
                    else
                        AddFishIDToDeclared(0);
                    // The delay m_FishDieTime * i staggers the awards, for example 0, 0.2 and 0.4
                    // seconds for three fish.
                    DieFishData Data = GetDieFishData(m_DieFishes[i], _Win, _Odds, (int)SkillType, 0, m_FishDieTime * i, m_WindId);
                    Data.Pos = m_Wind.transform.position;
                    if (m_SkillSystem != null)
                    {
                        m_SkillSystem.SendShowFishAward(SeatID, Data, false, CreditType.skWind);
                    }
                }
                // Runs inside OnComplete, so the skill ends only after the wind has shrunk and the
                // loop has sent its awards.
                base.UnuseSkill();
            });
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void FeatureVortex(int[] Fishes, double PlayerBet)
        {
            if (Fishes == null || Fishes.Length == 0)
            {
                return;
            }
            m_PlayerBet = PlayerBet;
            m_DieFishes = new Fish2D[Fishes.Length];
            for (int i = 0; i < Fishes.Length; i++)
            {
                int FishUid = Fishes[i];
                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(FishUid);
                if (_Fish != null)
                {
                    if (_Fish.m_enumFishUpdateType == Fish2D.enumFishUpdateType.enumPathUpdate)
                    {
                        _Fish.CancelPathState();
                    }
                    _Fish.EnableShadow(false);
                    _Fish.CatchByVortexEffect(SeatID, m_Duration + 0.25f);
                    m_DieFishes[i] = _Fish;
                    // Each fish gets its own tween tagged with m_FishKillKey, so they can all be
                    // stopped together by that id. The null check covers a fish destroyed before
                    // its tween ends.
                    _Fish.transform.DOScale(0, m_Duration + 0.2f).SetEase(Ease.InCubic).OnComplete(() =>
                    {
                        if (_Fish != null)
                        {
                            _Fish.EnableShadow(true);
                            _Fish.KillImmediately();
                        }
                    }).SetId(m_FishKillKey);
                }
            }
        }
    }
}
