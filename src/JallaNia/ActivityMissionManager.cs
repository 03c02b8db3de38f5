/*
 * Polls the server for activity missions with rewards waiting, shows the first one in a sliding
 * panel and claims its reward on the collect button. The first request goes out m_fFirstAskTime
 * after the info page first closes. Its callback fills m_RewardContentList and, while auto-pop is
 * on, hands off to ShowRewardContent. That coroutine waits while either toggle panel is open,
 * builds reward views for entry 0, slides the panel in and arms auto-close. Collecting drops entry
 * 0 and shows the next one; an empty list or a failed display schedules the next poll after
 * m_fAskMissionTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JallaNia {
    public class ActivityMissionManager : MonoBehaviour {
        /// <summary>
        /// Holds one reward line of a mission: the item name, its amount, and m_sBet, which is
        /// taken from the first element of the reward's param array or left empty when that array
        /// is empty.
        /// </summary>
        private class RewardItem {
            public string m_sBet;
            public string m_sItemName;
            public int m_iAmount;
            public RewardItem() {
                m_sBet = string.Empty;
                m_sItemName = string.Empty;
                m_iAmount = 0;
            }
        }

        /// <summary>
        /// One mission parsed from the list response; m_sID is sent back on collect, and the items
        /// are shown in the order they were received.
        /// </summary>
        private class RewardContent {
            public string m_sID;
            public string m_sMissionName;
            public List<RewardItem> m_RewardDataList;
            public RewardContent() {
                m_sID = string.Empty;
                m_sMissionName = string.Empty;
                m_RewardDataList = new List<RewardItem>();
            }
        }

        /// <summary>
        /// The scroll view is enabled only when a mission has more rewards than this; with 3, four
        /// rewards scroll and three stay fixed.
        /// </summary>
        [SerializeField]
        private int m_iScrollNum = 3;
        [SerializeField]
        private float m_fFirstAskTime = 3.0f;
        /// <summary>
        /// Delay before each later poll, used whenever no mission can be shown.
        /// </summary>
        [SerializeField]
        private float m_fAskMissionTime = 300.0f;
        [SerializeField]
        private float m_fDuration = 0.5f;
        /// <summary>
        /// Seconds the panel stays in before AutoCloseRewardContent slides it out and turns
        /// auto-pop off.
        /// </summary>
        [SerializeField]
        private float m_fAutoCloseTime = 10.0f;
        /// <summary>
        /// Retry interval while another toggle panel blocks the display.
        /// </summary>
        [SerializeField]
        private float m_fRepeatShowTime = 10.0f;
        [SerializeField]
        private float m_fShowNextRewardTime = 3.0f;
        /// <summary>
        /// Event key from the last list response; it is sent back with each collect request.
        /// </summary>
        private string m_sEvent = string.Empty;
        [SerializeField]
        private RectTransform m_RootTf = null;
        [SerializeField]
        private TogglePosition m_TogglePosition = null;
        [SerializeField]
        private WeaponCardTogglePosition m_WeaponCardTogglePosition = null;

        [SerializeField]
        private Text m_MissionText = null;
        [SerializeField]
        private Transform m_RewardGridTf = null;
        [SerializeField]
        private GameObject m_RewardItemPrefab = null;
        [SerializeField]
        private ScrollRect m_ScrollRect = null;
        /// <summary>
        /// Anchored position of the hidden panel; m_v2To is the shown position, and TriggerToggle
        /// tweens between the two.
        /// </summary>
        [SerializeField]
        private Vector2 m_v2From;
        [SerializeField]
        private Vector2 m_v2To;

        [Header("CollectBtn")]
        [SerializeField]
        private Button m_CollectBtn = null;
        /// <summary>
        /// Pending missions; entry 0 is the one displayed and the one a collect claims.
        /// </summary>
        private List<RewardContent> m_RewardContentList = new List<RewardContent>();
        /// <summary>
        /// Pool of reward views under m_RewardGridTf; it grows when a mission has more rewards than
        /// views and never shrinks, so surplus views are just hidden.
        /// </summary>
        private List<ActivityMissionRewardItem> m_RewardItemGobjList = new List<ActivityMissionRewardItem>();
        /// <summary>
        /// Each coroutine handle is kept so a restart can stop the running copy first, which leaves
        /// at most one of each kind.
        /// </summary>
        private Coroutine m_AskMissionCoroutine = null;
        private Coroutine m_ShowRewardCoroutine = null;
        private Coroutine m_AutoCloseCoroutine = null;
        /// <summary>
        /// Tracks whether the panel is shown, so TriggerToggle ignores repeated calls with the same
        /// state.
        /// </summary>
        private bool m_bIsShow = false;
        /// <summary>
        /// While true, each list response opens the panel on its own; auto-close and
        /// OnClickWeaponBtn turn it off, and nothing here turns it back on.
        /// </summary>
        private bool m_bAutoPop = true;

        /// <summary>
        /// Totals from the last collect response, reset before each sum.
        /// </summary>
        private double m_dGetCoin = 0;
        private double m_dGetGem = 0;
        private double m_dGetTicket = 0;
        private Dictionary<string, int> m_DropItemData = new Dictionary<string, int>();

        private void Start() {
            // StartAsk removes this handler when it runs, so the first poll starts only on the
            // first close of the info page.
            PlayerUIManager.Instance.OnInfoPageClose += StartAsk;
        }

        private void OnDestroy() {
            // Also unsubscribes from the refresh event, which is still hooked if the object goes
            // away between a collect response and the refresh that follows it.
            if (PlayerUIManager.Instance != null) {
                PlayerUIManager.Instance.OnInfoPageClose -= StartAsk;
            }
            if (ValriZo.GameClient.Instance != null && ValriZo.GameClient.Instance.getPlayerSystem() != null) {
                ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
            }
            if (m_AskMissionCoroutine != null) {
                StopCoroutine(m_AskMissionCoroutine);
                m_AskMissionCoroutine = null;
            }
            if (m_ShowRewardCoroutine != null) {
                StopCoroutine(m_ShowRewardCoroutine);
                m_ShowRewardCoroutine = null;
            }
            if (m_AutoCloseCoroutine != null) {
                StopCoroutine(m_AutoCloseCoroutine);
                m_AutoCloseCoroutine = null;
            }
        }
        //開始詢問伺服器是否有Mission
        private void StartAsk() {
            PlayerUIManager.Instance.OnInfoPageClose -= StartAsk;
            m_AskMissionCoroutine = StartCoroutine(AskMissionContent(m_fFirstAskTime));
        }

        /// <summary>
        /// Restarts the polling coroutine with the long delay, replacing any pending request timer.
        /// </summary>
        private void ActiveAskMissionContentCoroutine(){
            if (m_AskMissionCoroutine != null) {
                StopCoroutine(m_AskMissionCoroutine);
                m_AskMissionCoroutine = null;
            }
            m_AskMissionCoroutine = StartCoroutine(AskMissionContent(m_fAskMissionTime));

        }

        /// <summary>
        /// Sends one request after the delay. The next request is scheduled only when the list
        /// comes back empty or a reward cannot be drawn, so the 300s poll stops while a mission is
        /// pending.
        /// </summary>
        private IEnumerator AskMissionContent(float fDelayTime) {
            yield return new WaitForSeconds(fDelayTime);
            JSON _JsData = new JSON();
            _JsData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
            NetCnct.Instance.SendCmd(CMD.GET_FH_ACTIVITY_HAVE_REWARD_LIST, _JsData, GetActivityRewardCMDCallBack);
        }

        private void GetActivityRewardCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData) {
            // A non-zero status id hides the icon and the panel, then returns without scheduling
            // another poll.
            int iStatus = arkData.ToJSON("status").ToInt("id");
            if (iStatus != 0) {
                m_TogglePosition.OnActivityMissionSwitch(false);
                TriggerToggle(false);
                return;
            }
            // The list is rebuilt from scratch on each response, so a mission from the last
            // response is dropped unless the server sends it again.
            m_RewardContentList.Clear();
            JSON _JSData = arkData.ToJSON("data");
            if (_JSData != null) {
                // An empty data object leaves the list empty, which the code below treats the same
                // as no missions.
                if (_JSData.fields.Count > 0) {
                    m_sEvent = _JSData.ToString("event");
                    JSON[] _MissionList = _JSData.ToArray<JSON>("missions_list");
                    for (int i = 0; i < _MissionList.Length; i++) {
                        RewardContent _TempRewardContent = new RewardContent();
                        _TempRewardContent.m_sID = _MissionList[i].ToString("id");
                        _TempRewardContent.m_sMissionName = _MissionList[i].ToString("name");
                        JSON[] _RewardList = _MissionList[i].ToArray<JSON>("reward_list");
                        for (int j = 0; j < _RewardList.Length; j++) {
                            JSON _TempRewardJSON = _RewardList[j].ToJSON("bag_item");
                            RewardItem _TempRewardItem = new RewardItem();
                            _TempRewardItem.m_sItemName = _TempRewardJSON.ToString("name");
                            _TempRewardItem.m_iAmount = _TempRewardJSON.ToInt("amount");

                            string[] _sParam = _TempRewardJSON.ToArray<string>("param");
                            // Only the first param entry is kept as the bet text; an empty array
                            // gives an empty string, which hides the bet label on display.
                            if (_sParam.Length > 0) {
                                _TempRewardItem.m_sBet = _sParam[0];
                            }
                            else {
                                _TempRewardItem.m_sBet = string.Empty;
                            }

                            _TempRewardContent.m_RewardDataList.Add(_TempRewardItem);
                        }
                        m_RewardContentList.Add(_TempRewardContent);
                    }
                }
            }

            // The icon toggle is on exactly when at least one mission is pending.
            if (m_RewardContentList.Count > 0) {
                m_TogglePosition.OnActivityMissionSwitch(true);
            }
            else {
                m_TogglePosition.OnActivityMissionSwitch(false);
            }
            // This still runs when the list is empty. ShowRewardContent then schedules the next
            // ask, which keeps the polling loop alive. Without auto-pop, an empty list schedules it here.
            if (m_bAutoPop) {
                ShowRewardContentCoroutine();
            }
            else if (m_RewardContentList.Count == 0) {
                ActiveAskMissionContentCoroutine();
            }
        }

        private void CollectRewardCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData) {
            // On a failed status the panel is hidden and an error is logged; the claimed mission
            // stays at the front of the list.
            int iStatus = arkData.ToJSON("status").ToInt("id");
            if (iStatus != 0) {
                m_TogglePosition.OnActivityMissionSwitch(false);
                TriggerToggle(false);
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 205999, string.Empty, string.Empty);
                return;
            }
            JSON _JSData = arkData.ToJSON("data");
            if (_JSData != null && _JSData.fields.Count > 0) {
                // The reward delta arrives as a list of bag items. Coin, Gem and Ticket are summed
                // as doubles, and every other name is summed per name as an int, so two entries of
                // one name with amounts 2 and 3 give 5.
                JSON[] _RewardList = _JSData.ToJSON("delta_balance").ToArray<JSON>("bag_item");

                m_dGetCoin = 0;
                m_dGetGem = 0;
                m_dGetTicket = 0;
                m_DropItemData.Clear();

                for (int i = 0; i < _RewardList.Length; i++) {
                    if (_RewardList[i].ToString("name") == "Coin") {
                        m_dGetCoin += _RewardList[i].ToDouble("amount");
                    } else if (_RewardList[i].ToString("name") == "Gem") {
                        m_dGetGem += _RewardList[i].ToDouble("amount");
                    } else if (_RewardList[i].ToString("name") == "Ticket") {
                        m_dGetTicket += _RewardList[i].ToDouble("amount");
                    } else {
                        if (m_DropItemData.ContainsKey(_RewardList[i].ToString("name"))) {
                            m_DropItemData[_RewardList[i].ToString("name")] += _RewardList[i].ToInt("amount");
                        }
                        else {
                            m_DropItemData.Add(_RewardList[i].ToString("name"), _RewardList[i].ToInt("amount"));
                        }
                    }
                }

                // PlayerUIManager.ReFlashData runs once on the next refresh event, after
                // SetReFlashData has stored the totals.
                ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
                PlayerUIManager.Instance.SetReFlashData(m_dGetCoin, m_dGetGem, m_DropItemData);

                TriggerToggle(false);
                // Removes the claimed mission, which must still be entry 0 as it was when the
                // button was pressed, then shows the next one after m_fShowNextRewardTime; if none
                // is left, ShowRewardContent falls back to polling.
                m_RewardContentList.RemoveAt(0);
                ShowRewardContentCoroutine(m_fShowNextRewardTime);
            }
            else {
                // A success status with empty data hides the panel and leaves the mission in the
                // list.
                m_TogglePosition.OnActivityMissionSwitch(false);
                TriggerToggle(false);
            }
        }

        private void onReflashCoinCB(double coin, double gem, int viplv) {
            // Unsubscribes first so the handler runs once per collect.
            ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
            PlayerUIManager.Instance.ReFlashData();
        }

        /// <summary>
        /// Stops any running display coroutine before starting a new one, so a retry or a new
        /// response replaces the pending show instead of adding another.
        /// </summary>
        private void ShowRewardContentCoroutine(float fDelayTime = 0.0f) {
            if (m_ShowRewardCoroutine != null) {
                StopCoroutine(m_ShowRewardCoroutine);
                m_ShowRewardCoroutine = null;
            }
            m_ShowRewardCoroutine = StartCoroutine(ShowRewardContent(fDelayTime));
        }

        private IEnumerator ShowRewardContent(float _fDelayTime) {
            if (_fDelayTime > 0.0f) {
                yield return new WaitForSeconds(_fDelayTime);
            }
            
            // While the toggle panel or the weapon card panel is shown, waits m_fRepeatShowTime
            // and restarts itself, repeating until both are closed.
            if (m_TogglePosition.State || m_WeaponCardTogglePosition.GetShowState) {
                yield return new WaitForSeconds(m_fRepeatShowTime);
                ShowRewardContentCoroutine(0.0f);
                yield break;
            }

            // Turns false if any reward item has no sprite; the panel is then not shown.
            bool bIsOK = true;
            if (m_RewardContentList.Count > 0) {
                m_MissionText.text = m_RewardContentList[0].m_sMissionName;
                // Hides views beyond this mission's reward count; with 5 pooled views and 2
                // rewards, views 2 to 4 are hidden.
                for (int i = m_RewardContentList[0].m_RewardDataList.Count; i < m_RewardItemGobjList.Count; i++) {
                    m_RewardItemGobjList[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < m_RewardContentList[0].m_RewardDataList.Count; i++) {
                    if (i < m_RewardItemGobjList.Count) {
                        if (m_RewardItemGobjList[i].SetItemData(m_RewardContentList[0].m_RewardDataList[i].m_sItemName, m_RewardContentList[0].m_RewardDataList[i].m_sBet, m_RewardContentList[0].m_RewardDataList[i].m_iAmount.ToString())) {
                            if (!m_RewardItemGobjList[i].gameObject.activeSelf) {
                                m_RewardItemGobjList[i].gameObject.SetActive(true);
                            }
                        }
                        else {
                            if (m_RewardItemGobjList[i].gameObject.activeSelf) {
                                m_RewardItemGobjList[i].gameObject.SetActive(false);
                            }
                            bIsOK = false;
                        }
                    }
                    else {
                        // No pooled view exists for this index, so a new one is instantiated from
                        // the prefab and added to the pool even if its data fails.
                        ActivityMissionRewardItem _TempRewardItem = GameObject.Instantiate(m_RewardItemPrefab).GetComponent<ActivityMissionRewardItem>();
                        // Setting parent this way keeps the world position, so local position and
                        // scale are reset right after.
                        _TempRewardItem.transform.parent = m_RewardGridTf;
                        _TempRewardItem.transform.localPosition = Vector3.zero;
                        _TempRewardItem.transform.localScale = Vector3.one;

                        if (_TempRewardItem.SetItemData(m_RewardContentList[0].m_RewardDataList[i].m_sItemName, m_RewardContentList[0].m_RewardDataList[i].m_sBet, m_RewardContentList[0].m_RewardDataList[i].m_iAmount.ToString())) {
                            _TempRewardItem.gameObject.SetActive(true);
                        }
                        else {
                            if (_TempRewardItem.gameObject.activeSelf) {
                                _TempRewardItem.gameObject.SetActive(false);
                            }
                            bIsOK = false;
                        }
                        m_RewardItemGobjList.Add(_TempRewardItem);
                        // Yields once per new view, so a mission needing several new views builds
                        // them over several frames.
                        yield return new WaitForEndOfFrame();
                    }
                }
                if (bIsOK) {
                    // Scroll starts at the left edge for each mission.
                    m_ScrollRect.horizontalNormalizedPosition = 0.0f;
                    if (m_RewardContentList[0].m_RewardDataList.Count > m_iScrollNum) {
                        m_ScrollRect.enabled = true;
                    }
                    else {
                        m_ScrollRect.enabled = false;
                    }
                    // The panel slides in only after every view is filled, and the auto-close
                    // timer starts with it.
                    TriggerToggle(true);
                    ActiveAutoCloseCoroutine();
                }
                else {
                    // A missing sprite hides the icon and goes back to polling; the mission stays
                    // at entry 0 until the next list response replaces the list.
                    m_TogglePosition.OnActivityMissionSwitch(false);
                    ActiveAskMissionContentCoroutine();
                }
            }
            else {
                // Also reached after the last mission is collected, which returns the manager to
                // polling.
                m_TogglePosition.OnActivityMissionSwitch(false);
                ActiveAskMissionContentCoroutine();
            }
        }

        private void ActiveAutoCloseCoroutine() {
            if (m_AutoCloseCoroutine != null) {
                StopCoroutine(m_AutoCloseCoroutine);
                m_AutoCloseCoroutine = null;
            }
            m_AutoCloseCoroutine = StartCoroutine(AutoCloseRewardContent());
        }

        private IEnumerator AutoCloseRewardContent() {
            // After m_fAutoCloseTime the panel slides out and auto-pop is switched off, so later
            // responses only update the icon until the icon button opens the panel.
            yield return new WaitForSeconds(m_fAutoCloseTime);
            TriggerToggle(false);
            m_bAutoPop = false;
        }

        public void TriggerToggle(bool bShow, bool bOpenUIRoot = false) {
            // Showing snaps the panel to m_v2From before tweening to m_v2To, so the slide always
            // starts from the hidden spot; it also re-enables the collect button that
            // OnClickCollectBtn disabled.
            if (bShow && !m_bIsShow) {
                m_bIsShow = true;
                m_CollectBtn.enabled = true;
                m_RootTf.anchoredPosition = m_v2From;
                m_RootTf.DOAnchorPos(m_v2To, m_fDuration).SetEase(Ease.OutQuint);
            }
            else if (!bShow && m_bIsShow) {
                // Hiding stops the auto-close timer so it cannot fire on a later show; passing
                // bOpenUIRoot as true also turns auto-pop off.
                m_bIsShow = false;
                if (m_AutoCloseCoroutine != null) {
                    StopCoroutine(m_AutoCloseCoroutine);
                    m_AutoCloseCoroutine = null;
                }
                m_RootTf.anchoredPosition = m_v2To;
                m_RootTf.DOAnchorPos(m_v2From, m_fDuration).SetEase(Ease.OutQuint);
                if (bOpenUIRoot) {
                    m_bAutoPop = false;
                }
            }
        }

        public void OnClickCollectBtn() {
            // The button stays disabled until the next show, so a second tap cannot send a second
            // claim; at least one mission must be pending, because entry 0 is read.
            m_CollectBtn.enabled = false;
            JSON _JsData = new JSON();
            _JsData["mission_id"] = m_RewardContentList[0].m_sID;
            _JsData["event"] = m_sEvent;
            NetCnct.Instance.SendCmd(CMD.COLLECT_ACTIVITY_MISSION_REWARD, _JsData, CollectRewardCMDCallBack);
        }

        public void OnClickIconBtn() {
            // Closes the toggle panel, then shows this panel after 0.5s; if the toggle's State is
            // still set at that point, the show falls into the m_fRepeatShowTime retry.
            m_TogglePosition.TriggerToggle(false);
            ShowRewardContentCoroutine(0.5f);
        }

        public void OnClickWeaponBtn() {
            // Hides the panel and turns auto-pop off through bOpenUIRoot.
            TriggerToggle(false,true);
        }
    }
}
