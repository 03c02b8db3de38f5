/*
 * Opens and closes the tournament's popup windows by name and keeps a shared dark blocker in step
 * with them. m_MsgNameList and m_MsgPrefabList are matched by index. TrySetActive finds a name's
 * slot and instantiates the window from BundleCtrl resources the first time if the slot is empty;
 * MsgSetOpen then opens or closes it. Each window gets CloseCallback as its internal close
 * callback, so the blocker and UI mask go off once no slot is active. The other public methods
 * find the ticket-pay or battle-result window and pass ticket counts, animations and score updates
 * on to it.
 */
using JallaNia;
using System;
using System.Collections;
using UnityEngine;

namespace PKTournament {

    public class FHPKTourWindowHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null whenever no handler exists.
        /// </summary>
        public static FHPKTourWindowHandler Instance;
        /// <summary>
        /// Slot i holds the window named m_MsgNameList[i]. An empty slot is filled on its first
        /// open; a slot with no matching name is never reached by name lookup.
        /// </summary>
        public GameObject[] m_MsgPrefabList;
        public string[] m_MsgNameList;
        public GameObject m_Dark;
        public AudioCtrlManager m_AudioMgr;
        private GameObject m_Loading;
        public Transform m_MsgRoot;
        /// <summary>
        /// Scale applied to the blocker, the loading circle and newly created windows while
        /// DragonCtrl is in the FISH_HUNTER state; other states use scale one.
        /// </summary>
        public UnityEngine.Vector3 m_InGameScale = new UnityEngine.Vector3(1.69f, 1.69f, 1.69f);
        private const string c_strResultPrefabNm = "FHBattleResult";
        private const string c_strTicketPay = "TicketPay";
        /// <summary>
        /// Holds only the latest delayed close, which OnDestroy stops.
        /// </summary>
        private Coroutine m_DelayCallCloseMsg;

        /// <summary>
        /// Instance is set first. DarkSetActive(false) then also creates the blocker from resources
        /// if none is assigned. The callbacks are registered and the windows already in the list
        /// are deactivated last.
        /// </summary>
        private void Awake()
        {
            Debug.LogError("FHPKTourWindowHandler awake");
            Instance = this;
            this.DarkSetActive(false);
            this.SetupCloseCallback();
            this.SetAllMsgClose();
        }

        /// <summary>
        /// A delay of exactly 0 closes the window at once; any other value closes it after the
        /// delay, in a coroutine.
        /// </summary>
        public void CloseMsg(string name, float delayTime = 0f)
        {
            if (delayTime == 0f)
            {
                this.TrySetActive(name, false, null, null);
            }
            else
            {
                this.m_DelayCallCloseMsg = base.StartCoroutine(this.DoCloseMsgAfterDelayTime(name, delayTime));
            }
        }

