/*
 * Drives one boat's card on the fish-boat screen. SetData binds it to the owning
 * FH_FishBoatWindow, a slot index, a skin and a boat type. SetUIStatus then turns a status (0, 2
 * or 3) into which mission, subscription, timer and reward pieces are visible, and plays the door
 * animation either from its start or jumped to its end. ToSetNextState starts a coroutine that
 * waits for the door-open animation event, then starts the countdown for status 2 or shows the
 * reward button for status 3. Countdown expiry calls back into the window through ReSendCMD, and
 * the button handlers forward the stored index and type to the window.
 */
using System.Collections;
using UnityEngine;

namespace FH_FishBoat
{
    public class FH_FishBoatMissionBoard : MonoBehaviour
    {
        /// <summary>
        /// Skin indexes shared by m_iBoatSkin, the door sprite index, the positions in
        /// m_BoatSkinAry and m_BoatNameAry, and the tint chosen in GetColor.
        /// </summary>
        private enum BoatSkin
        {
            NEMO = 0,
            TACO,
            SHARK,
            OCEANKING,
        }

        /// <summary>
        /// Raises m_OpenStartEvent and m_DoorOpenEvent, which SetData wires to StartWave and
        /// MissionCompleteAniOver.
        /// </summary>
        [SerializeField] private FH_FishBoatBoardAniCtrl m_AnimationCtrl;
        [SerializeField] private GameObject m_DoorBoard;
        [SerializeField] private Animator m_DoorAnimation;
        /// <summary>
        /// Counts down m_dLeftTime once SetTimer runs; TimeUpCallBack is its expiry handler.
        /// </summary>
        [SerializeField] private CountDownTimer m_Timer;
        [SerializeField] private NGUISpriteChange m_BoatDoor;
        [SerializeField] private NGUISpriteChange m_BoatDoorFrame;
        /// <summary>
        /// Parallel to m_BoatSkinAry: SetBoatSkin shows only the entry at the skin index in each,
        /// over the shorter of the two lengths.
        /// </summary>
        [SerializeField] private MultLangBehaviour[] m_BoatNameAry;
        [SerializeField] private GameObject[] m_BoatSkinAry;
        [SerializeField] private GameObject m_RewardBtn;
        [SerializeField] private GameObject m_GotoFishBtn;
        /// <summary>
        /// Wave animations enabled by StartWave when the door starts opening and disabled again
        /// once WaitFirstAnimation sees the opening finish.
        /// </summary>
        [SerializeField] private QUAVATO.UIMultiAtlasAnimation m_WaveUp;
        [SerializeField] private QUAVATO.UIMultiAtlasAnimation m_WaveBob;
        [SerializeField] private MultLangBehaviour m_MissionTip;
        [SerializeField] private MultLangBehaviour m_SubscribeTip;
        /// <summary>
        /// Shows the VIP run progress as now+1 over total; hidden at the start of every SetUIStatus
        /// and shown again only after the door animation finishes.
        /// </summary>
        [SerializeField] private MultLangBehaviour m_SubScribeTipNow;
        [SerializeField] private UILabel m_TimerLabel;
        [SerializeField] private GameObject m_TimeSpeedUp;
        [SerializeField] private GameObject m_DoorTimeSpeedUpIcon;
        [SerializeField] private UIDragScrollView m_DragScrollView;
        
        [Header("Mission")]
        [SerializeField] private GameObject m_MissionGobj;
        [SerializeField] private UILabel m_MissionContent;

        [Header("SubScribe")]
        [SerializeField] private GameObject m_SubScribeGobj;

        [SerializeField] private UILabel m_Price;

        private FH_FishBoatWindow m_MainWindow = null;

