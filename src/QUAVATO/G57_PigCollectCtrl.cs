/*
 * Drives the pig collection board, with one G57_PigCollectItem per pig block indexed by
 * G57_PigBlock and the WildPig item hidden at start. Collect reads the current pig index (key "3")
 * and its count (key "4"), plays that item's one- or two-pig effect now or after a delay, and
 * returns how long the caller should wait. Recovery rebuilds the board from the same two values,
 * and the board Animator plays the free-game entry, exit and recovery states.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G57_PigCollectCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelController;
        [SerializeField]
        private Animator m_BoardAni;
        [SerializeField]
        private G57_PigCollectItem[] m_ItemAry;

        private int m_ItemAmount;
        private int m_NowPigCount;
        
        //∈ 0 , ∉ -1
        private int m_PigIndex = -1;

        void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
        }

        public void Init()
        {
            m_ItemAmount = m_ItemAry.Length;
            m_ItemAry[(int)G57_PigBlock.WildPig].gameObject.SetActive(false);
        }

        public void EnterFreeGame()
        {
            m_BoardAni.Play("EnterFG", 0);
        }

        public void ExitFreeGame()
        {
            m_BoardAni.Play("ExitFG2", 0, 0f);
        }

        public void RecoverFreeGame()
        {
            m_BoardAni.Play("RecoveryFG", 0);
        }

        /// <summary>
        /// Items before PigIndex are shown full and the one at PigIndex is shown with Count. For
        /// example, PigIndex 2 with Count 1 restores items 0 and 1 with 2 and item 2 with 1.
        /// PigIndex -1 restores nothing.
        /// </summary>
        public void Recovery(int PigIndex, int Count)
        {
            for (int i = 0; i < PigIndex; i++)
            {
                m_ItemAry[i].Recovery(2);
            }

            if (PigIndex > -1)
            {
                m_ItemAry[PigIndex].Recovery(Count);
            }
        }

        public void Clear()
        {
            for (int i = 0; i < m_ItemAmount; i++)
            {
                m_ItemAry[i].Reset();
            }
        }

        public void TweenClear()
        {
            for (int i = 0; i < m_ItemAmount; i++)
            {
                m_ItemAry[i].TweenClear();
            }
        }

        /// <summary>
        /// A negative index returns 0 and keeps the previous count. A count of 2 or more returns a
        /// 0.8 s wait; otherwise the wait is 0.
        /// </summary>
        public float Collect(float DelayTime, JSON JsonData)
        {
            m_PigIndex = JsonData.ToInt("3");
            if (m_PigIndex < 0)
            {
                return 0f;
            }
            m_NowPigCount = JsonData.ToInt("4");

            if (DelayTime > 0)
            {
                DOVirtual.DelayedCall(DelayTime, CollectEffect, true);
            }
            else
            {
                CollectEffect();
            }

            if (m_NowPigCount >= 2)
            {
                Debug.Log(string.Concat(new object[]
                {
                    "<color='#e045a5'>Collect : PigIndex = ",
                    m_PigIndex,
                    " | PigCount = ",
                    m_NowPigCount,
                    "</color>"
                }), Debug.PrintLevel.all);
                return .8f;
            }
            return 0f;
        }

        /// <summary>
        /// Counts other than 1 or 2 play nothing.
        /// </summary>
        private void CollectEffect()
        {
            if (m_NowPigCount == 1)
            {
                m_ItemAry[m_PigIndex].PlayOne();
            }
            else if (m_NowPigCount == 2)
            {
                m_ItemAry[m_PigIndex].PlayTwo();
            }
        }

        /// <summary>
        /// Uses the values left by the last Collect, which Clear and TweenClear do not reset.
        /// </summary>
        public bool CheckNowIsPlayWinX2()
        {
            if (m_PigIndex == ((int)G57_PigBlock.WildPig) && m_NowPigCount == 2)
            {
                return true;
            }
            return false;
        }
    }
}
