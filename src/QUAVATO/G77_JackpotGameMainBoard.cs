/*
 * Runs a jackpot pick board: a clicked item locks input until its result arrives, and the board
 * counts how often each prize index has been revealed. A second reveal of the same prize starts a
 * prewin animation, and a winning reveal starts a win animation that the other matching items then
 * join. Init must run first, because it sizes the prize counter from the serialized items and
 * subscribes to each item's click and dark-finished events. Win-time handlers are attached to an
 * item only when its result calls for them, and they detach themselves when they fire.
 * ShowDarkItem ends a round, and its completion event fires once per round.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_JackpotGameMainBoard : MonoBehaviour
    {
        [SerializeField] G77_JackpotIcon[] m_ItemAry;

        public System.Action<int> Event_ClickItem;

        public System.Action Event_ShowWinPrizeComplete;

        public System.Action Event_ShowDarkItemsComplete;

        public CanvasGroup JPMainAlphaCtrl;

        private int m_ItemIndex = -1;
        private int m_ItemCount;

        private bool m_IsCanTouch;
        private bool m_IsNeedShowWinner;
        private bool m_IsShowDarkFinished;
        private int[] m_JackpotPrizeAry;

        /// <summary>
        /// Hiding moves local x far away instead of deactivating the object; the two-argument
        /// Vector3 keeps y and sets z to 0.
        /// </summary>
        private const float c_BoardHideX = 100000;

        #region Public Methods

        private void OnDestroy()
        {
            // m_ItemCount stays 0 until Init runs, so without Init nothing is unsubscribed.
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].Event_ClickItem -= OnClickItem;
                m_ItemAry[i].Event_ShowWinTime -= OnShowWinTime;
                m_ItemAry[i].Event_ShowDarkFinished -= OnShowDarkFinished;
            }
        }

        public void Init()
        {
            m_ItemIndex = -1;
            m_IsNeedShowWinner = false;
            m_ItemCount = m_ItemAry.Length;
            m_JackpotPrizeAry = new int[m_ItemCount];
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].Init(i);
                m_ItemAry[i].Event_ClickItem += OnClickItem;
                m_ItemAry[i].Event_ShowDarkFinished += OnShowDarkFinished;
            }
        }

        public void HideBoard()
        {
            m_ItemIndex = -1;
            m_IsNeedShowWinner = false;
            transform.localPosition = new Vector3(c_BoardHideX, transform.localPosition.y);
            m_IsCanTouch = false;
        }

        public void ShowBoard()
        {
            transform.localPosition = new Vector3(0, transform.localPosition.y);
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].NormalMode();
                // Prize counters restart at zero each round, and both ItemResult and Recovery add
                // to them.
                m_JackpotPrizeAry[i] = 0;
            }

            m_IsCanTouch = true;
        }

        /// <summary>
        /// ResultAry[i] holds the prize index shown by item i, or -1 if unopened, so it must be no
        /// longer than the item array. Counting runs in a separate first pass so every item sees
        /// the final total: {2,-1,2} counts prize 2 twice, and items 0 and 2 both recover with the
        /// prewin flag true.
        /// </summary>
        public void Recovery(int[] ResultAry)
        {
            int ResultCount = ResultAry.Length;
            for (int i = 0; i < ResultCount; i++)
            {
                int ResultIndex = ResultAry[i];
                if (ResultIndex > -1)
                {
                    m_JackpotPrizeAry[ResultIndex]++;
                }
            }

            for (int i = 0; i < ResultCount; i++)
            {
                int ResultIndex = ResultAry[i];
                if (ResultIndex > -1)
                {
                    m_ItemAry[i].RecoveryMode(ResultIndex, m_JackpotPrizeAry[ResultIndex] == 2);
                }
            }
        }

        public void ResetIcons()
        {
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].ResetMode();
            }
        }

        public void ItemClicked(int ItemIndex)
        {
            if (m_IsCanTouch)
            {
                // Touch is disabled before the event is raised, so further clicks are ignored
                // until ItemResult re-enables it.
                m_IsCanTouch = false;
                m_ItemAry[ItemIndex].Select();
                m_ItemIndex = ItemIndex;
                PlaySelectAudio();

                // After a winning result the click still selects the item and plays audio, but it
                // is not reported.
                if (!m_IsNeedShowWinner && Event_ClickItem != null)
                {
                    Event_ClickItem(ItemIndex);
                }
            }
        }

        public void ItemResult(int ItemIndex, int ResultIndex, bool IsNeedShowWinner = false)
        {
            m_IsNeedShowWinner = IsNeedShowWinner;
            m_IsCanTouch = true;
            m_ItemAry[ItemIndex].OpenMode((int) ResultIndex);
            // The check below compares exactly to 2, so only the second reveal of a prize turns on
            // prewin. For example, a third reveal without a winner flag gets no prewin.
            m_JackpotPrizeAry[ResultIndex]++;
            if (IsNeedShowWinner)
            {
                m_ItemAry[ItemIndex].SetWinResult();
                // The spread to the other matching items waits for this item's own win-time event.
                m_ItemAry[ItemIndex].Event_ShowWinTime += OnShowWinTime;
            }
            else
            {
                bool IsPrewin = m_JackpotPrizeAry[ResultIndex] == 2;
                if (IsPrewin)
 
                {
                    m_ItemAry[ItemIndex].PrewinMode();
                    m_ItemAry[ItemIndex].Event_ShowWinTime += OnShowPrewinTime;
                }
            }
            m_ItemIndex = -1;
        }

        private void ShowPrewinItem(int LastestItemIndex, int ResultIndex)
        {
            for (int i = 0; i < m_ItemCount; i++)
            {
                if (LastestItemIndex == i)
                {
                    continue;
                }

                bool IsSameResult = m_ItemAry[i].GetPrizeIndex == ResultIndex;
                if (IsSameResult && !m_ItemAry[i].CheckIsWinAnima)
                {
                    // Matching items join the prewin at the clicked item's normalized animation
                    // time so they play in step; items already in a win animation are skipped.
                    m_ItemAry[i].PrewinMode(m_ItemAry[LastestItemIndex].GetWinAnimNormalizedTime());
                }
            }
        }

        private void ShowWinItem(int LastestItemIndex, int ResultIndex)
        {
            for (int i = 0; i < m_ItemCount; i++)
            {
                if (LastestItemIndex == i)
                {
                    continue;
                }

                bool IsSameResult = m_ItemAry[i].GetPrizeIndex == ResultIndex;
                if (IsSameResult)
                {
                    m_ItemAry[i].SetWinResult(m_ItemAry[LastestItemIndex].GetWinAnimNormalizedTime());
                }
                else
                {
                    // Items that don't share the winning prize are only prepared here; DarkMode
                    // later finishes them.
                    m_ItemAry[i].PrepareDark();   
                }
            }
        }

        public void ShowDarkItem(int[] ResultAry)
        {
            m_IsCanTouch = false;
            m_IsShowDarkFinished = false;
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].DarkMode(ResultAry[i]);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 點擊了Item
        /// </summary>
        private void OnClickItem(int ItemIndex)
        {
            if (m_IsCanTouch)
            {
                ItemClicked(ItemIndex);
            }
        }

        /// <summary>
        /// PreWin到時間後
        /// </summary>
        private void OnShowPrewinTime(int ItemIndex)
        {
            // Unsubscribing first means later win-time events from this item do not spread the
            // prewin again.
            m_ItemAry[ItemIndex].Event_ShowWinTime -= OnShowPrewinTime;
            ShowPrewinItem(ItemIndex, m_ItemAry[ItemIndex].GetPrizeIndex);
        }

        /// <summary>
        /// Win到時間後
        /// </summary>
        private void OnShowWinTime(int ItemIndex)
        {
            m_ItemAry[ItemIndex].Event_ShowWinTime -= OnShowWinTime;
            ShowWinItem(ItemIndex, m_ItemAry[ItemIndex].GetPrizeIndex);
            if (Event_ShowWinPrizeComplete != null)
            {
                Event_ShowWinPrizeComplete();
            }
        }

        /// <summary>
        /// 為黑色動畫播放結束後
        /// </summary>
        private void OnShowDarkFinished()
        {
            // Every item raises dark-finished, and the flag keeps the board event to one call
            // until ShowDarkItem resets it.
            if (!m_IsShowDarkFinished)
            {
                m_IsShowDarkFinished = true;
                if (Event_ShowDarkItemsComplete != null)
                {
                    Event_ShowDarkItemsComplete();
                }
            }
        }

        private void PlaySelectAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_jp_select", null, true);
        }
        #endregion
    }
}
