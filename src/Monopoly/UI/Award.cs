/*
 * Shows one pass-start task reward: a "FinishRound" label with the required round count, an item
 * icon in m_ItemTrans, and a completion hint driven by an alpha tween. InitPassStartAward stores
 * the award and refreshes the label and the icon, and CollectAward hands the stored award to
 * MonopolyCtrl for granting. SwitchToNextTask animates the change to the following award by
 * sliding the panel down while a temporary copy keeps showing the old one.
 */
using System.Collections;
using System.Collections.Generic;
using Items;
using UnityEngine;

namespace Monopoly.UI
{
    public class Award : MonoBehaviour
    {
        public MultLangBehaviour m_PassStartTimesMLB;
        public Transform m_ItemTrans;
        public TweenAlpha m_CompleteTA;
        public AnimationCurve m_nextTaskChangeAnimaCurve;

        /// <summary>
        /// Format template cached in Awake. InitPassStartAward replaces the label text with the
        /// formatted result, so the template must be read before the first call.
        /// </summary>
        private string m_PassStartTimesStr = string.Empty;
        private AwardInfo m_AwardInfo;
        private GameObject m_TransitionTempGO = null;
        private ItemObjCtrl m_ItemObj = null;


        public void UITesting_InitPassStart(JSON _data)
        {
            AwardInfo _tempAwardInfo = new AwardInfo();
            _tempAwardInfo.JsonToPassStartAwardInfoParser(_data, AwardInfo.TaskType.PASS_START);
            InitPassStartAward(_tempAwardInfo);
        }

        public void UITesting_SwitchToNextTask(JSON _data)
        {
            AwardInfo _tempAwardInfo = new AwardInfo();
            _tempAwardInfo.JsonToPassStartAwardInfoParser(_data, AwardInfo.TaskType.PASS_START);
            SwitchToNextTask(_tempAwardInfo);
        }

        public void Awake()
        {
            // The hint tween stays disabled until SetHintActive(true) starts it.
            m_CompleteTA.enabled = false;
            if (m_PassStartTimesMLB != null)
            {
                m_PassStartTimesStr = m_PassStartTimesMLB.FindLabel("FinishRound").text;
            }
        }

        public void ResetUI()
        {
            m_CompleteTA.enabled = false;
        }

