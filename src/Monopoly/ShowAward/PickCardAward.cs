/*
 * Runs a two-card pick: the player chooses the left or right card, the chosen card reveals the
 * real award and the other card peeks at a decoy. ShowPickCardWindow stores both awards, opens the
 * window and starts a one-second countdown that picks the left card by itself at zero. Pick stops
 * the countdown, locks both cards, fills each side with an award and starts WaitForCloseWindow,
 * which grants the real award, closes the window and ends the round through MonopolyCtrl. Start
 * must have created both item slots before the window is shown, and ResetUI stops both coroutines
 * and returns the cards to their loop animation.
 */
using DG.Tweening;
using Monopoly.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Items;

namespace Monopoly.ShowAward
{
    public class PickCardAward : MonoBehaviour
    {
        /// <summary>
        /// Seconds the player has to pick. The tip shows each whole value from this down to 1, one
        /// per second, then 0.
        /// </summary>
        public int m_iCountDownTime = 10;
        /// <summary>
        /// Seconds both cards stay revealed before the real award is granted and the window closes.
        /// </summary>
        public float m_fWaitForCloseWindowTime = 5.0f;

        public MultLangBehaviour m_TipMLB;
        public TweenScale m_RootTS;

        public Animator m_CardLAnimator;
        public Animator m_CardRAnimator;

        public BoxCollider m_CardLCollider;
        public BoxCollider m_CardRCollider;

        public Transform m_ItemLTransPos;
        public Transform m_ItemRTransPos;


        public GameObject m_GiftSaleL;
        public GameObject m_GiftSaleR;


        /// <summary>
        /// Format template read from the tip label in Awake, before the countdown overwrites that
        /// label's text. Its first placeholder receives the remaining seconds.
        /// </summary>
        private string m_TipStr = string.Empty;
        /// <summary>
        /// The award the player actually receives, shown on whichever card is picked.
        /// </summary>
        private AwardInfo m_RealAward;
        /// <summary>
        /// Decoy award only displayed on the card not picked; it is not passed to the grant call.
        /// </summary>
        private AwardInfo m_FakeAward;
        private int m_CurrentCDTime = 0;
        private Coroutine m_CDCoroutine = null;
        private Coroutine m_WaitForCloseCoroutine = null;
        /// <summary>
        /// Remembers the picked side so WaitForCloseWindow grants the reward from that card's item
        /// slot.
        /// </summary>
        private bool m_bIsPickLeft = false;

        private ItemObjCtrl m_ItemObjL = null;
        private ItemObjCtrl m_ItemObjR = null;


        /// <summary>
        /// Builds the real award from the "chance_reward" object and the decoy from
        /// "other_chance_reward", both parsed as IN_SPACE awards, then opens the window.
        /// </summary>
        public void UITesting_ShowPickCardWindow(JSON _jsonData)
        {
            AwardInfo _realAwardInfo = new AwardInfo();
            JSON _realJSON = _jsonData.ToJSON("chance_reward");
            _realAwardInfo.JsonToPassStartAwardInfoParser(_realJSON, AwardInfo.TaskType.IN_SPACE);

            AwardInfo _fakeAwardInfo = new AwardInfo();
            JSON _fakeJSON = _jsonData.ToJSON("other_chance_reward");
            _fakeAwardInfo.JsonToPassStartAwardInfoParser(_fakeJSON, AwardInfo.TaskType.IN_SPACE);

            ShowPickCardWindow(_realAwardInfo, _fakeAwardInfo);
        }

        // Use this for initialization
        void Awake()
        {
            m_TipStr = m_TipMLB.FindLabel("Tip").text;
        }


