/*
 * Shows the player's current mission on a board. SetMissionData reads the server JSON, fills the
 * target icon and name through MissionList, and shows either a progress count or a timer for TIME
 * missions. Init hooks mission-system updates and the king info panel event to this board. The
 * board drives a MissionBtnCtrl: it starts the wait countdown, which calls ShowStageAnimator back
 * when it ends, and sets the button animator to 0 while the board is open, 1 when it is closed
 * mid-mission and 2 once missions are finished. The lottery button asks for the reward and swaps
 * the board for the card lottery, unless a listed weapon skill is active.
 */
using ValriZo;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class MissionBoard : MonoBehaviour
    {
        /// <summary>
        /// Taken from FishMultiLang's current-language animator the first time it is needed, in
        /// ShowStageAnimator or the next-mission branch of SetMissionData.
        /// </summary>
        private Animator m_Animator;
        [SerializeField]
        private Text m_TimeText;

        [SerializeField]
        private GameObject m_BoradOpenParticle1;

        [SerializeField]
        private GameObject m_BoradOpenParticle2;

        [SerializeField]
        private Image m_TargetImg;

        [SerializeField]
        private GameObject m_CardLottery;

        [SerializeField]
        private Text m_MissionTargetNum;

        [SerializeField]
        private Text m_MissionTargetName;
        [SerializeField]
        private Text m_MissionTip;
        [SerializeField]
        private Text m_MissionDraw;

        /// <summary>
        /// Also the target of the closing fly animation in OnClickCloseBtn.
        /// </summary>
        public GameObject m_MissionBtn;
        /// <summary>
        /// Assigned only in SetMissionBtn; SetMissionData calls it without a null check on the
        /// wait-countdown and TIME paths, so SetMissionBtn has to run before Init whenever the
        /// first data takes those paths.
        /// </summary>
        private MissionBtnCtrl m_MissionBtnCtrl;

        private GameObject m_MissionBtnMultLang;

        private SpritesBundle m_SpritesBundle;
        /// <summary>
        /// Timing fields come straight from the JSON; MissionList also reads mission_time_total to
        /// print a TIME mission's minutes.
        /// </summary>
        private int mission_time = -1;
        private int mission_time_total = -1;
        private int mission_stage;
        private int mission_wait_time;
        /// <summary>
        /// Vertical allowance used by OpenMissionBoard: 10 by default, 50 in the vip lobby or when
        /// no lobby instance exists.
        /// </summary>
        public float m_JPHeigh = 10f;

        private FishMultiLang m_Lang;
        /// <summary>
        /// True while the board sits in its lowered spot under the king info panel; KingOpenEvent
        /// checks it so each direction is moved only once.
        /// </summary>
        private bool isDown;
        /// <summary>
        /// Server status from the last data: 1 means a next mission follows, 2 means all missions
        /// are finished.
        /// </summary>
        private int status;
        /// <summary>
        /// Set for the second the close animation runs, so repeated clicks don't stack sequences.
        /// </summary>
        private bool isCloseing = false;

        private WeaponManager m_WeaponManager;

        public void Init(JSON _data)
        {
            m_WeaponManager = WeaponManager.Instance;
            m_MissionTip.text = LanguageManager.Instance.GetStaticString("Mission_Free_Draw");
            m_MissionDraw.text = LanguageManager.Instance.GetStaticString("Mission_Click_Draw");

            if (GameLogic_Lobby.Instance != null)
            {
                if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.vip)
                {
                    m_JPHeigh = 50f;
                }
            } else {
                m_JPHeigh = 50f;
            }

            m_SpritesBundle = GetComponent<SpritesBundle>();
            // Subscribed here and removed in OnDestroy, along with the KingInfoOpenEvent handler.
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionUpdate += UpdataMissionData;
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionRewardFinish += UpdataMissionDataFinish;
            mission_stage = 0;
            m_Lang = gameObject.GetComponent<FishMultiLang>();
            if (m_MissionBtnMultLang == null)
            {
                // Same assignment as in SetMissionBtn, so it is filled here only when
                // SetMissionBtn has not run yet.
                m_MissionBtnMultLang = m_MissionBtn.GetComponent<FishMultiLang>().GetCurrentGameObject();
            }
            SetMissionData(_data);
            PlayerUIManager.Instance.KingInfoOpenEvent += KingOpenEvent;
        }

        public void SetMissionBtn(GameObject _btn)
        {
            if (_btn != null)
            {
                m_MissionBtn = _btn;
                m_MissionBtnCtrl = m_MissionBtn.GetComponent<MissionBtnCtrl>();
                m_MissionBtnMultLang = m_MissionBtn.GetComponent<FishMultiLang>().GetCurrentGameObject();
            }
        }

        /// <summary>
        /// Called through ShowBorad when the wait countdown ends; unsubscribing first means one
        /// subscription gives one call.
        /// </summary>
        public void ShowStageAnimator()
        {
            m_MissionBtnCtrl.ShowBorad -= ShowStageAnimator;
            OpenMissionBoard();

            if (m_Lang == null)
            {
                m_Lang = gameObject.GetComponent<FishMultiLang>();
            }
            if (m_Animator == null)
            {
                m_Animator = m_Lang.GetCurrentAnimator();
            }
            m_Animator.SetInteger("MissionState", mission_stage);
            // While a mission is still open the key animation starts after 1.5 s; a finished board
            // only plays the open sound.
            if (status != 2)
            {
                DOVirtual.DelayedCall(1.5f, () =>
                {
                    m_Animator.SetBool("KeyState", true);
                });
            } else {
                AudioManager.Instance.PlaySound("mission_open");
            }
        }

        public void UpdataMissionData(JSON _data)
        {
            SetMissionData(_data);
        }

        public void UpdataMissionDataFinish(JSON _data)
        {
            SetMissionData(_data);
            if (m_MissionBtnCtrl != null)
            {
                m_MissionBtnCtrl.SetButtonBoardStatus(0);
            }
        }

        private void SetMissionData(JSON _data)
        {
            // Every call re-reads all fields, so each update replaces what the board showed
            // before.
            status = _data.ToInt("status");
            mission_stage = _data.ToInt("mission_stage");
            int mission_target = _data.ToInt("mission_target");
            int mission_target_total = _data.ToInt("mission_target_total");
            string mission_id = _data.ToString("mission_id");
            string mission_type = _data.ToString("mission_type");

            mission_time = _data.ToInt("mission_time");
            mission_time_total = _data.ToInt("mission_time_total");
            mission_wait_time = _data.ToInt("mission_wait_time");
            // A non-zero wait time with no next mission queued starts the button's countdown and
            // arranges for ShowStageAnimator to open the board when it ends.
            if (status != 1)
            {
                if (mission_wait_time != 0)
                {
                    m_MissionBtnCtrl.CountdownNextMission(mission_wait_time);
                    m_MissionBtnCtrl.ShowBorad += ShowStageAnimator;
                }
            }

            m_MissionTargetNum.text = mission_target + "/" + mission_target_total;
            MissionList(mission_type, mission_id, mission_target_total);

            // TIME missions clear the count text and hand m_TimeText to the button controller,
            // which ticks it each second from mission_time toward mission_time_total.
            if (mission_type == "TIME")
            {
                m_TimeText.gameObject.SetActive(true);
                m_MissionBtnCtrl.TimeMission(m_TimeText, mission_time_total, mission_time);
                m_MissionTargetNum.text = string.Empty; 
            } else {
                m_TimeText.gameObject.SetActive(false);
                m_MissionTargetNum.text = mission_target + "/" + mission_target_total;
            }

            if (status == 1)//next mission
            {
                // Status 1 swaps in the next mission's fields; the lambdas below capture these
                // locals after the swap, so they show the next mission rather than the one just
                // done.
                mission_stage = _data.ToInt("next_mission_stage");
                mission_target = _data.ToInt("next_mission_target");
                mission_target_total = _data.ToInt("next_mission_target_total");
                mission_id = _data.ToString("next_mission_id");
                mission_type = _data.ToString("next_mission_type");
                mission_time = _data.ToInt("next_mission_time");
                mission_time_total = _data.ToInt("next_mission_time_total");
                if (m_Animator == null)
                {
                    m_Animator = m_Lang.GetCurrentAnimator();
                }
                // The stage changes at 0.3 s and the text, light triggers and icon at 0.6 s, so
                // the lock and light animations play over the new values.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    m_Animator.SetInteger("MissionState", mission_stage);
                });
                DOVirtual.DelayedCall(0.6f, () =>
                {
                    m_MissionTargetNum.text = mission_target + "/" + mission_target_total;
                    m_Animator.SetTrigger("UpdateLight");
                    m_Animator.SetTrigger("UpdateBottomLight");
                    m_Animator.SetTrigger("LockState");
                    MissionList(mission_type, mission_id, mission_target_total);

                    if (mission_type == "TIME")
                    {
                        m_TimeText.gameObject.SetActive(true);
                        m_MissionBtnCtrl.TimeMission(m_TimeText, mission_time_total, mission_time);
                        m_MissionTargetNum.text = string.Empty;
                    }
                    else {
                        m_TimeText.gameObject.SetActive(false);
                        m_MissionTargetNum.text = mission_target + "/" + mission_target_total;
                    }
                });
                if (m_MissionBtnCtrl != null)
                {
                    // When the board is hidden the button plays its GetMission trigger instead, so
                    // a new mission is still signalled.
                    if (!gameObject.activeInHierarchy)
                    {
                        m_MissionBtnCtrl.SetGetMissionStatus();
                    }
                }
            }
            else if (status == 2)//finish
            {
                m_TimeText.text = string.Empty;
                m_TimeText.gameObject.SetActive(false);
                if (gameObject.activeInHierarchy)
                {
                    AudioManager.Instance.PlaySound("mission_open");
                }
                // Stage 4 is the finished state, set on both the field and the animator so a later
                // ShowStageAnimator also shows the finished board.
                mission_stage = 4;
                if (m_Animator != null)
                {
                    m_Animator.SetBool("KeyState", false);
                    m_Animator.SetInteger("MissionState", 4);
                }
                if (m_MissionBtnCtrl != null)
                {
                    m_MissionBtnCtrl.SetButtonBoardStatus(2);
                }
            }
        }

        public void OnClickCloseBtn()
        {
            if (isCloseing)
            {
                return;
            }
            isCloseing = true;
            m_TimeText.text = string.Empty;
            m_BoradOpenParticle1.SetActive(false);
            m_BoradOpenParticle2.SetActive(false);

            Sequence s = DOTween.Sequence();
            // Scale drops to zero at once, so the 0.5 s move toward the button and the 0.5 s pause
            // run unseen; then the board is hidden and its scale restored for the next opening.
            transform.localScale = Vector3.zero;
            s.Append(transform.DOMove(m_MissionBtn.transform.position, 0.5f));
            s.AppendInterval(0.5f);
            s.AppendCallback(() =>
            {
                gameObject.SetActive(false);
                gameObject.transform.localScale = Vector3.one;
                if (m_MissionBtnCtrl != null)
                {
                    // Button status 2 marks all missions done, 1 a closed board with a mission
                    // still running.
                    if (status == 2)
                    {

                    m_MissionBtnCtrl.SetButtonBoardStatus(2);
                  
                }
                    else { 
                    m_MissionBtnCtrl.SetButtonBoardStatus(1);
            }
                }
                isCloseing = false;
            });
        }

        public void OnClickLotteryBtn()
        {
            // Drawing is refused with the Mission_StopDraw message while any of these skill flags
            // or skill types is active; only when none is does the reward request go out.
            if (m_WeaponManager.m_bLockSkill)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            }
            if (m_WeaponManager.m_bViolentSkill)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            }
            if (m_WeaponManager.m_bThunderSkill)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            }
            if (m_WeaponManager.m_bThunderTwoSkill)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            }
            if (m_WeaponManager.GetSkillType(ESkillType.Ts_skc_drill, -1) ||
                m_WeaponManager.GetSkillType(ESkillType.Ts_skc_electric, -1))
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            }
            if (m_WeaponManager.GetSkillType(ESkillType.FireStorm, -1) ||
                m_WeaponManager.GetSkillType(ESkillType.Electric, -1) ||
                m_WeaponManager.GetSkillType(ESkillType.Drill, -1))
            {
                SystemMsgManager.Instance.UpdateSystemMsg("Mission_StopDraw", ESystemMsgType.NormaldMsg);
                return;
            } 

            // Auto shooting is paused before the reward request, and the board gives way to the
            // card lottery placed at its local origin.
            WeaponManager.Instance.m_bPauseAutoShoot = true;
            ValriZo.GameClient.Instance.getMissionSystem().AskReward();
            m_Animator.SetInteger("MissionState", 0);
            gameObject.SetActive(false);
            m_CardLottery.transform.localPosition = Vector3.zero;
            m_CardLottery.SetActive(true);
        }

        /// <summary>
        /// Picks the target icon and the mission name text; bet is filled only for BET and used
        /// only by the plain Mission_Bet text.
        /// </summary>
        private void MissionList(string type, string fishID, int Sum, string bet = "")
        {
            string targetImgName = string.Empty;
            if (type == "BET")
            {
                // A BET id ends with the bet amount after its last underscore and everything
                // before is the odds id, e.g. "A_B_2500" gives odds id "A_B" and bet "2K", since
                // 2500 / 1000 is 2 in integer division; the last part must parse as an int.
                string[] _split = fishID.Split('_');
                string oddsId = _split[0];
                for (int i = 1; i < _split.Length - 1; i++)
                {
                    oddsId = oddsId + "_" + _split[i];
                }
                bet = _split[_split.Length - 1];
                int tmp = int.Parse(bet);
                if (tmp >= 1000)
                {
                    bet = (tmp / 1000) + "K";
                }
                targetImgName = PlayerUIManager.Instance.m_InfoPageManager.GetOddsFishImg(oddsId);
            }
            else if (type == "SINGLEFISH")
            {
                targetImgName = PlayerUIManager.Instance.m_InfoPageManager.GetOddsFishImg(fishID);
            }
            else if (type == "ITEM")
            {
                targetImgName = PlayerUIManager.Instance.m_InfoPageManager.GetOddsFishImg(fishID);
            }
            else if (type == "HIT")
            {
                targetImgName = PlayerUIManager.Instance.m_InfoPageManager.GetOddsFishImg(fishID);
            }
            else
            {
                // Other types, such as SHOOT, FISH or TIME, use the type name itself for the icon
                // lookup.
                targetImgName = PlayerUIManager.Instance.m_InfoPageManager.GetOddsFishImg(type);
            }

            // The icon comes from the sprite bundle under "INFO_FishIcon_" plus the name returned
            // above.
            m_TargetImg.sprite = m_SpritesBundle.SpriteDic["INFO_FishIcon_" + targetImgName];

            switch (type)
            {
                case "SHOOT":
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Shoot"), Sum); 

                    break;
                case "SINGLEFISH":
                    bool hasGiant = false;
                    bool hasGolden = false;
                    // GIANT and GOLDEN segments of the id pick one of four texts, with both
                    // together taking precedence.
                    string[] giftSplit = fishID.Split('_');
                    for(int i=0; i< giftSplit.Length; i++)
                    {
                        if (giftSplit[i] == "GIANT")
                        {
                            hasGiant = true;
                        }
                        if (giftSplit[i] == "GOLDEN")
                        {
                            hasGolden = true;
                        }
                    }

                    if (hasGiant && hasGolden)
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Designated_GiantGolden_Fish"), Sum); ;
                    }
                    else if (hasGolden)
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Designated_Golden_Fish"), Sum); ;
                    }
                    else if (hasGiant)
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Designated_Giant_Fish"), Sum); ;
                    }
                    else
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Designated_Fish"), Sum); 
                    }
                    break;
                case "HIT":
                    // Only the 2HIT and 3HIT ids set a text; any other HIT id leaves the previous
                    // name in place.
                    if (fishID == "2HIT")
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Hit"), 2, Sum);
                    }
                    else if (fishID == "3HIT")
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Hit"), 3, Sum);
                    }

                    break;
                case "FISH":
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Catch_Fish"), Sum);
                    break;
                case "GOLDENFISH":
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Catch_Golden_Fish"), Sum);
                    break;
                case "TWISTFISH":
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Catch_Vortex_Fish"), Sum);
                    break;
                case "ITEM":
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Use_Item"), Sum);
                    break;
                case "BET":
                    bool betGiant = false;
                    bool betGolden = false;
                    string[] betSplit = fishID.Split('_');
                    for (int i = 0; i < betSplit.Length; i++)
                    {
                        if (betSplit[i] == "GIANT")
                        {
                            betGiant = true;
                        }
                        if (betSplit[i] == "GOLDEN")
                        {
                            betGolden = true;
                        }
                    }

                    if (betGiant && betGolden)
                    {
                        m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Bet_GiantGolden"), Sum);
                    }
                    else if (betGolden)
                    {
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Bet_Golden"), Sum);

                    }
                    else if (betGiant)
                    {
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Bet_Giant"), Sum);

                    }
                    else
                    {
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Bet"), Sum, bet);

                    }

                    break;
                case "TIME":
                    // mission_time_total is counted in seconds and printed as whole minutes
                    // wrapped at 60, e.g. 600 shows 10 and 3900 shows 5.
                    int times_m = (mission_time_total / 60) % 60;
                    m_MissionTargetName.text = string.Format(LanguageManager.Instance.GetStaticString("Mission_Time"), times_m);

                    break;
            }
        }

        void OnDestroy()
        {
            m_MissionBtnMultLang = null;
            PlayerUIManager.Instance.KingInfoOpenEvent -= KingOpenEvent;
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionUpdate -= UpdataMissionData;
            ValriZo.GameClient.Instance.getMissionSystem().Event_MissionRewardFinish -= UpdataMissionDataFinish;
            m_SpritesBundle = null;
        }

        public void OpenMissionBoard()
        {
            // With the king info panel open the board sits 150 units lower; e.g. at UIScale 1 and
            // m_JPHeigh 10 its y is 250, or 100 with the panel open.
            if (PlayerUIManager.Instance.isKingInfoOpen > 0)
            {
                transform.localPosition = new Vector3(0, 320f/BoundCalculater.UIScale - (m_JPHeigh + 60f + 150f), 0);
                isDown = true;
            }
            else
            {
                transform.localPosition = new Vector3(0, 320f / BoundCalculater.UIScale - (m_JPHeigh + 60f), 0);
                isDown = false;
            }
            if (!gameObject.activeInHierarchy) { gameObject.SetActive(true); }
            // Opening sets the button to status 0, its board-open state.
            if (m_MissionBtnCtrl != null)
            {
                m_MissionBtnCtrl.SetButtonBoardStatus(0);
            }
        }

        private void KingOpenEvent(bool isOpen)
        {
            // Only a visible board moves: over 0.35 s to 320/UIScale - 250 when the panel opens
            // and to 320/UIScale - 100 when it closes, e.g. y 70 and 220 at UIScale 1.
            if (gameObject.activeInHierarchy)
            {
                if (isOpen && !isDown)
                {
                    isDown = true;
                    transform.DOLocalMoveY(320f/BoundCalculater.UIScale-250, 0.35f);
                }
                else if (!isOpen && isDown)
                {
                    transform.DOLocalMoveY(320f/BoundCalculater.UIScale - 100, 0.35f);
                    isDown = false;
                }
            }
        }
    }
}