        /// <summary>
        /// Null or empty text shows nothing.
        /// </summary>
        public void ShowErrorMessageNoBtn(string context)
        {
            if (!string.IsNullOrEmpty(context))
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.FHPK_STRING_MESSAGE, context, null, string.Empty, false, true);
            }
        }

        /// <summary>
        /// Builds the blocker lazily from a resource chosen by DragonCtrl state; if loading fails
        /// it stays null and only the UI mask follows the active flag. The blocker is toggled only
        /// when its state differs, while OpenUIMask is called on every call.
        /// </summary>
        private void DarkSetActive(bool active)
        {
            string blockerName;
            if (this.m_Dark == null)
            {
                if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
                {
                    blockerName = "FHPKDarkScreenBlocker";
                }
                else
                {
                    blockerName = "LobbyDarkScreenBlocker";
                }
                GameObject resObject = BundleCtrl.Instance.GetResObject(blockerName) as GameObject;
                if (resObject != null)
                {
                    this.m_Dark = UnityEngine.Object.Instantiate<GameObject>(resObject);
                    this.m_Dark.transform.parent = this.m_MsgRoot;
                    this.m_Dark.transform.localPosition = Vector3.zero;
                    if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
                    {
                        this.m_Dark.transform.localScale = this.m_InGameScale;
                    }
                    else
                    {
                        this.m_Dark.transform.localScale = Vector3.one;
                    }
                }
            }
            if ((this.m_Dark != null) && (this.m_Dark.activeSelf != active))
            {
                this.m_Dark.SetActive(active);
            }
            if (PlayerUIManager.Instance != null)
            {
                PlayerUIManager.Instance.OpenUIMask(active);
            }
        }

        private IEnumerator DoCloseMsgAfterDelayTime(string name, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            this.TrySetActive(name, false, null, null);
        }

        /// <summary>
        /// Registered on every window; the name is not used, only whether any slot is still active.
        /// </summary>
        private void CloseCallback(string name)
        {
            if (!this.HaveMsgOpen())
            {
                this.DarkSetActive(false);
            }
        }

        /// <summary>
        /// The index passes through the Msg cast and back unchanged, so slots beyond the enum's
        /// names still work. Data reaches the window through SetOpen only when it is non-null: an
        /// open call with null data sets the callback and shows the blocker but does not call
        /// SetOpen. The scale tween restarts only when the window was inactive, so refreshing an
        /// open window does not replay it.
        /// </summary>
        private void MsgSetOpen(Msg msg, bool active, JSON data = null, MsgCallback closeCallback = null)
        {
            int index = (int) msg;
            if (index < this.m_MsgPrefabList.Length)
            {
                GameObject msgObject = this.m_MsgPrefabList[index];
                if (closeCallback != null)
                {
                    msgObject.GetComponent<PKTourMsgBase>().SetCloseExternalCallback(closeCallback);
                }
                if (data != null)
                {
                    TweenScale tweenScale = msgObject.GetComponent<TweenScale>();
                    if ((tweenScale != null) && !msgObject.activeInHierarchy)
                    {
                        tweenScale.ResetToBeginning(true);
                        tweenScale.PlayForward();
                    }
                    msgObject.GetComponent<PKTourMsgBase>().SetOpen(data);
                }
                if (active)
                {
                    this.DarkSetActive(true);
                }
                else
                {
                    // The window's OnClose runs first, and the blocker is hidden only if no slot
                    // is still active after that.
                    msgObject.GetComponent<PKTourMsgBase>().OnClose();
                    if (!this.HaveMsgOpen())
                    {
                        this.DarkSetActive(false);
                    }
                }
            }
        }

        public void OpenMsg(string name, JSON data = null, MsgCallback closeCallback = null)
        {
            this.TrySetActive(name, true, data, closeCallback);
        }

        /// <summary>
        /// Stops the stored delayed close, then clears Instance.
        /// </summary>
        private void OnDestroy()
        {
            if (this.m_DelayCallCloseMsg != null)
            {
                base.StopCoroutine(this.m_DelayCallCloseMsg);
            }
            Instance = null;
            Debug.LogError("FHPKTourWindowHandler destroyed");
        }

        private void SetAllMsgClose()
        {
            for (int i = 0; i < this.m_MsgPrefabList.Length; i++)
            {
                if (this.m_MsgPrefabList[i] != null)
                {
                    this.m_MsgPrefabList[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Covers the windows present at startup; windows created later get the callback in
        /// TrySetActive.
        /// </summary>
        private void SetupCloseCallback()
        {
            for (int i = 0; i < this.m_MsgPrefabList.Length; i++)
            {
                if ((this.m_MsgPrefabList[i] != null) && (this.m_MsgPrefabList[i].GetComponent<PKTourMsgBase>() != null))
                {
                    this.m_MsgPrefabList[i].GetComponent<PKTourMsgBase>().SetCloseInternalCallback(new MsgCallback(this.CloseCallback));
                }
            }
        }

        /// <summary>
        /// Creates the circle on first use. Changes apply only when active differs from the current
        /// state, so the tip text is set only on the change from hidden to shown, and a repeated
        /// show call leaves the earlier tip. The tip label appears when showTips is true and strTip
        /// is non-null, and is hidden otherwise.
        /// </summary>
        public void ShowLoadingCircle(bool active, bool showTips, string strTip = "")
        {
            if (this.m_Loading == null)
            {
                GameObject resObject = BundleCtrl.Instance.GetResObject("PKLoadingWithTip") as GameObject;
                if (resObject != null)
                {
                    this.m_Loading = UnityEngine.Object.Instantiate<GameObject>(resObject);
                    this.m_Loading.transform.parent = this.m_MsgRoot;
                    this.m_Loading.transform.localPosition = Vector3.zero;
                    if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
                    {
                        this.m_Loading.transform.localScale = this.m_InGameScale;
                    }
                    else
                    {
                        this.m_Loading.transform.localScale = Vector3.one;
                    }
                }
            }
            if ((this.m_Loading != null) && (this.m_Loading.activeSelf != active))
            {
                this.m_Loading.SetActive(active);
                UILabel componentInChildren = this.m_Loading.GetComponentInChildren<UILabel>(true);
                if ((componentInChildren != null) && active)
                {
                    if (showTips && (strTip != null))
                    {
                        componentInChildren.text = strTip;
                        componentInChildren.gameObject.SetActive(true);
                    }
                    else
                    {
                        componentInChildren.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the profile panel with only the user ID filled in.
        /// </summary>
        public void ShowPlayerInfo(string strUserID)
        {
            FriendData data = new FriendData {
                m_sFriendCode = strUserID
            };
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, data, true);
        }

        /// <summary>
        /// Finds the slot whose name matches c_strResultPrefabNm and acts only when that window is
        /// active; the following methods use the same lookup with the TicketPay name.
        /// </summary>
        public void ShowTicketAnimationInLoseResult()
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == "FHBattleResult")
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourWindowLose componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourWindowLose>();
                if (componentInChildren != null)
                {
                    componentInChildren.ShowTicketAnimation();
                }
            }
        }

        public void ShowTicketAnimationInTicketPay()
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == "TicketPay")
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourMsgTicketPay componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourMsgTicketPay>();
                if (componentInChildren != null)
                {
                    componentInChildren.ShowTicketAnimation();
                }
            }
        }

        /// <summary>
        /// Re-enables the ticket pay window's buttons and clears its pending join flag, but only
        /// when that window is active.
        /// </summary>
        public void ResetTicketCanPress()
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == "TicketPay")
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourMsgTicketPay componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourMsgTicketPay>();
                if (componentInChildren != null)
                {
                    componentInChildren.ResetCanPress();
                }
            }
        }

        public void ResetLoseResultButtonCanPress()
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == "FHBattleResult")
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourWindowLose componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourWindowLose>();
                if (componentInChildren != null)
                {
                    componentInChildren.ResetCanPress();
                }
            }
        }

        /// <summary>
        /// Needs an active result window that holds an FHPKTourWindowUnfinish and data with an
        /// opponent_score key; otherwise nothing changes.
        /// </summary>
        public void UpdateResult(JSON data)
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == "FHBattleResult")
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourWindowUnfinish componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourWindowUnfinish>();
                if ((componentInChildren != null) && data.fields.ContainsKey("opponent_score"))
                {
                    componentInChildren.UpdateOppoScore(data.ToDouble("opponent_score"));
                }
            }
        }

        /// <summary>
        /// The first search requires the TicketPay slot to be active as well as named, then sets
        /// the pay window's label and cached count. The second search looks for an active result
        /// window and passes the same count to its lose panel.
        /// </summary>
        public void UpdateTicketNum(int _ticketNum)
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (((this.m_MsgNameList[i] == "TicketPay") && (this.m_MsgPrefabList[i] != null)) && this.m_MsgPrefabList[i].activeSelf)
                {
                    index = i;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourMsgTicketPay componentInChildren = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourMsgTicketPay>();
                if (componentInChildren != null)
                {
                    componentInChildren.UpdateTicketNum(_ticketNum);
                }
            }
            for (int j = 0; (j < this.m_MsgNameList.Length) && (j < this.m_MsgPrefabList.Length); j++)
            {
                if (((this.m_MsgNameList[j] == "FHBattleResult") && (this.m_MsgPrefabList[j] != null)) && this.m_MsgPrefabList[j].activeSelf)
                {
                    index = j;
                    break;
                }
            }
            if (((index != -1) && (this.m_MsgPrefabList[index] != null)) && this.m_MsgPrefabList[index].activeSelf)
            {
                FHPKTourWindowLose local2 = this.m_MsgPrefabList[index].GetComponentInChildren<FHPKTourWindowLose>();
                if (local2 != null)
                {
                    local2.UpdateTicketNum(_ticketNum);
                }
            }
        }

        /// <summary>
        /// The name lookup scans both lists up to the shorter length and takes the first match, and
        /// an unknown name does nothing. An empty slot is loaded from BundleCtrl under the same
        /// name, placed under m_MsgRoot and scaled for the current DragonCtrl state.
        /// </summary>
        private void TrySetActive(string name, bool active, JSON data = null, MsgCallback closeCallback = null)
        {
            int index = -1;
            for (int i = 0; (i < this.m_MsgNameList.Length) && (i < this.m_MsgPrefabList.Length); i++)
            {
                if (this.m_MsgNameList[i] == name)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                if (this.m_MsgPrefabList[index] == null)
                {
                    GameObject resObject = BundleCtrl.Instance.GetResObject(name) as GameObject;
                    if (resObject != null)
                    {
                        this.m_MsgPrefabList[index] = UnityEngine.Object.Instantiate<GameObject>(resObject);
                        this.m_MsgPrefabList[index].transform.parent = this.m_MsgRoot;
                        this.m_MsgPrefabList[index].transform.localPosition = Vector3.zero;
                        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
                        {
                            this.m_MsgPrefabList[index].transform.localScale = this.m_InGameScale;
                        }
                        else
                        {
                            this.m_MsgPrefabList[index].transform.localScale = Vector3.one;
                        }
                        PKTourMsgBase msgBase = this.m_MsgPrefabList[index].GetComponent<PKTourMsgBase>();
                        if (msgBase != null)
                        {
                            msgBase.SetCloseInternalCallback(new MsgCallback(this.CloseCallback));
                        }
                    }
                }
                this.MsgSetOpen((Msg) index, active, data, closeCallback);
            }
        }

        /// <summary>
        /// Checks activeSelf only, so a window whose parent is hidden still counts as open; empty
        /// slots are skipped.
        /// </summary>
        private bool HaveMsgOpen()
        {
            bool isOpen = false;
            for (int i = 0; i < this.m_MsgPrefabList.Length; i++)
            {
                if ((this.m_MsgPrefabList[i] != null) && this.m_MsgPrefabList[i].activeSelf)
                {
                    isOpen = true;
                    break;
                }
            }
            return isOpen;
        }

        public enum Msg
        {
            AppVersionUpdate,
            GameNotExits
        }
    }
}
