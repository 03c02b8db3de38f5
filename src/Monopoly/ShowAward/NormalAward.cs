/*
 * Presents one award in one of two pop-up panels: a coin panel whose number counts up, and an item
 * panel showing the award's icon and title. Start fills the item slot with an instance of the
 * bundle's "Item" prefab, and ResetUI collapses both panels to zero scale. Each of the two
 * coroutines opens a panel, waits, hands the award to MonopolyCtrl for granting, then closes the
 * panel. The coroutines run only when the caller starts them with StartCoroutine.
 */
using DG.Tweening;
using Monopoly.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Items;


namespace Monopoly.ShowAward
{
    public class NormalAward : MonoBehaviour
    {
        /// <summary>
        /// Seconds each panel stays fully shown. The item panel waits only this long; the coin
        /// panel adds it after its tween and count-up times.
        /// </summary>
        public float m_fPopUpCoinAwardStayTime;
        public float m_fPopUpItemAwardStayTime;

        public NumberAnimationCurve m_CoinAwardNumberAnimationCurve;
        public TweenScale m_CoinAwardTweenScale;
        public Transform m_CoinIcon;
        public UILabel m_ItemAwardLabel;
        public TweenScale m_ItemAwardTweenScale;
        public Transform m_ItemTrans;
        private ItemObjCtrl m_ItemObj = null;

        // Use this for initialization
        void Start()
        {
            if (m_ItemObj == null)
            {
                GameObject itemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (itemObj != null)
                {
                    // The slot is created once. The instance is parented to m_ItemTrans and its
                    // local transform is reset, so it fills the slot whatever the prefab's own
                    // values are.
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
        }

        public void ResetUI()
        {
            m_CoinAwardTweenScale.transform.localScale = Vector3.zero;
            m_ItemAwardTweenScale.transform.localScale = Vector3.zero;
        }

        public IEnumerator ShowAwardValue(AwardInfo _awardInfo)
        {
            //Once Open Start Show Animation
            m_CoinAwardTweenScale.PlayForward();
            // Counts the label from 0 up to the award value while the scale-up tween plays.
            m_CoinAwardNumberAnimationCurve.Play(0, _awardInfo.value);

            //WaitFor UI Pop Up and Show Time
            float _fTotalTimeBetweenPopUp = m_CoinAwardTweenScale.duration + m_CoinAwardNumberAnimationCurve.m_fAnimationTime;
            // Waits for the scale tween, the count-up and the stay time in sequence; for example
            // 0.3 + 1.0 + 2.0 gives 3.3 seconds before the reward is granted.
            yield return new WaitForSeconds(_fTotalTimeBetweenPopUp + m_fPopUpCoinAwardStayTime);

            //UI Close Animation
            MonopolyCtrl.Instance.GetRewardAndUpdateUserData(_awardInfo, m_CoinIcon);
            // The reward is granted with the coin icon as its on-screen source before the panel
            // shrinks back.
            m_CoinAwardTweenScale.PlayReverse();
        }

        public IEnumerator ShowAwardWindow(AwardInfo _awardInfo)
        {
            if (m_ItemObj == null)
            {
                yield return null;
            }


            //Once Open Start Show Animation
            m_ItemAwardTweenScale.PlayForward();

            // Award types not listed here, such as SALE or JACKPOT, leave the item slot showing
            // whatever it held before.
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
            }
            // Reads the item's static data for every award type, so itemInfo must be set here.
            m_ItemAwardLabel.text = _awardInfo.itemInfo.m_StaticData.Title;

            //WaitFor UI Pop Up and Show Time
            yield return new WaitForSeconds(m_fPopUpItemAwardStayTime);

            //UI Close Animation
            MonopolyCtrl.Instance.GetRewardAndUpdateUserData(_awardInfo, m_ItemObj.transform);
            m_ItemAwardTweenScale.PlayReverse();
        }
    }
}
