/*
 * Shows the win board for one jackpot prize tier, can then slide in a bonus board, and closes
 * either on its own or by click. Set must run before Show, because Show and ShowBonusBoard read
 * the stored amounts into the labels. Show waits 2.5 s. If the bonus is above zero, ShowBonusBoard
 * moves the boards root up and then calls OnStartToWaitForHide; otherwise OnStartToWaitForHide
 * runs at once. That method schedules Hide and enables the click collider. OnCloseClicked can run
 * Hide early. Every delayed step is a tween tagged with a string id, so OnDestroy and
 * OnCloseClicked can find and kill it.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G54_JackpotBoard : MonoBehaviour
    {
        /// <summary>
        /// Raised when the board, plus the bonus board if there is one, is fully shown and the hide
        /// countdown starts.
        /// </summary>
        public System.Action Event_ShowBoardFinished;
        /// <summary>
        /// Raised as the first step of Hide, before the fade-out starts.
        /// </summary>
        public System.Action Event_HideStart;

        [SerializeField] private UIPanel m_BoardPanel = null;
        [SerializeField] private GameObject m_JackpotBoardsRoot = null;
        [SerializeField] private BoxCollider m_ClickCollider = null;
        /// <summary>
        /// Indexed by prize index, like the label array and the material array; Reset loops over it
        /// up to the label array's length.
        /// </summary>
        [SerializeField] private GameObject[] m_JackpotAwardRootAry = null;
        [SerializeField] private UILabel[] m_JackpotAwardLabelAry = null;

        [Header("Bonus Board")]
        [SerializeField] private GameObject m_BonusBoard = null;
        [SerializeField] private UILabel m_BonusLabel = null;


        [Header("Mesh Scroll")]
        [SerializeField] private Animation m_ScrollAnimation = null;
        [SerializeField] private SkinnedMeshRenderer m_SkinnedRenderer = null;
        [SerializeField] private Material[] m_BoardMaterialAry = null;

        #region Members
        /// <summary>
        /// These ids connect each scheduled tween to the code that kills it; changing one string
        /// here changes both ends together.
        /// </summary>
        private const string c_HideTweenKey = "HideTweenKey";
        private const string c_ShowBonusTweenKey = "ShowBonusTweenKey";
        private const string c_WaitForHideTweenKey = "WaitForHideTweenKey";
        private const string c_WaitForClickTweenKey = "WaitForClickTweenKey";

        private int m_PrizeCount = 0;

        private long m_JackpotAward = 0;
        private long m_BonusAward = 0;
        #endregion

        #region Public
        private void Awake()
        {
            // The prize count comes from the label array, so the root array must be at least this
            // long or Reset throws.
            m_PrizeCount = m_JackpotAwardLabelAry.Length;
        }

        private void OnDestroy()
        {
            // A tween still running after destroy would call back into destroyed objects; only the
            // ones still active are killed.
            if (DOTween.IsTweening(c_HideTweenKey))
            {
                DOTween.Kill(c_HideTweenKey);
            }
            if (DOTween.IsTweening(c_ShowBonusTweenKey))
            {
                DOTween.Kill(c_ShowBonusTweenKey);
            }
            if (DOTween.IsTweening(c_WaitForHideTweenKey))
            {
                DOTween.Kill(c_WaitForHideTweenKey);
            }
            if (DOTween.IsTweening(c_WaitForClickTweenKey))
            {
                DOTween.Kill(c_WaitForClickTweenKey);
            }
        }

        public void Reset()
        {
            for(int i = 0; i < m_PrizeCount; i++)
            {
                m_JackpotAwardRootAry[i].SetActive(false);
            }
            // Parks the boards root at y = -70; ShowBonusBoard later tweens it to y = 0, a 70-unit
            // rise.
            m_JackpotBoardsRoot.transform.localPosition = new Vector3(0, -70.0f);
            m_JackpotBoardsRoot.SetActive(false);
            m_BonusBoard.SetActive(false);

            // The close click stays off until OnStartToWaitForHide enables it after 1 s.
            m_ClickCollider.enabled = false;
        }

        public void Hide()
        {
            if (Event_HideStart != null)
            {
                Event_HideStart();
            }

            // play scroll board disappear anim
            m_ScrollAnimation.CrossFade("scroll_disappear", 0.05f);

            // deactive board
            DOVirtual.Float(1.0f, 0.01f, 0.52f, a =>
            {
                m_BoardPanel.alpha = a;
            }).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                // Alpha goes back to 1 only after the root is hidden, so the next Show starts
                // fully opaque.
                m_JackpotBoardsRoot.gameObject.SetActive(false);
                m_BoardPanel.alpha = 1;
            }).SetId(c_HideTweenKey);

            
        }


        public void Show(int PrizeIndex)
        {
            m_JackpotBoardsRoot.SetActive(true);
            // PrizeIndex selects the root, the label and the material; a value outside any of
            // those arrays throws.
            m_JackpotAwardRootAry[PrizeIndex].SetActive(true);
            // "N0" adds group separators and drops decimals; in an en-US culture, 1234567 becomes
            // "1,234,567".
            m_JackpotAwardLabelAry[PrizeIndex].text = m_JackpotAward.ToString("N0");

            m_SkinnedRenderer.materials[0] = m_BoardMaterialAry[PrizeIndex];
            m_SkinnedRenderer.GetComponent<UIUnityRenderer>().material = m_BoardMaterialAry[PrizeIndex];


            System.Action showBonus = () =>
            {
                if (m_BonusAward > 0)
                {
                    ShowBonusBoard();
                }
                else
                {
                    OnStartToWaitForHide();
                }
            };

            // After 2.5 s the board branches on the bonus amount stored by Set. This tween shares
            // its id with the bonus move tween.
            DOVirtual.DelayedCall(2.5f, () => showBonus())
                .SetId(c_ShowBonusTweenKey);

            
        }

        #endregion

        #region Internal Functions
        private void ShowBonusBoard()
        {
            m_BonusLabel.text = m_BonusAward.ToString("N0");

            // Moves the root to y = 0 over 0.5 s. InBack eases in with a small pull back before
            // the move.
            m_JackpotBoardsRoot.transform.DOLocalMoveY(0, 0.5f, false)
                .SetEase(Ease.InBack).OnComplete(() => 
                {
                    m_BonusBoard.SetActive(true);
                    OnStartToWaitForHide();
                }).SetId(c_ShowBonusTweenKey);
        }
        #endregion

        #region Events
        /// <summary>
        /// Stores the amounts for Show. A bonus of zero or less skips the bonus board.
        /// </summary>
        public void Set(long JPAward, long BonusAward)
        {
            m_JackpotAward = JPAward;
            m_BonusAward = BonusAward;
        }

        /// <summary>
        /// Starts a 5 s auto-hide and enables the close click after 1 s. A bonus round reaches
        /// this from ShowBonusBoard once the bonus board is shown.
        /// </summary>
        public void OnStartToWaitForHide()
        {
            if (Event_ShowBoardFinished != null)
            {
                Event_ShowBoardFinished();
            }

            // Wait for 5 second
            DOVirtual.DelayedCall(5.0f, () =>
            {
                // The third argument makes this 5 s hide timer ignore Time.timeScale. The 1 s
                // click timer below uses scaled time.
                Hide();
            }, true).SetId(c_WaitForHideTweenKey);
            DOVirtual.DelayedCall(1.0f, () =>
            {
                m_ClickCollider.enabled = true;                
            }, false).SetId(c_WaitForClickTweenKey);
        }

        public void OnCloseClicked()
        {
            // Acts only while the auto-hide is still pending, so a click before the wait starts,
            // or after the hide has already fired, does nothing and Hide never runs twice.
            if (DOTween.IsTweening(c_WaitForHideTweenKey))
            {
                DOTween.Kill(c_WaitForHideTweenKey);

                Hide();
            }
        }
        #endregion
    }

}