        /// <summary>
        /// -1 and NON mean not yet bound; the reward, info and buy handlers refuse to forward while
        /// either is unset.
        /// </summary>
        [HideInInspector] public int m_iIndex = -1;
        [HideInInspector] public BoatType m_BoatType = BoatType.NON;
        private BoatCommonData m_CommonData = new BoatCommonData();
        /// <summary>
        /// Cleared by SetData when the skin index has no skin object; SetUIStatus and
        /// ToSetNextState then return at once.
        /// </summary>
        private bool m_bEnable = true;
        /// <summary>
        /// True when the next status 2 or 3 should play the door-opening animation from its start.
        /// Status 2 or 3 clears it and status 0 sets it again, so repeating a status jumps the
        /// animation to its end instead of replaying it.
        /// </summary>
        private bool m_bShowFirstSate = true;
        /// <summary>
        /// Gate read by WaitFirstAnimation: cleared when the door animation starts from the
        /// beginning, and set by the door-open event or at once when the animation is jumped to its
        /// end.
        /// </summary>
        private bool m_bMissionCompleteAniOver;
        /// <summary>
        /// Last status from SetUIStatus; -1 until the first call.
        /// </summary>
        private int m_iStatus = -1;
        private Coroutine m_PlayAniCo;
        /// <summary>
        /// Remaining countdown from the last SetUIStatus; while it is -1, SetTimer shows the error
        /// popup instead of starting the timer.
        /// </summary>
        private double m_dLeftTime = -1;
        private int m_iBoatSkin;

        /// <summary>
        /// Detaches the timer handler and stops any pending wait coroutine along with the board.
        /// </summary>
        private void OnDestroy()
        {
            if (m_Timer != null)
            {
                m_Timer.CleanCallback(TimeUpCallBack);
            }
            if (m_PlayAniCo != null)
            {
                StopCoroutine(m_PlayAniCo);
                m_PlayAniCo = null;
            }
        }