        public void InitPassStartAward(AwardInfo _awardInfo)
        {
            m_AwardInfo = _awardInfo;

            if (m_PassStartTimesMLB != null)
            {
                // The template's first placeholder receives targetTimes, which AwardInfo sets to 1
                // when the data has no round.
                m_PassStartTimesMLB.FindLabel("FinishRound").text = string.Format(m_PassStartTimesStr, _awardInfo.targetTimes);
            }

            // The item slot is created on the first call only and reused for every later award.
            if (m_ItemObj == null)
            {
                GameObject itemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (itemObj != null)
                {
                    m_ItemObj = GameObject.Instantiate(itemObj, m_ItemTrans).GetComponent<ItemObjCtrl>();
                    if (m_ItemObj != null)
                    {
                        m_ItemObj.gameObject.SetActive(true);
                        m_ItemObj.transform.localScale = Vector3.one;
                        m_ItemObj.transform.localPosition = Vector3.zero;
                        m_ItemObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                }
            }

            ShowItemIcon(_awardInfo);
        }

        public void CollectAward()
        {
            // Needs InitPassStartAward to have run, so that m_AwardInfo and the item slot exist.
            MonopolyCtrl.Instance.GetRewardAndUpdateUserData(m_AwardInfo, m_ItemObj.transform);
        }

        public AwardInfo GetAwardInfo()
        {
            return m_AwardInfo;
        }

        public void SetHintActive(bool _isActive)
        {
            if (m_CompleteTA != null)
            {
                if (_isActive)
                {
                    m_CompleteTA.enabled = true;
                    // Rewinding before PlayForward restarts the fade-in even if the hint was
                    // already shown.
                    m_CompleteTA.ResetToBeginning();
                    m_CompleteTA.PlayForward();
                }
                else
                {
                    m_CompleteTA.ResetToBeginning(false);
                    // Sets the sprite fully transparent so the hint vanishes at once instead of
                    // freezing wherever the tween stopped. This expects a UISprite on the tween's
                    // object.
                    m_CompleteTA.GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
                    m_CompleteTA.enabled = false;
                }
            }
        }

        public void SwitchToNextTask(AwardInfo _nextAward)
        {
            //(從y=0 - y=115)
            Vector3 _pos = this.gameObject.transform.localPosition;
            // Raises the panel by 115 so the copy below can sit at its old position.
            _pos.y = 115.0f;
            this.gameObject.transform.localPosition = _pos;

            //翻面的獎金
            Award m_TransitionTemp = GameObject.Instantiate(this);
            // The copy keeps showing the old award. As a child offset by -115 it undoes the raise,
            // and it moves with the panel during the slide.
            m_TransitionTemp.InitPassStartAward(m_AwardInfo);
            m_TransitionTemp.transform.parent = this.transform;
            m_TransitionTemp.transform.localPosition = new Vector3(0.0f, -115.0f, 0.0f);
            m_TransitionTemp.transform.localScale = Vector3.one;
            m_TransitionTemp.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_TransitionTemp.name = "_temp";
            m_TransitionTempGO = m_TransitionTemp.gameObject;

            //獎金換成下一個
            m_AwardInfo = _nextAward;
            // The panel itself now shows the next award while still raised at 115.
            InitPassStartAward(m_AwardInfo);

            StartCoroutine(TransitionToNextTask());
        }

        private IEnumerator TransitionToNextTask()
        {
            float _duration = 1.0f;
            float _curTime = 0.0f;

            // Holds for 1.5 seconds before the slide so the old award stays visible.
            yield return new WaitForSeconds(1.5f);
            while (_curTime < _duration)
            {
                _curTime += Time.deltaTime;
                // The curve is sampled at elapsed seconds from about 0 to 1, and its output lerps
                // y from 115 to 0; a curve value of 0.5 places the panel at 57.5.
                float _value = m_nextTaskChangeAnimaCurve.Evaluate(_curTime);
                float _y = Mathf.Lerp(115.0f, 0.0f, _value);
                Vector3 _pos = this.gameObject.transform.localPosition;
                _pos.y = _y;
                this.gameObject.transform.localPosition = _pos;

                yield return new WaitForEndOfFrame();
            }

            //final frame
            Vector3 finalPos = this.gameObject.transform.localPosition;
            // Snaps to exactly 0, because the last frame's elapsed time can overshoot the duration
            // and the curve may not end at 1.
            finalPos.y = 0.0f;
            this.gameObject.transform.localPosition = finalPos;

            // Destroying the copy after the slide removes the old award's image.
            GameObject.Destroy(m_TransitionTempGO);
        }

        private void ShowItemIcon(AwardInfo _awardInfo)
        {
            // Returns without drawing when the item slot could not be created.
            if (m_ItemObj == null)
            {
                return;
            }


            // Only ITEM, COIN, GEM and TICKET change the icon; other types leave the previous one.
            switch (_awardInfo.awardType)
            {
                case AwardInfo.AwardType.ITEM:
                    m_ItemObj.SetItem(_awardInfo.itemInfo.m_StaticData, _awardInfo.itemInfo.m_DynamicData);
                    break;

                case AwardInfo.AwardType.COIN:
                    m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)_awardInfo.value);
                    break;

                case AwardInfo.AwardType.GEM:
                    m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)_awardInfo.value);
                    break;

                case AwardInfo.AwardType.TICKET:
                    m_ItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)_awardInfo.value);
                    break;

                default:
                    break;

            }
        }
    }
}
