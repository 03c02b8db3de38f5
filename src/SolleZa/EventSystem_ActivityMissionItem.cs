/*
 * Drives one activity-mission row. SetMisstionByData stores the mission data, then fills the name
 * label (with progress while the mission can't be collected yet), the progress bar, the status
 * panels, the reward icons and the action button. Reward icons are cloned from a template that
 * SetBagItemTempGo must supply first; without it, each known reward is recorded with a null
 * transform and nothing is shown. The collect and action buttons report back through
 * OnClickCollectBtn with the mission id and through OnClickActionBtn with the whole data, and the
 * owning list can switch panels later through ResetStatus.
 */
using System;
using System.Collections;

using System.Collections.Generic;

using System.Text;

using Items;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_ActivityMissionItem : MonoBehaviour
    {
        /// <summary>
        /// Both background sprites grow by the extra label height when the name wraps, in
        /// SetToTwoLineTitleStytle.
        /// </summary>
        [SerializeField]
        private UISprite m_UiBg = null; //ActivityMissionBg

        [SerializeField]
        private UISprite m_UiNameBg = null; //ActivityMissionNameBg

        /// <summary>
        /// Shifted down by that same extra height.
        /// </summary>
        [SerializeField]
        private Transform m_UiFloatObjTf = null;

        [SerializeField]
        private MultLangBehaviour m_MissionName = null;

        [SerializeField]
        private Transform m_RewardCreateTf = null;

        private Transform m_CantCollectUiTf = null;

        [SerializeField]
        private Transform m_CanCollectUiTf = null;

        [SerializeField]
        private Transform m_CollectedUiTf = null;

        /// <summary>
        /// Only ever disabled in this class, by CloseReward and by a collect click.
        /// </summary>
        [SerializeField]
        private UIButton m_CollectBtn = null;

        [SerializeField]
        private UIScrollView m_RewardScrollView = null;

        [SerializeField]
        private UIGrid m_RewardGrid = null;

        /// <summary>
        /// Optional: both the fill and the height change skip it when null.
        /// </summary>
        [SerializeField]
        private UISprite m_FillBarSp = null;

        [SerializeField]
        private Transform m_ActionBtnTf = null;

        public Action<string> OnClickCollectBtn = null;
        public Action<ActivityMissionItemData> OnClickActionBtn = null;

        private GameObject m_BagItemGoTemp = null;
        private ActivityMissionItemData m_Data = null;

        /// <summary>
        /// Rebuilt by each CreateReward and returned as the live list by GetRewardTfData; null
        /// until the first build.
        /// </summary>
        private List<RewardTf> m_RewardTfList = null;

        public ActivityMissionItemData Data
        {
            get { return m_Data; }
        }

        public void SetBagItemTempGo(GameObject _Go)
        {
            m_BagItemGoTemp = _Go;
        }

        public void CloseReward()
        {
            m_CollectBtn.isEnabled = false;
        }

        /// <summary>
        /// m_Data is stored first because SetName and SetFillBar read the field instead of the
        /// argument. A null argument returns false and leaves the previous data and visuals in
        /// place.
        /// </summary>
        public bool SetMisstionByData(ActivityMissionItemData _Data)
        {
            if (_Data == null)
            {
                return false;
            }

            m_Data = _Data;

            SetName();

            SetFillBar();

            SetStatus(_Data._Status);

            CreateReward(_Data);

            SetActionBtn(_Data);

            return true;
        }

        private void SetFillBar()
        {
            float fillAmountValue = 0f;

            // Progress is current over target, e.g. 3 of 10 gives 0.3. A zero on either side gives
            // 0 instead of dividing by zero, and a current above the target gives a value above 1,
            // passed as is.
            if (m_Data.dCurrentTimes != 0 && m_Data.dTargetTimes != 0)
            {
                fillAmountValue = (float)(m_Data.dCurrentTimes / m_Data.dTargetTimes);
            }
            else
            {
                fillAmountValue = 0;
            }

            if (m_FillBarSp != null)
            {
                m_FillBarSp.fillAmount = fillAmountValue;
            }
        }

        /// <summary>
        /// Only CAN_NOT_COLLECT rows show progress. Whole numbers print without decimals and others
        /// with two, so 2.5 of 10 prints "(2.50/10)". "N" adds group separators for the current
        /// culture, so 12000 can print as "12,000".
        /// </summary>
        private void SetName()
        {
            string missionName = string.Empty;

            if (m_Data._Status == ActivityMissionItemData.Status.CAN_NOT_COLLECT)
            {
                StringBuilder sb = new StringBuilder(m_Data.sMisstionName);
                sb.Append("(");

                // A remainder of zero marks a whole number: 12 % 1 is 0, 2.5 % 1 is 0.5.
                if (m_Data.dCurrentTimes % 1 == 0)
                {
                    sb.Append(m_Data.dCurrentTimes.ToString("N0"));
                }
                else
                {
                    sb.Append(m_Data.dCurrentTimes.ToString("N" + 2));
                }

                sb.Append("/");

                if (m_Data.dTargetTimes % 1 == 0)
                {
                    sb.Append(m_Data.dTargetTimes.ToString("N0"));
                }
                else
                {
                    sb.Append(m_Data.dTargetTimes.ToString("N" + 2));
                }

                sb.Append(")");
                missionName = sb.ToString();
            }
            else
            {
                missionName = m_Data.sMisstionName;
            }

            m_MissionName.SetLabelString("name", missionName);

            // The wrap check runs in a coroutine that waits one frame after the text is set before
            // reading the printed size.
            StartCoroutine(CheckMissionNameLabelLength());

        }

        private IEnumerator CheckMissionNameLabelLength()   
        {
            yield return null;

            var _Label = m_MissionName.FindLabel("name");
            
            if (_Label != null)
            {
                // Only the part above 22 is added: a printed height of 44 adds 22, and 30.6 adds 8
                // after truncation.
                if (_Label.printedSize.y > 22)
                {
                    SetToTwoLineTitleStytle((int)(_Label.printedSize.y - 22));
                }
            }

            yield return null;
        }

        /// <summary>
        /// Heights are increased from their current values, while the float object's position is
        /// set outright with x and z at zero. A second call therefore stacks more height but moves
        /// the object to the same spot for the same amount.
        /// </summary>
        private void SetToTwoLineTitleStytle(int _iFixPlus)
        {
            m_UiBg.height += _iFixPlus;
            m_UiNameBg.height += _iFixPlus;
            if (m_FillBarSp != null)
            {
                m_FillBarSp.height += _iFixPlus;
            }

            m_UiFloatObjTf.localPosition = new Vector3(0, -(float)_iFixPlus);
        }

        /// <summary>
        /// Only the can-collect and collected panels are toggled, so both are hidden for
        /// CAN_NOT_COLLECT. The collect button's enabled state is not touched.
        /// </summary>
        private void SetStatus(ActivityMissionItemData.Status _Status)
        {
            if (_Status == ActivityMissionItemData.Status.CAN_NOT_COLLECT)
            {
                m_CanCollectUiTf.gameObject.SetActive(false);
                m_CollectedUiTf.gameObject.SetActive(false);
            }
            else if (_Status == ActivityMissionItemData.Status.CAN_COLLECT)
            {
                m_CanCollectUiTf.gameObject.SetActive(true);
                m_CollectedUiTf.gameObject.SetActive(false);

            }
            else if (_Status == ActivityMissionItemData.Status.COLLECTED)
            {
                m_CollectedUiTf.gameObject.SetActive(true);
                m_CanCollectUiTf.gameObject.SetActive(false);
            }

        }

        private void SetActionBtn(ActivityMissionItemData _Data)
        {
            // The action button shows only for a mission that can't be collected yet and has a
            // non-empty action.
            if (_Data._Status == ActivityMissionItemData.Status.CAN_NOT_COLLECT)
            {
                if (string.IsNullOrEmpty(_Data.sAction) == false)
                {
                    m_ActionBtnTf.gameObject.SetActive(true);
                }
                else
                {
                    m_ActionBtnTf.gameObject.SetActive(false);
                }
            }
            else
            {
                m_ActionBtnTf.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Earlier reward objects are destroyed before the new ones are cloned. Unity's Destroy
        /// takes effect at the end of the frame, so old and new children share m_RewardCreateTf
        /// until then.
        /// </summary>
        private void CreateReward(ActivityMissionItemData _MissionData)
        {
            if (_MissionData == null)
            {
                return;
            }
            //Clear Original Reward
            if (m_RewardTfList != null)
            {
                for (int i = 0; i < m_RewardTfList.Count; i++)
                {
                    if (m_RewardTfList[i].m_RootTf != null)
                    {
                        Destroy(m_RewardTfList[i].m_RootTf.gameObject);
                    }
                }
                m_RewardTfList.Clear();
            }
            m_RewardTfList = new List<RewardTf>();


            RewardTf _RewardTf = null;
            Transform _TempTf = null;
            //Create New
            for (int i = 0; i < _MissionData.RewardItemList.Count; i++)
            {
                _RewardTf = null;
                // Only coin, gem, ticket and bag_item rewards get an entry; other types are
                // skipped, so the list can hold fewer entries than RewardItemList.
                if (_MissionData.RewardItemList[i].sRewardType == "coin")
                {
                    _TempTf = SetBagItemReward(_MissionData.RewardItemList[i]);
                    _RewardTf = new RewardTf(_TempTf, "coin");
                }
                else if (_MissionData.RewardItemList[i].sRewardType == "gem")
                {
                    _TempTf = SetBagItemReward(_MissionData.RewardItemList[i]);
                    _RewardTf = new RewardTf(_TempTf, "gem");
                }
                else if (_MissionData.RewardItemList[i].sRewardType == "ticket")
                {
                    _TempTf = SetBagItemReward(_MissionData.RewardItemList[i]);
                    _RewardTf = new RewardTf(_TempTf, "ticket");
                }
                else if (_MissionData.RewardItemList[i].sRewardType == "bag_item")
                {
                    _TempTf = SetBagItemReward(_MissionData.RewardItemList[i]);
                    _RewardTf = new RewardTf(_TempTf, "bag_item");
                }

                if (_RewardTf != null)
                {
                    m_RewardTfList.Add(_RewardTf);
                }
            }

            m_RewardGrid.enabled = true;

            // The scroll view is turned on only past four rewards and is not turned off here for
            // four or fewer.
            if (_MissionData.RewardItemList.Count > 4)
            {
                m_RewardScrollView.enabled = true;
            }
        }

        /// <summary>
        /// Hides the transform, waits until the end of the frame, then shows it again, so its
        /// OnDisable and OnEnable both run.
        /// </summary>
        private IEnumerator EnableItem(Transform _Tf)
        {
            _Tf.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            _Tf.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns null when there is no template or the clone lacks ItemObjCtrl. Coin, gem and
        /// ticket amounts are truncated to int, so 1500.9 becomes 1500; bag_item uses the item's
        /// static and dynamic data with the DoNothing click event.
        /// </summary>
        private Transform SetBagItemReward(ActivityMissionItemData.RewardData _Data)
        {
            if (m_BagItemGoTemp == null)
            {
                return null;
            }
            ItemObjCtrl itemObjCtrl = UnityEngine.GameObject.Instantiate(m_BagItemGoTemp, m_RewardCreateTf).GetComponent<ItemObjCtrl>();

            if (itemObjCtrl != null)
            {
                // Local scale, position and rotation are reset so the clone sits at the parent's
                // origin at unit size.
                itemObjCtrl.transform.localScale = Vector3.one;
                itemObjCtrl.transform.localPosition = Vector3.zero;
                itemObjCtrl.transform.localRotation = Quaternion.Euler(Vector3.zero);

                if (_Data.sRewardType == "bag_item")
                {
                    itemObjCtrl.SetItem(_Data.ItemInfo.m_StaticData, _Data.ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing, false, null, false);

                }
                else if (_Data.sRewardType == "coin")
                {
                    itemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)_Data.dValue);
                }
                else if (_Data.sRewardType == "gem")
                {
                    itemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)_Data.dValue);
                }
                else if (_Data.sRewardType == "ticket")
                {
                    itemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)_Data.dValue);
                }

                // The template must carry a BoxCollider, which is switched on for every clone.
                itemObjCtrl.GetComponent<BoxCollider>().enabled = true;

                return itemObjCtrl.transform;

            }
            return null;

        }

        //========================
        //=====To ScrollView
        //========================
        public void ResetStatus(int _iStatus)
        {
            // The int is cast straight to the enum, so it must match the enum's numeric values; a
            // value outside the three statuses leaves both panels as they were.
            SetStatus((ActivityMissionItemData.Status)_iStatus);
        }

        public void ClickCollectRewardBtn()
        {
            // Disabled before the listener check, so the button goes off even when no listener or
            // data is set.
            m_CollectBtn.isEnabled = false;

            if (OnClickCollectBtn != null && m_Data != null)
            {
                OnClickCollectBtn.Invoke(m_Data.sMissionID);
            }
        }

        public void ClickActionBtn()
        {
            if(OnClickActionBtn != null)
            {
                // Passes m_Data as is, which is null if no data was ever set.
                OnClickActionBtn.Invoke(m_Data);
            }
        }

        public List<RewardTf> GetRewardTfData()
        {
            return m_RewardTfList;
        }

        /// <summary>
        /// Pairs a cloned reward's root transform with its reward type; the root is null when no
        /// template was set.
        /// </summary>
        public class RewardTf
        {
            public Transform m_RootTf;
            public string m_sType = string.Empty;

            public RewardTf(Transform _Tf, string _sType)
            {
                m_RootTf = _Tf;
                m_sType = _sType;
            }
        }
    }
}
