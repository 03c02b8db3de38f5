/*
 * Drives one mission row in the battle pass activity list. SetMisstionByData stores the mission
 * data and fills in the row in order: the name with progress, the status panels, the action
 * button, the reward icons and the progress bar. Reward icons are cloned from the template given
 * to SetBagItemTempGo, which must be set first or no icons are built. Each icon gets a decoration
 * whose lock state follows the collected flags and whether the battle pass is active.
 * BattlePassActive and ResetStatus reapply that state later. Button clicks are passed on through
 * the public actions, and GetRewardTfData gives out the icons that were built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Items;

namespace SolleZa {
    public class EventSystem_BattlePassActivityMissionItem : MonoBehaviour {
        /// <summary>
        /// Shown by BattlePassActive once the battle pass is active and never hidden here.
        /// </summary>
        [SerializeField] Transform m_Effect;

        [SerializeField] UISprite m_UiBg;
        [SerializeField] UISprite m_UiNameBg;
        [SerializeField] Transform m_UiFloatObjTf;
        [SerializeField] MultLangBehaviour m_MissionName;


        [Header("//一般獎勵創建入口")]
        [SerializeField] Transform m_BasicRewardCreateTf;

        [Header("//BP獎勵創建入口")]
        [SerializeField] Transform m_BattlePassRewardCreateTf;

        Transform m_CantCollectUiTf;
        [SerializeField] Transform m_CanCollectUiTf;
        [SerializeField] Transform m_CollectedUiTf;
        [SerializeField] Transform m_BattlePassCantCollectTf;

        [SerializeField] UIButton m_CollectBtn;
        [SerializeField] UIGrid m_BasicRewardGrid;
        [SerializeField] UIGrid m_BattlePassGrid;

        [SerializeField] UISprite m_FillBarSp;

        [SerializeField] TweenPosition m_BattlePassCollectBtnLockTP;
        [SerializeField] Transform m_RewardItemDeco;
        [SerializeField] Transform m_ActionBtnTf;

        /// <summary>
        /// Template cloned for every reward icon. While it is null, SetBagItemReward builds
        /// nothing.
        /// </summary>
        GameObject m_BagItemGoTemp;

        /// <summary>
        /// Decorations are kept so ResetStatus can relock or unlock icons without rebuilding them.
        /// Entries are only ever added, never removed.
        /// </summary>
        List<EventSystem_BattlePassActivityMissionRewardItemDeco> m_BasicRewardDecoList = new List<EventSystem_BattlePassActivityMissionRewardItemDeco>();
        List<EventSystem_BattlePassActivityMissionRewardItemDeco> m_BPRewardDecoList = new List<EventSystem_BattlePassActivityMissionRewardItemDeco>();

        ActivityMissionItemData m_Data;
        public System.Action<string> OnClickCollectBtn;
        public System.Action OnClickBattlePassCantCollectBtn;
        public System.Action<ActivityMissionItemData> OnClickActionBtn;

        public ActivityMissionItemData Data {
            get { return m_Data; }
        }

        List<RewardTf> m_BasicRewardTfList;
        List<RewardTf> m_BattlePassRewardTfList;

        public void SetBagItemTempGo(GameObject _Go) {
            m_BagItemGoTemp = _Go;
        }

        public void CloseReward() {
            m_CollectBtn.isEnabled = false;
        }

        /// <summary>
        /// Returns false on null data and leaves the row untouched. m_Data must be assigned first
        /// because SetName, SetFillBar and the LOCK_COLLECTED branch of SetStatus read m_Data
        /// rather than the argument.
        /// </summary>
        public bool SetMisstionByData(ActivityMissionItemData _Data) {
            if (_Data == null) {
                return false;
            }

            m_Data = _Data;

            SetName();
            SetStatus(_Data);
            SetActionBtn(_Data);
            CreateReward(_Data);
            SetFillBar();
            return true;
        }

        /// <summary>
        /// 讓當前任務Item知道BattlePass是已經啟動的狀態
        /// </summary>
        public void BattlePassActive() {
            // This changes the shared data object itself, so anyone holding the same
            // ActivityMissionItemData sees the flag. It throws if called before SetMisstionByData.
            m_Data.m_isBattlePassActive = true;
            m_Effect.gameObject.SetActive(true);
            ResetStatus(m_Data);
        }

        void SetFillBar() {
            if (m_FillBarSp != null) {
                float fPercent = 0f;
                // The zero checks avoid dividing by a zero target. Example: 3 of 4 gives 0.75. The
                // ratio is not clamped, so progress above the target gives a value above 1.
                if (m_Data.dCurrentTimes != 0 && m_Data.dTargetTimes != 0) {
                    fPercent = (float)(m_Data.dCurrentTimes / m_Data.dTargetTimes);

                } else {
                    fPercent = 0;
                }
                m_FillBarSp.fillAmount = fPercent;
            }
        }

        void SetName() {
            string sName = string.Empty;
            // Only missions not yet collectable show progress, for example "Win games(3/10)". The
            // % 1 test picks the format, so 2.5 of 10 prints "(2.50/10)". N0 adds culture group
            // separators, so 1500 prints "1,500" under en-US.
            if (m_Data._Status == ActivityMissionItemData.Status.CAN_NOT_COLLECT) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(m_Data.sMisstionName);
                sb.Append("(");
                if (m_Data.dCurrentTimes % 1 == 0) {
                    sb.Append(m_Data.dCurrentTimes.ToString("N0"));
                } else {
                    sb.Append(m_Data.dCurrentTimes.ToString("N2"));
                }
                sb.Append("/");
                if (m_Data.dTargetTimes % 1 == 0) {
                    sb.Append(m_Data.dTargetTimes.ToString("N0"));
                } else {
                    sb.Append(m_Data.dTargetTimes.ToString("N2"));
                }
                sb.Append(")");
                sName = sb.ToString();
            } else {
                sName = m_Data.sMisstionName;
            }
            m_MissionName.SetLabelString("name", sName);
            // The check reads printedSize immediately, before its first yield, so the label is
            // measured in the same frame the text was set.
            StartCoroutine(CheckMissionNameLabelLength());
        }

        IEnumerator CheckMissionNameLabelLength() {
            UILabel _Label = m_MissionName.FindLabel("name");
            if (_Label != null) {
                // A printed height above 22 switches the row to the two-line layout. Example: a
                // height of 50 passes an extra 28.
                if (_Label.printedSize.y > 22) {
                    SetToTwoLineTitleStytle((int)(_Label.printedSize.y - 22));
                }
            }
            yield return null;
        }

        void SetToTwoLineTitleStytle(int _iFixPlus) {
            // Heights are added to, not set, so running this again on the same row grows it again.
            m_UiBg.height += _iFixPlus;
            m_UiNameBg.height += _iFixPlus;
            if (m_FillBarSp != null) {
                m_FillBarSp.height += _iFixPlus;   //FillBar額外高度
            }
            // The position is set absolutely, which also resets x to 0.
            m_UiFloatObjTf.localPosition = new Vector3(0, -_iFixPlus);
        }

        /// <summary>
        /// Each branch switches the three status panels. The collect button is enabled only in
        /// CAN_COLLECT and in LOCK_COLLECTED with the battle pass active. Every other branch leaves
        /// the button's enabled state as it was.
        /// </summary>
        void SetStatus(ActivityMissionItemData _Data) {
            switch (_Data._Status) {
                case ActivityMissionItemData.Status.CAN_NOT_COLLECT: {
                    m_CanCollectUiTf.gameObject.SetActive(false);
                    m_CollectedUiTf.gameObject.SetActive(false);
                    m_BattlePassCantCollectTf.gameObject.SetActive(false); //fix: 去掉BP未購買的背景樣式
                }
                break;
                case ActivityMissionItemData.Status.CAN_COLLECT: {
                    m_CanCollectUiTf.gameObject.SetActive(true);
                    m_CollectBtn.isEnabled = true;
                    m_CollectedUiTf.gameObject.SetActive(false);
                    m_BattlePassCantCollectTf.gameObject.SetActive(false); //fix: 去掉BP未購買的背景樣式
                }
                break;
                case ActivityMissionItemData.Status.COLLECTED: {
                    m_CollectedUiTf.gameObject.SetActive(true);
                    m_CanCollectUiTf.gameObject.SetActive(false);
                    m_BattlePassCantCollectTf.gameObject.SetActive(false); //fix: 去掉BP未購買的背景樣式
                }
                break;
                case ActivityMissionItemData.Status.LOCK_COLLECTED: {
                    // This reads m_Data, not _Data, so through ResetStatus the battle pass flag
                    // always comes from the stored data.
                    if (!m_Data.m_isBattlePassActive) {
                        m_CanCollectUiTf.gameObject.SetActive(false);
                        m_CollectedUiTf.gameObject.SetActive(false);
                        m_BattlePassCantCollectTf.gameObject.SetActive(true); //fix: 開BP未購買的背景樣式是合理的
                    } else {
                        m_CanCollectUiTf.gameObject.SetActive(true);
                        m_CollectBtn.isEnabled = true;
                        m_CollectedUiTf.gameObject.SetActive(false);
                        m_BattlePassCantCollectTf.gameObject.SetActive(false); //fix: 去掉BP未購買的背景樣式
                    }
                }
                break;
                default: {
                    m_CollectedUiTf.gameObject.SetActive(false);
                    m_CanCollectUiTf.gameObject.SetActive(false);
                    m_BattlePassCantCollectTf.gameObject.SetActive(false); //fix: 去掉BP未購買的背景樣式
                }
                break;
            }
        }

        void SetActionBtn(ActivityMissionItemData _Data) {
            // The action button shows only while the mission is still in progress and has a
            // non-empty action.
            if (_Data._Status == ActivityMissionItemData.Status.CAN_NOT_COLLECT) {
                if (!string.IsNullOrEmpty(_Data.sAction)) {
                    m_ActionBtnTf.gameObject.SetActive(true);
                } else {
                    m_ActionBtnTf.gameObject.SetActive(false);
                }
            } else {
                m_ActionBtnTf.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Enables the collect button only after two frames have passed.
        /// </summary>
        IEnumerator DelayToActiveCollectBtn() {
            yield return null; //等待收取圖示下拉完成
            yield return null;
            m_CollectBtn.isEnabled = true;
        }

        void CreateReward(ActivityMissionItemData _MissionData) {
            if (_MissionData != null) {
                //RewardTf
                if (m_BasicRewardTfList != null) {
                    // Each call starts new lists, so GetRewardTfData returns only the icons from
                    // the latest build.
                    m_BasicRewardTfList.Clear();
                }
                m_BasicRewardTfList = new List<RewardTf>();
                if (m_BattlePassRewardTfList != null) {
                    m_BattlePassRewardTfList.Clear();
                }
                m_BattlePassRewardTfList = new List<RewardTf>();
                RewardTf _Rtf = null;

                Transform _BagItemTf = null;
                //一般獎勵創建
                int iStatus = _MissionData.IsBasicRewardCollected ? (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Unlock : (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Locked;
                for (int i = 0; i < _MissionData.RewardItemList.Count; i++) {
                    _Rtf = null;
                    // Only coin, gem, ticket and bag_item are handled. Any other type gets no icon
                    // and no list entry. If the template is missing, the entry is still added with
                    // a null transform.
                    if (_MissionData.RewardItemList[i].sRewardType == "coin") {
                        _BagItemTf = SetBagItemReward(_MissionData.RewardItemList[i], false, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "coin");
                    } else if (_MissionData.RewardItemList[i].sRewardType == "gem") {
                        _BagItemTf = SetBagItemReward(_MissionData.RewardItemList[i], false, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "gem");
                    } else if (_MissionData.RewardItemList[i].sRewardType == "ticket") {
                        _BagItemTf = SetBagItemReward(_MissionData.RewardItemList[i], false, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "ticket");
                    } else if (_MissionData.RewardItemList[i].sRewardType == "bag_item") {
                        _BagItemTf = SetBagItemReward(_MissionData.RewardItemList[i], false, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "bag_item");
                    }
                    if (_Rtf != null) {
                        m_BasicRewardTfList.Add(_Rtf);
                    }
                }
                //BP獎勵創建
                if (_MissionData.m_isBattlePassActive) {
                    iStatus = _MissionData.IsBattlePassRewardCollected ? (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Unlock : (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Locked;
                } else  //沒開啟BP直接設置鎖住
                {
                    // With the battle pass inactive, every battle pass icon is IsBlocked whatever
                    // its collected flag says.
                    iStatus = (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.IsBlocked;
                }
                for (int i = 0; i < _MissionData.BattlePassRewardList.Count; i++) {
                    _Rtf = null;
                    if (_MissionData.BattlePassRewardList[i].sRewardType == "coin") {
                        _BagItemTf = SetBagItemReward(_MissionData.BattlePassRewardList[i], true, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "coin");
                    } else if (_MissionData.BattlePassRewardList[i].sRewardType == "gem") {
                        _BagItemTf = SetBagItemReward(_MissionData.BattlePassRewardList[i], true, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "gem");
                    } else if (_MissionData.BattlePassRewardList[i].sRewardType == "ticket") {
                        _BagItemTf = SetBagItemReward(_MissionData.BattlePassRewardList[i], true, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "ticket");
                    } else if (_MissionData.BattlePassRewardList[i].sRewardType == "bag_item") {
                        _BagItemTf = SetBagItemReward(_MissionData.BattlePassRewardList[i], true, iStatus);
                        _Rtf = new RewardTf(_BagItemTf, "bag_item");
                    }
                    if (_Rtf != null) {
                        m_BattlePassRewardTfList.Add(_Rtf);
                    }
                }
                // The grids are enabled after all icons are made so they lay out the new children.
                m_BattlePassGrid.enabled = true;
                m_BasicRewardGrid.enabled = true;
            }
        }

        IEnumerator EnableItem(Transform _Tf) {
            // Turns the object off and back on at the end of the frame.
            _Tf.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            _Tf.gameObject.SetActive(true);
        }

        Transform SetBagItemReward(ActivityMissionItemData.RewardData _Data, bool _isBPReward, int _iStatus) {
            if (m_BagItemGoTemp == null) {
                return null;
            }

            // Battle pass rewards go under their own root so the two grids stay separate.
            Transform _RootTf = _isBPReward ? m_BattlePassRewardCreateTf : m_BasicRewardCreateTf;

            ItemObjCtrl _Item = Instantiate(m_BagItemGoTemp, _RootTf).GetComponent<ItemObjCtrl>();
            if (_Item != null) {
                // The decoration is cloned under the item and recorded in the matching list, so
                // ResetStatus can find it later.
                EventSystem_BattlePassActivityMissionRewardItemDeco _Deco = Instantiate(m_RewardItemDeco.gameObject, _Item.transform).GetComponent<EventSystem_BattlePassActivityMissionRewardItemDeco>();
                if (_isBPReward) {
                    m_BPRewardDecoList.Add(_Deco);
                    _Deco.SetStatus(_iStatus);
                }
                else {
                    m_BasicRewardDecoList.Add(_Deco);
                    _Deco.SetStatus(_iStatus);
                }

                // Cloning under a parent keeps the template's transform, so scale, position and
                // rotation are reset to fit the grid cell.
                _Item.transform.localScale = Vector3.one;
                _Item.transform.localPosition = Vector3.zero;
                _Item.transform.localRotation = Quaternion.Euler(Vector3.zero);
                if (_Data.sRewardType == "bag_item") {
                    _Item.SetItem(_Data.ItemInfo.m_StaticData, _Data.ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint, false, null, false);
                } else if (_Data.sRewardType == "coin") {
                    // The amount is truncated to int, so 2.9 coins shows as 2.
                    _Item.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)_Data.dValue);
                } else if (_Data.sRewardType == "gem") {
                    _Item.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)_Data.dValue);
                } else if (_Data.sRewardType == "ticket") {
                    _Item.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)_Data.dValue);
                }
                _Item.GetComponent<BoxCollider>().enabled = true;
                _Item.SetMultiLangFontSize(30);
                return _Item.transform;
            }
            return (null);
        }

        /// <summary>
        /// SetStatus runs before the collected flags are copied. Its result depends only on _Data's
        /// status and m_Data's battle pass flag.
        /// </summary>
        public void ResetStatus(ActivityMissionItemData _Data) {
            SetStatus(_Data);
            m_Data.IsBasicRewardCollected = _Data.IsBasicRewardCollected;
            m_Data.IsBattlePassRewardCollected = _Data.IsBattlePassRewardCollected;

            // Basic icons are only ever moved to Unlock here. A change from collected back to not
            // collected leaves them unchanged.
            if (m_Data.IsBasicRewardCollected) {  //有收到一般獎勵再更新，因為BP獎勵的狀態有可能是不一樣的
                for (int i = 0; i < m_BasicRewardDecoList.Count; i++) {
                    m_BasicRewardDecoList[i].SetStatus(m_Data.IsBasicRewardCollected ? (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Unlock : (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Locked);
                }
            }
            //is BP Active?
            if (!m_Data.m_isBattlePassActive) {
                //if no, lock all
                for (int i = 0; i < m_BPRewardDecoList.Count; i++) {
                    m_BPRewardDecoList[i].SetStatus((int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.IsBlocked);
                }
            } else //if yes, resetStatus
              {
                // With the battle pass active, every battle pass icon is re-evaluated: Unlock once
                // collected, otherwise Locked.
                for (int i = 0; i < m_BPRewardDecoList.Count; i++) {
                    m_BPRewardDecoList[i].SetStatus(m_Data.IsBattlePassRewardCollected ? (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Unlock : (int)EventSystem_BattlePassActivityMissionRewardItemDeco.Status.Locked);
                }
            }
        }

        public void ClickCollectRewardBtn() {
            // The button is disabled before the event is raised, so repeated taps send one
            // request. It is enabled again only through SetStatus paths.
            m_CollectBtn.isEnabled = false;

            if (OnClickCollectBtn != null && m_Data != null) {
                OnClickCollectBtn(m_Data.sMissionID);
            }
        }

        public void ClickBattlePassCantCollectBtn() {
            // Reset before PlayForward so the lock shake replays from the start on every tap.
            m_BattlePassCollectBtnLockTP.Reset();
            m_BattlePassCollectBtnLockTP.PlayForward();

            if (OnClickBattlePassCantCollectBtn != null) {
                OnClickBattlePassCantCollectBtn();
            }
        }

        public void ClickActionBtn() {
            if (OnClickActionBtn != null) {
                OnClickActionBtn(m_Data);
            }
        }

        /// <summary>
        /// Accepts "basic" or "battle_pass". Any other string returns null. A null argument throws,
        /// and both lists are null until CreateReward has run.
        /// </summary>
        public List<RewardTf> GetRewardTfData(string _sType)
        {
            if (_sType.Equals("basic")) {
                return m_BasicRewardTfList;
            } else if (_sType.Equals("battle_pass")) {
                return m_BattlePassRewardTfList;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Pairs a reward icon's transform, which may be null, with its reward type string.
        /// </summary>
        public class RewardTf {
            public Transform m_RootTf = null;
            public string m_sType = string.Empty;

            public RewardTf(Transform _Tf, string _sType) {
                m_RootTf = _Tf;
                m_sType = _sType;
            }
        }
    }
}
