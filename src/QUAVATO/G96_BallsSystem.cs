/*
 * Drives a bingo ball display: a queue of drawn numbers is fed one at a time into the big ball and
 * the first slot of a row of ball controllers, with earlier numbers shifted down the row. Each
 * draw is reported through Event_ShowAwardAndPrewin, and Event_FallBallEnd fires once the queue is
 * empty. Init must run first, then SetFallBall and StartFallBall; each later draw happens only
 * when the caller answers with AfterShowFallBallAward. Extra balls follow a second path: buttons
 * raise Event_OnClickExtraBall, the caller supplies the number through SetExtraBall and calls
 * ShowExtraBallNumber, and the animation-end event reports it back through Event_ExtraBallShowed.
 * Recovery and BonusGameEndRecovry rebuild the visible state from saved data.
 */
namespace QUAVATO
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using UnityEngine;

    public class G96_BallsSystem : MonoBehaviour
    {
        #region Event
        /// <summary>
        /// Raised for each drawn ball with the zero-based draw index and the ball number.
        /// </summary>
        public Action<int, int> Event_ShowAwardAndPrewin;
        public Action Event_FallBallEnd;
        public Action<int> Event_ExtraBallShowed;
        public Action<int> Event_OnClickExtraBall;
        #endregion

        #region 序列化參數
        [SerializeField]
        private float m_fNextBallTime = 0.1f;
        [SerializeField]
        private float m_fExtraBallDelayShowTime = 1.5f;

        [SerializeField]
        private G96_BallController m_BigBallCtrl;
        [SerializeField]
        private G96_BallController[] m_BallCtrlAry;
        [SerializeField]
        private Button[] m_ExtraBallBtn;
        [SerializeField]
        private Button m_MiddleExtraBuyBtn;
        [SerializeField]
        private Animator[] m_ExtraBallAnime;
        [SerializeField]
        private G96_AnimationEvent[] m_ExtraBallAnimeEvent;
        [SerializeField]
        private G96_BallController[] m_ExtraBallAry;
        [SerializeField]
        private Animator m_ExtraBuyHatAnime;
        [SerializeField]
        private G96_AnimationEvent m_ExtraBuyHatAnimeEvent;
        [SerializeField]
        private Text m_ExtraBuyMoney;
        [SerializeField]
        private GameObject m_ExtraBuyEndBG;
        #endregion

        /// <summary>
        /// Balls drawn since the last SetFallBall, and -1 before that; it also builds the sound
        /// name, so the first draw plays "bingo_hit1".
        /// </summary>
        private int m_iCurrentFallBallCount = -1;
        /// <summary>
        /// Numbers still to draw, in the order given to SetFallBall; it is created in Init, so
        /// calls before Init reach a null queue.
        /// </summary>
        private Queue<int> m_NumberPool;

        /// <summary>
        /// Set from the big ball's transform in Init and stays Vector3.one until then.
        /// </summary>
        private Vector3 m_BigBallPos = Vector3.one;
        public Vector3 BigBallPosition { get { return m_BigBallPos; } }

        private Vector3[] m_TargetVec3Ary;
        private Vector3[] m_OriginVec3Ary;

        /// <summary>
        /// Set by SetExtraBall and cleared to 0 by Collect, or after Event_ExtraBallShowed is
        /// raised.
        /// </summary>
        private int m_iExtraBallNumber;
        private int m_iCollectShowNumber;
        /// <summary>
        /// One flag per extra ball button, marking balls already bought; it decides which buttons
        /// StartExtraBuy re-enables and which animations are restored.
        /// </summary>
        private bool[] m_aExtraBallClicked;
        /// <summary>
        /// Lets CloseHatStartExtraBuy skip replaying the Close animation when the hat is already
        /// shut.
        /// </summary>
        private bool m_bExtraBuyHatClose;

        /// <summary>
        /// Removes the handlers that Init added.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < m_ExtraBallAnimeEvent.Length; i++)
            {
                m_ExtraBallAnimeEvent[i].Event_AnimeEnd -= ShowExtraBallResultEnd;
            }
            m_ExtraBuyHatAnimeEvent.Event_ShowEBEndBG -= ShowExtraBuyEndBG;
        }

        /// <summary>
        /// Must run once before the other methods. The clicked flags are sized from m_ExtraBallBtn,
        /// and the button, animator and extra ball arrays are indexed in parallel.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_BallCtrlAry.Length; i++)
            {
                m_BallCtrlAry[i].Init();
            }

            m_NumberPool = new Queue<int>();
            for (int i = 0; i < m_ExtraBallAnimeEvent.Length; i++)
            {
                m_ExtraBallAnimeEvent[i].Event_AnimeEnd += ShowExtraBallResultEnd;
            }
            m_ExtraBuyHatAnimeEvent.Event_ShowEBEndBG += ShowExtraBuyEndBG;
            m_aExtraBallClicked = new bool[m_ExtraBallBtn.Length];
            for (int i = 0; i < m_aExtraBallClicked.Length; i++)
            {
                m_aExtraBallClicked[i] = false;
            }
            m_BigBallPos = m_BigBallCtrl.transform.position;
        }

        /// <summary>
        /// Array.Reverse reorders the caller's array in place, so entry 0 becomes the newest ball;
        /// for example {5, 12, 30} becomes {30, 12, 5} and slot 0 shows 30. _ballAry must not be
        /// longer than m_BallCtrlAry, and -1 in _extraBallAry marks an extra ball that was not
        /// bought.
        /// </summary>
        public void Recovery(int[] _ballAry, int[] _extraBallAry, int _collectNum)
        {
            Array.Reverse(_ballAry);
            for (int i = 0; i < _ballAry.Length; i++)
            {
                m_BallCtrlAry[i].ChangeNumber(_ballAry[i]);
            }
            for (int i = 0; i < _extraBallAry.Length; i++)
            {
                if (_extraBallAry[i] != -1)
                {
                    m_ExtraBallAry[i].ChangeNumber(_extraBallAry[i]);
                    m_ExtraBallAnime[i].Play("Result");
                    m_aExtraBallClicked[i] = true;
                    m_ExtraBallBtn[i].interactable = false;
                }
            }

            // A positive collect number wins. Otherwise the big ball shows the last positive extra
            // ball, for example 17 for {-1, 17, -1}. If every entry is -1, it falls back to the
            // newest drawn ball, which needs a non-empty _ballAry.
            if (_collectNum > 0)
            {
                m_BigBallCtrl.ChangeNumber(_collectNum, true);
            }
            else if (_extraBallAry.Length > 0)
            {
                int _big = -1;
                for (int i = 0; i < _extraBallAry.Length; i++)
                {
                    if (_extraBallAry[i] > 0)
                    {
                        _big = _extraBallAry[i];
                    }
                }
                if (_big == -1)
                {
                    _big = _ballAry[0];
                }
                m_BigBallCtrl.ChangeNumber(_big);
            }
            m_MiddleExtraBuyBtn.interactable = true;
        }

        /// <summary>
        /// Puts the hat back to Idle and replays the result pose on every bought extra ball.
        /// </summary>
        public void BonusGameEndRecovry()
        {
            m_ExtraBuyHatAnime.Play("Idle");
            for (int i = 0; i < m_aExtraBallClicked.Length; i++)
            {
                if (m_aExtraBallClicked[i])
                {
                    m_ExtraBallAnime[i].Play("Result");
                }
            }
        }

        /// <summary>
        /// Replaces any pending numbers and restarts the draw count; nothing moves until
        /// StartFallBall.
        /// </summary>
        public void SetFallBall(int[] _ballAry)
        {
            m_NumberPool.Clear();
            for (int i = 0; i < _ballAry.Length; i++)
            {
                m_NumberPool.Enqueue(_ballAry[i]);
            }
            m_iCurrentFallBallCount = 0;
        }

        public void SetExtraBall(int _number)
        {
            m_iExtraBallNumber = _number;
        }

        public void SetCollectShowBall(int _number)
        {
            m_iCollectShowNumber = _number;
        }

        /// <summary>
        /// Resets the hat and draws the first ball at once.
        /// </summary>
        public void StartFallBall()
        {
            m_ExtraBuyHatAnime.Play("Idle");
            m_bExtraBuyHatClose = false;
            FallBallProcess();
        }

        /// <summary>
        /// _first only decides whether the preselect loop starts. Bought balls keep their buttons
        /// off. The loop runs over the animator count but also indexes the buttons and flags.
        /// </summary>
        public void StartExtraBuy(bool _first)
        {
            m_MiddleExtraBuyBtn.interactable = true;
            for (int i = 0; i < m_ExtraBallAnime.Length; i++)
            {
                if (_first)
                {
                    m_ExtraBallAnime[i].Play("Preselect_Loop");
                }
                m_ExtraBallBtn[i].interactable = !m_aExtraBallClicked[i];
            }
        }

        /// <summary>
        /// Leaves m_iCurrentFallBallCount and m_iExtraBallNumber as they are; SetFallBall resets
        /// the count.
        /// </summary>
        public void ResetSystem()
        {
            m_NumberPool.Clear();
            m_BigBallCtrl.TurnNormalColor();
            m_ExtraBuyEndBG.SetActive(false);
            m_ExtraBuyHatAnime.Play("Init");
            for (int i = 0; i < m_BallCtrlAry.Length; i++)
            {
                m_BallCtrlAry[i].ResetThis();
            }
            for (int i = 0; i < m_ExtraBallAnime.Length; i++)
            {
                m_ExtraBallAnime[i].Play("Idle");
            }
            for (int i = 0; i < m_aExtraBallClicked.Length; i++)
            {
                m_aExtraBallClicked[i] = false;
            }
            m_MiddleExtraBuyBtn.interactable = false;
        }

        /// <summary>
        /// Gives the index of the first extra ball button that is still interactable, or -1 when
        /// none is.
        /// </summary>
        public int ReturnNoClickExtraBall()
        {
            int _index = -1;
            for (int i = 0; i < m_ExtraBallBtn.Length; i++)
            {
                if (m_ExtraBallBtn[i].interactable)
                {
                    _index = i;
                    break;
                }
            }
            return _index;
        }

        /// <summary>
        /// Marks the ball bought; its button keeps its state until StartExtraBuy or
        /// OffAllExtraBallBtn changes it.
        /// </summary>
        public void OnLawfulExtraBuy(int _index)
        {
            m_aExtraBallClicked[_index] = true;
            m_ExtraBallAnime[_index].Play("Select_Loop");
        }

        #region 按鈕事件
        public void OnClickExtraBall(int _index)
        {
            if (Event_OnClickExtraBall != null)
            {
                Event_OnClickExtraBall(_index);
            }
        }

        public void OnClickMidBallForExtrabuy()
        {
            // Can pass -1 to listeners when every extra ball button is off.
            int _index = ReturnNoClickExtraBall();
            if (Event_OnClickExtraBall != null)
            {
                Event_OnClickExtraBall(_index);
            }
        }
        #endregion

        /// <summary>
        /// With _stopAnime, only unbought balls return to Idle; bought ones keep their animation.
        /// </summary>
        public void OffAllExtraBallBtn(bool _stopAnime = false)
        {
            m_MiddleExtraBuyBtn.interactable = false;
            for (int i = 0; i < m_ExtraBallBtn.Length; i++)
            {
                m_ExtraBallBtn[i].interactable = false;
            }
            if (_stopAnime)
            {
                for (int i = 0; i < m_ExtraBallAnime.Length; i++)
                {
                    if (!m_aExtraBallClicked[i])
                    {
                        m_ExtraBallAnime[i].Play("Idle");
                    }
                }
            }
        }

        /// <summary>
        /// Uses the number from SetExtraBall, so that call must come first. ChangeResult starts
        /// after m_fExtraBallDelayShowTime (1.5 s by default), and that animation's end event runs
        /// ShowExtraBallResultEnd.
        /// </summary>
        public void ShowExtraBallNumber(int _index)
        {
            m_BigBallCtrl.ChangeNumber(m_iExtraBallNumber);
            m_ExtraBallAry[_index].ChangeNumber(m_iExtraBallNumber);
            m_ExtraBuyHatAnime.Play("ShowResult");
            m_bExtraBuyHatClose = false;
            SlotAudioManager.Instance.PlayOnce("show_extra_buy");
            DOVirtual.DelayedCall(m_fExtraBallDelayShowTime, () =>
            {
                m_ExtraBallAnime[_index].Play("ChangeResult");
            });
        }

        /// <summary>
        /// Returns how many seconds the caller should wait for the hat: 1.2 on the first close, 1
        /// if it was open, and 0 if it was already closed. "N0" adds group separators and drops
        /// decimals, so 12500 becomes "12,500" in a culture that uses commas.
        /// </summary>
        public float CloseHatStartExtraBuy(double _money, bool _first)
        {
            m_ExtraBuyMoney.text = _money.ToString("N0");
            float _Delay = 0f;
            if (_first)
            {
                m_ExtraBuyHatAnime.Play("FirstClose");
                _Delay = 1.2f;
            }
            else if(!m_bExtraBuyHatClose)
            {
                m_ExtraBuyHatAnime.Play("Close");
                _Delay = 1f;
            }
            m_bExtraBuyHatClose = true;
            return _Delay;
        }

        public void AfterShowFallBallAward()
        {
            // The caller calls this after handling Event_ShowAwardAndPrewin, and the next draw, or
            // the end event, follows after m_fNextBallTime seconds.
            DOVirtual.DelayedCall(m_fNextBallTime, FallBallProcess);
        }

        /// <summary>
        /// Returns true only when a positive collect number was set and shown on the big ball. The
        /// End animation plays only if the hat is not idle.
        /// </summary>
        public bool Collect()
        {
            bool _BigBallSort = m_iCollectShowNumber > 0;
            if (_BigBallSort)
            {
                m_BigBallCtrl.ChangeNumber(m_iCollectShowNumber, true);
            }
            if(!m_ExtraBuyHatAnime.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                m_ExtraBuyHatAnime.Play("End");
            }
            m_bExtraBuyHatClose = false;
            m_iExtraBallNumber = 0;
            return _BigBallSort;
        }

        public void SetShowEBEndBGTrigger()
        {
            // The hat animator's event later calls ShowExtraBuyEndBG.
            m_ExtraBuyHatAnime.SetTrigger("10ExtraBuyEnd");
        }

        private void ShowExtraBuyEndBG()
        {
            SlotAudioManager.Instance.PlayOnce("extra_buy_end");
            m_ExtraBuyEndBG.SetActive(true);
        }

        private void FallBallProcess()
        {
            if (m_NumberPool.Count > 0)
            {
                // If slot 0 already holds a ball, the numbers shift one slot down the row and slot
                // 0 hides before it takes the new number.
                if(m_BallCtrlAry[0].CurrentStatus == G96_BallController.Status.Entity)
                {
                    PassBallNumber();
                    m_BallCtrlAry[0].Hide();
                }

                int _Number = m_NumberPool.Dequeue();
                m_BigBallCtrl.ChangeNumber(_Number);
                m_BallCtrlAry[0].ChangeNumber(_Number);
                if (Event_ShowAwardAndPrewin != null)
                {
                    Event_ShowAwardAndPrewin(m_iCurrentFallBallCount, _Number);
                }
                m_iCurrentFallBallCount++;
                // The count is raised before it joins the sound name, so the draws play
                // bingo_hit1, bingo_hit2 and so on.
                SlotAudioManager.Instance.PlayOnce("bingo_hit" + m_iCurrentFallBallCount);
            }
            else
            {
                if (Event_FallBallEnd != null)
                {
                    Event_FallBallEnd();
                }
            }
        }

        private void ShowExtraBallResultEnd()
        {
            if (Event_ExtraBallShowed != null)
            {
                // The number is cleared only when a listener exists.
                Event_ExtraBallShowed(m_iExtraBallNumber);
                m_iExtraBallNumber = 0;
            }
        }

        /// <summary>
        /// Walks from the back so each slot copies its neighbour before that neighbour is
        /// overwritten; slots [7, 3, empty] become [7, 7, 3]. The last slot's old number is
        /// dropped, and only occupied neighbours are copied.
        /// </summary>
        private void PassBallNumber()
        {
            for (int i = m_BallCtrlAry.Length - 1; i > 0; i--)
            {
                if (m_BallCtrlAry[i - 1].CurrentStatus == G96_BallController.Status.Entity)
                {
                    m_BallCtrlAry[i].ChangeNumber(m_BallCtrlAry[i - 1].BallNumber);
                }
            }
        }
    }
}