        /// <summary>
        /// Swaps both door sprites to the skin index and activates only the matching skin and name
        /// objects, calling SetActive only when the state differs; for example skin 2 with four
        /// entries leaves entries 0, 1 and 3 inactive.
        /// </summary>
        private void SetBoatSkin()        
        {
            m_BoatDoor.ChangeSprite(m_iBoatSkin);
            m_BoatDoorFrame.ChangeSprite(m_iBoatSkin);
            for (int i = 0; i < m_BoatSkinAry.Length && i < m_BoatNameAry.Length; i++)
            {
                if (i == m_iBoatSkin)
                {
                    if (!m_BoatSkinAry[i].activeSelf)
                    {
                        m_BoatSkinAry[i].SetActive(true);
                    }
                    if (!m_BoatNameAry[i].gameObject.activeSelf)
                    {
                        m_BoatNameAry[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (m_BoatSkinAry[i].activeSelf)
                    {
                        m_BoatSkinAry[i].SetActive(false);
                    }
                    if (m_BoatNameAry[i].gameObject.activeSelf)
                    {
                        m_BoatNameAry[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Countdown expiry handler registered by SetTimer; it unregisters itself before calling
        /// ReSendCMD on the window.
        /// </summary>
        private void TimeUpCallBack()
        {
            if (m_Timer != null)
            {
                m_Timer.CleanCallback(TimeUpCallBack);
            }
            m_MainWindow.ReSendCMD();
        }

        private IEnumerator WaitFirstAnimation()
        {
            // Polls once per frame until m_bMissionCompleteAniOver is true, set either by the
            // door-open event or by SetUIStatus when it jumps the animation to its end; comparing
            // with tem is the same as testing the flag itself.
            yield return new WaitUntil(() => { bool tem = true; return m_bMissionCompleteAniOver == tem; });

            // The door has finished opening, so the waves started by StartWave are stopped.
            m_WaveUp.enabled = false;
            m_WaveBob.enabled = false;

            // VIP boats reveal the run-progress tip only now, after SetUIStatus hid it.
            if (m_BoatType == BoatType.VIP)
            {
                if (!m_SubScribeTipNow.gameObject.activeSelf)
                {
                    m_SubScribeTipNow.gameObject.SetActive(true);
                }
            }
            else
            {
                if (m_SubScribeTipNow.gameObject.activeSelf)
                {
                    m_SubScribeTipNow.gameObject.SetActive(false);
                }
            }
            // Status 2 starts the countdown from m_dLeftTime and status 3 reveals the reward
            // button; any other status does nothing more here.
            switch (m_iStatus)
            {
                case 2:
                    SetTimer();
                    break;
                case 3:
                    if (!m_RewardBtn.activeSelf)
                    {
                        m_RewardBtn.SetActive(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the progress sentence for the mission type with the count in NGUI color markup,
        /// e.g. 3 of 10 becomes [FFFF00]3/10[-] in yellow; an unrecognized type leaves the previous
        /// text but still shows the mission object.
        /// </summary>
        private void SetMissionText(string _sMissionType, int _iNowNum, int _iTotalNum)
        {
            SetMissionFontSize();
            switch (_sMissionType)
            {
                case "shoot":
                    m_MissionContent.text = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_MISSION_SHOOT), "[FFFF00]" + _iNowNum + "/" + _iTotalNum + "[-]");
                    break;
                case "kill":
                    m_MissionContent.text = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_MISSION_CAPTURE), "[FFFF00]" + _iNowNum + "/" + _iTotalNum + "[-]");
                    break;
                case "kill_big":
                    m_MissionContent.text = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_MISSION_100X_CAPTURE), "[FFFF00]" + _iNowNum + "/" + _iTotalNum + "[-]");
                    break;
            }

            if (!m_MissionGobj.gameObject.activeSelf)
            {
                m_MissionGobj.gameObject.SetActive(true);
            }
        }

        private void SetMissionFontSize()
        {
            // The ID language type uses font size 17 and every other type 19.
            var tem = MultLang.NowLangType;
            switch (tem)
            {
                case MultLang.LangType.ID:
                    m_MissionContent.fontSize = 17;
                    break;
                default:
                    m_MissionContent.fontSize = 19;
                    break;
            }
        }

        /// <summary>
        /// Returns a tint per skin (SHARK, for example, gives the pale yellow 1, 0.95, 0.553) and
        /// white for any index outside the four skins.
        /// </summary>
        private Color GetColor()
        {
            Color tem = Color.white;
            switch (m_iBoatSkin)
            {
                case (int)BoatSkin.NEMO:
                    tem = new Color(1f, 0.698f, 0.553f);
                    break;
                case (int)BoatSkin.TACO:
                    tem = new Color(0.584f, 0.663f, 0.973f);
                    break;
                case (int)BoatSkin.SHARK:
                    tem = new Color(1f, 0.95f, 0.553f);
                    break;
                case (int)BoatSkin.OCEANKING:
                    tem = new Color(0.933f, 0.859f, 1f);
                    break;
                default:
                    break;
            }
            return tem;
        }

        /// <summary>
        /// Binds the board. The window is kept from the first call only, while index, skin and type
        /// are replaced on every call. A skin index at or past m_BoatSkinAry.Length (e.g. 4 with
        /// four skins) disables and hides the board and drops its timer handler and pending wait.
        /// Otherwise the animation events are hooked and the skin is applied.
        /// </summary>
        public void SetData(FH_FishBoatWindow _FishBoatWindow, int _iIndex, int _iBoatSkin,  BoatType _BoatType)
        {
            if (m_MainWindow == null)
            {
                m_MainWindow = _FishBoatWindow;
            }
                       
            m_iIndex = _iIndex;
            m_iBoatSkin = _iBoatSkin;
            m_BoatType = _BoatType;
            if (m_iBoatSkin < m_BoatSkinAry.Length)
            {
                m_bEnable = true;
            }
            else
            {
                m_bEnable = false;
                if (m_Timer != null)
                {
                    m_Timer.CleanCallback(TimeUpCallBack);
                }
                if (m_PlayAniCo != null)
                {
                    StopCoroutine(m_PlayAniCo);
                    m_PlayAniCo = null;
                }
                this.gameObject.SetActive(false);
                return;
            }

            // Assigned rather than added, so repeated SetData calls leave one handler on each
            // event.
            m_AnimationCtrl.m_DoorOpenEvent = MissionCompleteAniOver;
            m_AnimationCtrl.m_OpenStartEvent = StartWave;
            SetBoatSkin();
        }

        /// <summary>
        /// Applies a status. _iNowTimes and _iTotalTimes are mission progress for normal boats and
        /// run counts for VIP boats, and _dLeftTime is stored for SetTimer. For statuses 2 and 3,
        /// the timer and reward button are handled later by WaitFirstAnimation after
        /// ToSetNextState.
        /// </summary>
        public void SetUIStatus(int _iStatus, int _iNowTimes, int _iTotalTimes, double _dLeftTime, string _sMissionType = "")
        {
            if (!m_bEnable)
            {
                return;
            }
            m_iStatus = _iStatus;
            m_dLeftTime = _dLeftTime;
            // Each type first hides the panel that belongs to the other type.
            if (m_BoatType == BoatType.NORMAL)
            {
                if (m_SubScribeGobj.activeSelf)
                {
                    m_SubScribeGobj.SetActive(false);
                }
            }
            else if (m_BoatType == BoatType.VIP)
            {
                if (m_MissionGobj.activeSelf)
                {
                    m_MissionGobj.SetActive(false);
                }
            }
            // The VIP progress tip stays hidden until WaitFirstAnimation shows it.
            if (m_SubScribeTipNow.gameObject.activeSelf)
            {
                m_SubScribeTipNow.gameObject.SetActive(false);
            }
            switch (m_iStatus)
            {
                // Status 0 hides the timer, reward and go-to buttons; normal boats show mission
                // progress, and VIP boats show the subscription panel with the total run count.
                case 0:
                    if (m_Timer.gameObject.activeSelf)
                    {
                        m_Timer.gameObject.SetActive(false);
                    }
                    if (m_RewardBtn.activeSelf)
                    {
                        m_RewardBtn.SetActive(false);
                    }
                    if (m_GotoFishBtn.activeSelf)
                    {
                        m_GotoFishBtn.SetActive(false);
                    }

                    if (m_BoatType == BoatType.NORMAL)
                    {
                        SetMissionText(_sMissionType, _iNowTimes, _iTotalTimes);
                        if (m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(false);
                        }
                        if (!m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(true);
                        }
                    }
                    else if (m_BoatType == BoatType.VIP)
                    {
                        if (!m_SubScribeGobj.activeSelf)
                        {
                            m_SubScribeGobj.SetActive(true);
                        }
                        if (m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(false);
                        }
                        if (!m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(true);
                        }
                        m_SubscribeTip.SetLabelString("subscribe_tip", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_AUTO_SAIL_OFF), _iTotalTimes));
                    }

                    // Coming back from status 2 or 3 replays the door start animation from the
                    // beginning; otherwise it is shown at its final frame (normalized time 1).
                    // Layer -1 lets the Animator use the first layer holding that state.
                    if (m_bShowFirstSate == false)
                    {
                        m_DoorAnimation.Play("FishGame_DoorStart", -1, 0);
                        m_bShowFirstSate = true;
                    }
                    else
                    {
                        m_DoorAnimation.Play("FishGame_DoorStart", -1, 1);
                    }
                    break;
                // Status 2: normal boats show completed progress (total over total, e.g. 10/10).
                // VIP boats hide the subscription panel and set both tips, the live one reading
                // now+1 over total, so 2 and 5 give 3/5.
                case 2:
                    if (m_BoatType == BoatType.NORMAL)
                    {
                        SetMissionText(_sMissionType, _iTotalTimes, _iTotalTimes);

                        if (!m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(true);
                        }
                        if (m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(false);
                        }
                    }
                    else if (m_BoatType == BoatType.VIP)
                    {
                        if (m_SubScribeGobj.gameObject.activeSelf)
                        {
                            m_SubScribeGobj.gameObject.SetActive(false);
                        }
                        if (m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(false);
                        }
                        if (!m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(true);
                        }
                        m_SubscribeTip.SetLabelString("subscribe_tip", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_AUTO_SAIL_OFF), _iTotalTimes));
                        m_SubScribeTipNow.SetLabelString("subscribe_tip", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_AUTO_SAIL_OFF), (_iNowTimes + 1) + "/" + _iTotalTimes));
                    }

                    if (m_GotoFishBtn.activeSelf)
                    {
                        m_GotoFishBtn.SetActive(false);
                    }
                    if (m_RewardBtn.activeSelf)
                    {
                        m_RewardBtn.SetActive(false);
                    }
                    // The first time this state is shown, the timer is hidden and the door
                    // animation plays from the start, so WaitFirstAnimation waits for the open
                    // event. On repeat calls the animation jumps to its end and the flag is set at
                    // once, so the countdown starts without waiting.
                    if (m_bShowFirstSate)
                    {
                        if (m_Timer.gameObject.activeSelf)
                        {
                            m_Timer.gameObject.SetActive(false);
                        }
                        m_bShowFirstSate = false;
                        m_bMissionCompleteAniOver = false;
                        m_DoorAnimation.Play("FishGame_DoorAni", -1, 0);
                    }
                    else
                    {
                        m_bMissionCompleteAniOver = true;
                        m_DoorAnimation.Play("FishGame_DoorAni", -1, 1);
                    }
                    break;
                // Status 3 mirrors status 2 but always hides the timer; the reward button appears
                // later from WaitFirstAnimation.
                case 3:
                    if (m_BoatType == BoatType.NORMAL)
                    {
                        SetMissionText(_sMissionType, _iTotalTimes, _iTotalTimes);
                        if (!m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(true);
                        }
                        if (m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(false);
                        }
                    }
                    else if (m_BoatType == BoatType.VIP)
                    {
                        if (m_SubScribeGobj.gameObject.activeSelf)
                        {
                            m_SubScribeGobj.gameObject.SetActive(false);
                        }
                        if (m_MissionTip.gameObject.activeSelf)
                        {
                            m_MissionTip.gameObject.SetActive(false);
                        }
                        if (!m_SubscribeTip.gameObject.activeSelf)
                        {
                            m_SubscribeTip.gameObject.SetActive(true);
                        }
                        m_SubscribeTip.SetLabelString("subscribe_tip", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_AUTO_SAIL_OFF), _iTotalTimes));
                        m_SubScribeTipNow.SetLabelString("subscribe_tip", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_AUTO_SAIL_OFF), (_iNowTimes + 1) + "/" + _iTotalTimes));
                    }
                    if (m_Timer.gameObject.activeSelf)
                    {
                        m_Timer.gameObject.SetActive(false);
                    }
                    if (m_bShowFirstSate)
                    {
                        m_bShowFirstSate = false;
                        m_bMissionCompleteAniOver = false;
                        m_DoorAnimation.Play("FishGame_DoorAni", -1, 0);
                    }
                    else
                    {
                        m_bMissionCompleteAniOver = true;
                        m_DoorAnimation.Play("FishGame_DoorAni", -1, 1);
                    }
                    break;
                // Any other status, including 1, is reported through the window's error popup.
                default:
                    m_MainWindow.PopErrorMsg();
                    break;
            }
        }

        /// <summary>
        /// Shows the price with its currency name. When _sCurrencyName is empty, the local price
        /// and name are used only if the local currency is RMB; in every other case _sCurrencyName
        /// and _dPrice are written.
        /// </summary>
        public void SetPaidPrice(double _dPrice, double _dLocalPrice, string _sCurrencyName, string _sLocalCurrencyName)
        {
            if (string.IsNullOrEmpty(_sCurrencyName))
            {
                if (_sLocalCurrencyName == "RMB") {
                    m_Price.text = _sLocalCurrencyName + " " + _dLocalPrice;
                } else
                m_Price.text = _sCurrencyName + " " + _dPrice;
            }
            else
            {
                m_Price.text = _sCurrencyName + " " + _dPrice;
            }
        }

        /// <summary>
        /// Hooked by SetData to the door's open-start event.
        /// </summary>
        private void StartWave()
        {
            m_WaveUp.enabled = true;
            m_WaveBob.enabled = true;
        }

        /// <summary>
        /// Shows the timer object and counts down m_dLeftTime with TimeUpCallBack as its expiry
        /// handler, cleaning that handler off the timer before setting it again. If m_dLeftTime is
        /// still -1, the timer object is left visible but not started, and the error popup is
        /// shown.
        /// </summary>
        public void SetTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.CleanCallback(TimeUpCallBack);
            }

            if (!m_Timer.gameObject.activeSelf)
            {
                m_Timer.gameObject.SetActive(true);
            }
            if (m_dLeftTime == -1)
            {
                m_MainWindow.PopErrorMsg();
                return;
            }

            m_Timer.SetCountDownTime(m_dLeftTime, TimeUpCallBack);
            m_Timer.StartCounting();
        }

        /// <summary>
        /// Detaches only the expiry handler; the timer object's visibility is left as it is.
        /// </summary>
        public void StopTimeUpCallBack()
        {
            if (m_Timer != null)
            {
                m_Timer.CleanCallback(TimeUpCallBack);
            }
        }

        /// <summary>
        /// Door-open event handler; releases the wait in WaitFirstAnimation.
        /// </summary>
        public void MissionCompleteAniOver()
        {
            m_bMissionCompleteAniOver = true;
        }

        /// <summary>
        /// Stops any earlier wait so that only one coroutine acts on the current m_iStatus.
        /// </summary>
        public void ToSetNextState()
        {
            if (!m_bEnable)
            {
                return;
            }
            if (m_PlayAniCo != null)
            {
                StopCoroutine(m_PlayAniCo);
                m_PlayAniCo = null;
            }
            m_PlayAniCo = StartCoroutine(WaitFirstAnimation());
        }

        /// <summary>
        /// For normal boats, an active speed-up tints the timer label yellow and shows the speed-up
        /// icon. VIP boats always get a white label and a hidden icon. With NON, the label turns
        /// white and the icon is left as it is.
        /// </summary>
        public void SetTimeSpeedUpIcon(bool _bActiveSpeedUp)
        {
            if (m_TimeSpeedUp == null)
            {
                return;
            }

            if (_bActiveSpeedUp && m_BoatType == BoatType.NORMAL)
            {
                m_TimerLabel.color = new Color(1, 0.98f, 00);
            }
            else
            {
                m_TimerLabel.color = Color.white;
            }

            if (m_BoatType == BoatType.NORMAL && m_TimeSpeedUp.activeSelf != _bActiveSpeedUp)
            {
                m_TimeSpeedUp.SetActive(_bActiveSpeedUp);
            }
            else if (m_BoatType == BoatType.VIP && m_TimeSpeedUp.activeSelf)
            {
                m_TimeSpeedUp.SetActive(false);
            }
        }

        /// <summary>
        /// Same rule as SetTimeSpeedUpIcon for the door icon: it follows _bActive for normal boats,
        /// is forced off for VIP, and is unchanged for NON.
        /// </summary>
        public void SetDoorTimeSpeedUpIcon(bool _bActive)
        {
            if (m_DoorTimeSpeedUpIcon == null)
            {
                return;
            }

            if (m_BoatType == BoatType.NORMAL && m_DoorTimeSpeedUpIcon.activeSelf != _bActive)
            {
                m_DoorTimeSpeedUpIcon.SetActive(_bActive);
            }
            else if (m_BoatType == BoatType.VIP && m_DoorTimeSpeedUpIcon.activeSelf)
            {
                m_DoorTimeSpeedUpIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Turns drag scrolling on this board on or off; skipped when no UIDragScrollView is
        /// assigned.
        /// </summary>
        public void SetDragScrollView(bool _bEnable)
        {
            if (m_DragScrollView == null)
            {
                return;
            }
            if (m_DragScrollView.enabled != _bEnable)
            {
                m_DragScrollView.enabled = _bEnable;
            }
        }

        /// <summary>
        /// Forwards the claim to the window and hides the button at once; the guard blocks clicks
        /// until the board is bound.
        /// </summary>
        public void OnClickRewardBtn()
        {
            if (m_iIndex == -1 || m_BoatType == BoatType.NON)
            {
                return;
            }
            m_MainWindow.OnClickReward(m_iIndex, m_BoatType);
            m_RewardBtn.SetActive(false);
        }

        public void OnClickInfoBtn()
        {
            if (m_iIndex == -1 || m_BoatType == BoatType.NON)
            {
                return;
            }
            m_MainWindow.OnClickInfo(m_iIndex, m_BoatType);
        }

        public void OnClickBuyBtn()
        {
            if (m_iIndex == -1 || m_BoatType == BoatType.NON)
            {
                return;
            }
            m_MainWindow.OnClickBuyBtn(m_iIndex, m_BoatType);
        }

        /// <summary>
        /// Unlike the other handlers, this one has no index or type guard.
        /// </summary>
        public void OnClickGotoBtn()
        {
            m_MainWindow.OnClickGoToBtn();
        }
    }
}
