/*
 * Drives one falling banknote in the pick game. PrepareMove starts a per-frame fall. A click
 * through PrepareSpinBanknote stops the fall and asks PickGameCtrl for the banknote's result. The
 * reward animations then show the value and hand any add-pick amount to the fly controller. A
 * banknote that reaches the bottom coin position, or whose BanknoteEnd is called, is removed
 * through PickGameCtrl.RemoveTargetBanknote.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G102_BanknoteCtrl : MonoBehaviour
    {
        [SerializeField] private G102_BanknoteFlyCtrl m_BanknoteFlyCtrl;
        [SerializeField] private Animator m_BanknoteAnima;
        [SerializeField] private Image m_BansknoteImage;
        [SerializeField] private Text m_PickValue;
        [SerializeField] private Text m_JinEValue;

        [SerializeField] private Sprite[] m_DownObjSprite;

        /// <summary>
        /// Passed to PrepareBanknoteDate on click so the pick controller knows which banknote was
        /// chosen.
        /// </summary>
        [System.NonSerialized] public int m_iCurrentBanknoteNumber;

        /// <summary>
        /// Set by SpinBanknote; BanknoteMove checks it each frame to end the fall without reaching
        /// the bottom.
        /// </summary>
        private bool m_bIsMoveStopped;

        /// <summary>
        /// One instance is reused for every frame of the fall.
        /// </summary>
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        public void ChangeDownObjSprite()
        {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
            // be picked.
            var iSpriteNum = UnityEngine.Random.Range(0, m_DownObjSprite.Length);
            m_BansknoteImage.sprite = m_DownObjSprite[iSpriteNum];
        }

        public void PrepareMove(float _moveSpeed)
        {
            m_BansknoteImage.gameObject.GetComponent<Button>().interactable = true;
            m_BanknoteAnima.Play("loop");
            StartCoroutine(BanknoteMove(_moveSpeed));
        }

        public void StopMove()
        {
            // Stops every coroutine on this component, which ends BanknoteMove without its bottom
            // check.
            StopAllCoroutines();
        }

        private IEnumerator BanknoteMove(float _moveSpeed)
        {
            m_bIsMoveStopped = false;
            var _newPos = transform.position;

            // Moves a fixed _moveSpeed per frame, not scaled by frame time: start y 10, bottom 5
            // and speed 2 step to 8, 6, 4, then the loop ends.
            while (transform.position.y >= SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3.y)
            {
                _newPos.y -= _moveSpeed;
                transform.position = _newPos;

                // The step is applied before this check, so a click still moves the note once
                // more.
                if (m_bIsMoveStopped == true)
                {
                    break;
                }
                
                yield return m_WaitForEndOfFrame;
            }

            // A clicked banknote that stopped above the bottom is kept here; only one at or below
            // it is removed.
            if (transform.position.y <= SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3.y)
            {
                G102_GameManager.Instance.PickGameCtrl.RemoveTargetBanknote(this);
            }
        }

        public void PrepareSpinBanknote()
        {
            // The shared flag lets only one banknote be processed at a time; a click while another
            // runs just re-enables this button.
            if (!G102_GameManager.Instance.PickGameCtrl.m_bBanknoteExecuting)
            {
                G102_GameManager.Instance.PickGameCtrl.m_bBanknoteExecuting = true;
                SpinBanknote();
            }
            else
            {
                m_BansknoteImage.GetComponent<Button>().interactable = true;
            }
        }

        public void SpinBanknote()
        {
            m_bIsMoveStopped = true;

            SlotAudioManager.Instance.PlayOnce("cg_click", null, true);

            G102_GameManager.Instance.PickGameCtrl.PrepareBanknoteDate(m_iCurrentBanknoteNumber);
        }

        public void ShowAddPickAnima(double _pickValue)
        {
            SlotAudioManager.Instance.PlayOnce("cg_235click", null, true);

            m_PickValue.text = "+" + _pickValue;
            // The fractional part is dropped; the fly controller adds this amount when its flight
            // completes.
            m_BanknoteFlyCtrl.m_iAddPickValue = (int)_pickValue;
            m_BanknoteAnima.Play("born_addpick");
        }

        public void ShowDoubleWinAnima()
        {
            SlotAudioManager.Instance.PlayOnce("cg_doublewin", null, true);
            m_BanknoteAnima.Play("born_doublewin");
        }

        public void ShowGetJinEAnima(double _JinEValue)
        {
            SlotAudioManager.Instance.PlayOnce("cg_jinE", null, true);

            m_BanknoteAnima.Play("born_jinE");

            m_JinEValue.text = G102_GameManager.Instance.ScoreAbbr(_JinEValue, 1);
        }

        public void BanknoteEnd()
        {
            G102_GameManager.Instance.PickGameCtrl.RemoveTargetBanknote(this);
        }
    }
}