        private void Start()
        {
            // Each side gets its own instance of the bundle's "Item" prefab, parented to that
            // side's anchor with its local transform reset.
            if (m_ItemObjL == null)
            {
                GameObject itemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (itemObj != null)
                {
                    m_ItemObjL = GameObject.Instantiate(itemObj, m_ItemLTransPos).GetComponent<ItemObjCtrl>();
                    if (m_ItemObjL != null)
                    {
                        m_ItemObjL.gameObject.SetActive(true);
                        m_ItemObjL.transform.localScale = Vector3.one;
                        m_ItemObjL.transform.localPosition = Vector3.zero;
                        m_ItemObjL.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                }
            }

            if (m_ItemObjR == null)
            {
                GameObject itemObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (itemObj != null)
                {
                    m_ItemObjR = GameObject.Instantiate(itemObj, m_ItemRTransPos).GetComponent<ItemObjCtrl>();
                    if (m_ItemObjR != null)
                    {
                        m_ItemObjR.gameObject.SetActive(true);
                        m_ItemObjR.transform.localScale = Vector3.one;
                        m_ItemObjR.transform.localPosition = Vector3.zero;
                        m_ItemObjR.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                }
            }
        }

        public void ResetUI()
        {
            // Collapsing the root scale hides the window until PlayForward scales it up again.
            m_RootTS.transform.localScale = Vector3.zero;

            if (m_CDCoroutine != null)
            {
                StopCoroutine(m_CDCoroutine);
            }
            if (m_WaitForCloseCoroutine != null)
            {
                StopCoroutine(m_WaitForCloseCoroutine);
            }

            // Restarts the idle "Loop" state from time 0 on the base layer so no open or peek pose
            // is left over.
            m_CardLAnimator.Play("Loop", -1, 0.0f);
            m_CardRAnimator.Play("Loop", -1, 0.0f);
        }



        public void ShowPickCardWindow(AwardInfo _real, AwardInfo _fake)
        {
            m_RealAward = _real;
            m_FakeAward = _fake;
            m_RootTS.PlayForward();

            // Both sale markers start hidden; SetItemObj shows one only for a SALE award.
            m_GiftSaleL.SetActive(false);
            m_GiftSaleR.SetActive(false);

            // The colliders are enabled so the cards can be clicked. Pick disables them again,
            // which blocks a second pick.
            m_CardLCollider.enabled = true;
            m_CardRCollider.enabled = true;

            m_ItemObjL.ResetItem();
            m_ItemObjR.ResetItem();

            // The countdown is reset each time the window opens, so it starts from
            // m_iCountDownTime every time.
            m_CurrentCDTime = m_iCountDownTime;
            m_TipMLB.gameObject.SetActive(true);
            m_CDCoroutine = StartCoroutine(CountDownTimer());
        }

        private IEnumerator CountDownTimer()
        {
            // With the default of 10 the tip shows 10, 9, ... 1, each for one second. A value of 0
            // or less skips straight to the automatic pick.
            while (m_CurrentCDTime > 0)
            {
                m_TipMLB.FindLabel("Tip").text = string.Format(m_TipStr, m_CurrentCDTime);
                yield return new WaitForSeconds(1.0f);
                m_CurrentCDTime--;
            }

            m_TipMLB.FindLabel("Tip").text = string.Format(m_TipStr, 0);
            // Timing out picks the left card, so the real award lands on the left.
            Pick(m_CardLCollider.gameObject);
        }

        public void Pick(GameObject _card)
        {
            // Stops the countdown so a player pick is not followed by the automatic one.
            if (m_CDCoroutine != null)
            {
                StopCoroutine(m_CDCoroutine);
            }

            m_TipMLB.gameObject.SetActive(false);
            m_CardLCollider.enabled = false;
            m_CardRCollider.enabled = false;

            MonopolyCtrl.Instance.m_AudioCtrl.PlaySound("PickCard", true, false);

            // The side is chosen by the GameObject name. The real award goes to the picked card
            // and the decoy to the other. A name other than "CardL" or "CardR" reveals nothing but
            // still starts the close timer with the previous side setting.
            if (_card.name == "CardL")
            {
                m_bIsPickLeft = true;
                m_CardLAnimator.SetTrigger("Open");
                m_CardRAnimator.SetTrigger("Peek");
                SetItemObj(m_ItemObjL, m_GiftSaleL, m_RealAward);
                SetItemObj(m_ItemObjR, m_GiftSaleR, m_FakeAward);
            }
            else if (_card.name == "CardR")
            {
                m_bIsPickLeft = false;
                m_CardLAnimator.SetTrigger("Peek");
                m_CardRAnimator.SetTrigger("Open");
                SetItemObj(m_ItemObjL, m_GiftSaleL, m_FakeAward);
                SetItemObj(m_ItemObjR, m_GiftSaleR, m_RealAward);
            }

            // Any earlier close timer is stopped, so a pick leaves only one grant and one
            // end-of-round call pending.
            if (m_WaitForCloseCoroutine != null)
            {
                StopCoroutine(m_WaitForCloseCoroutine);
            }
            m_WaitForCloseCoroutine = StartCoroutine(WaitForCloseWindow());
        }

        private void SetItemObj(ItemObjCtrl _targetItemObj, GameObject _targetGiftSaleGO, AwardInfo _targetAwardInfo)
        {
            // ITEM, COIN, GEM and TICKET enable the item slot and hide the sale marker. SALE does
            // the reverse, and any other type leaves both as they were.
            switch (_targetAwardInfo.awardType)
            {
                case AwardInfo.AwardType.ITEM:
                    _targetItemObj.gameObject.SetActive(true);
                    _targetGiftSaleGO.SetActive(false);
                    _targetItemObj.SetItem(_targetAwardInfo.itemInfo.m_StaticData, _targetAwardInfo.itemInfo.m_DynamicData);
                    break;

                case AwardInfo.AwardType.COIN:
                    _targetItemObj.gameObject.SetActive(true);
                    _targetGiftSaleGO.SetActive(false);
                    _targetItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)_targetAwardInfo.value);
                    break;

                case AwardInfo.AwardType.GEM:
                    _targetItemObj.gameObject.SetActive(true);
                    _targetGiftSaleGO.SetActive(false);
                    _targetItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)_targetAwardInfo.value);
                    break;

                case AwardInfo.AwardType.TICKET:
                    _targetItemObj.gameObject.SetActive(true);
                    _targetGiftSaleGO.SetActive(false);
                    _targetItemObj.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)_targetAwardInfo.value);
                    break;

                case AwardInfo.AwardType.SALE:
                    _targetItemObj.gameObject.SetActive(false);
                    _targetGiftSaleGO.SetActive(true);
                    break;

                default:
                    break;
            }
        }

        private IEnumerator WaitForCloseWindow()
        {
            //WaitFor UI Pop Up and Show Time
            yield return new WaitForSeconds(m_fWaitForCloseWindowTime);

            Transform m_targetTrans;
            // The grant starts from the picked side's item slot.
            if (m_bIsPickLeft)
            {
                m_targetTrans = m_ItemObjL.transform;
            }
            else
            {
                m_targetTrans = m_ItemObjR.transform;
            }

            MonopolyCtrl.Instance.GetRewardAndUpdateUserData(m_RealAward, m_targetTrans);

            m_RootTS.PlayReverse();
            // Waits for the closing tween to finish before resetting the cards and ending the
            // round, so the reset is not seen.
            yield return new WaitForSeconds(m_RootTS.duration);
            m_CardLAnimator.SetTrigger("Reset");
            m_CardRAnimator.SetTrigger("Reset");
            MonopolyCtrl.Instance.CallEndOfTheRound();
        }

    }
}
