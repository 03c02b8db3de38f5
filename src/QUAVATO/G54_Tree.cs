/*
 * Runs the tree that collects wild coins. PlayFlyCoin schedules a hit and a finish with Invoke for
 * each flight, and the finishes add experience through AddExp. AddExp raises m_TreeLevel, up to 2,
 * once the experience reaches a bet-based threshold, and plays the level-up effect. The jackpot is
 * a sequence of public calls: PrepareIntoJackpot waits while coins fly, PlayTreeInJackpot and
 * PlayTreeSpayCoinInJackpot drive the jackpot state, and PlayTreeJackpotFinished sets level and
 * experience back to zero. The animator bools go to the animator for the current level, which
 * ChangeTreeLevel makes the only active one.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    /// <summary> 飛幣到樹木上的行為 </summary>
    public class G54_Tree : MonoBehaviour
    {
        [SerializeField] G54_BetUI m_BetUI;
        [SerializeField] G54_WildCoinFlyCtrl m_FlyCtrl;
        [SerializeField] GameObject m_LevelUpEffectAni;
        [SerializeField] GameObject[] m_LevelUpEffectAry;
        [SerializeField] Animator[] m_TreeAniAry;
        [SerializeField] Animator m_TreeCoinAni;

        /// <summary>
        /// Set when a flight starts and cleared by the next finish; PrepareIntoJackpot reads it to
        /// decide whether to wait.
        /// </summary>
        [NonSerialized] public bool IsPlayFlyCoin = false;
        //Feature Coin所需時間
        float m_CoinFlyTotalTime;
        //是否隨後要進Jackpot
        bool m_NeedPrepareJp = false;
        //是否飛幣後已加成經驗值
        bool m_IsAddedExp = false;
        //已撞到樹但尚未結束的飛幣數
        int m_PendingHitCount = 0;

        //三顆樹目前的狀態
        int m_TreeLevel = 0;
        //經驗值
        private int m_TreeExp;
        //最高等級
        const int c_TreeMaxLevel = 2;

        void Awake()
        {
            // m_TreeLevel is still 0 at Awake, so this shows only the level-0 tree before
            // ResetLevel zeroes the counters.
            ChangeTreeLevel();
            m_LevelUpEffectAni.SetActive(false);
            ResetLevel();
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        #region Fly

        /// <summary> 播放wild格子飛向樹的動畫 </summary>
        public void PlayFlyCoin(int WheelIndex, int SymbolIndex, Transform SymbolTransform)
        {
            IsPlayFlyCoin = true;
            m_LevelUpEffectAni.SetActive(false);
            //播放飛幣音效
            PlayCoinFlySound();
            //播放飛幣動畫
            m_CoinFlyTotalTime = m_FlyCtrl.PlayCoinFly(WheelIndex, SymbolIndex, SymbolTransform.position);
            //每顆幣撞到樹 播放樹的動畫
            Invoke("PlayTreeGetCoin", m_FlyCtrl.OneIconFlyTime);

            //樹被撞完成
            Invoke("PlayTreeGetCoinFinished", m_CoinFlyTotalTime);
        }

        /// <summary> 播放樹因為接到wild而搖晃的動畫 </summary>
        public void PlayTreeGetCoin()
        {
            m_IsAddedExp = false;
            m_PendingHitCount++;
            m_TreeAniAry[m_TreeLevel].SetBool("Hit", true);
            m_TreeCoinAni.SetBool("Hit", true);
        }

        /// <summary> 播放樹搖晃結束的表演 </summary>
        public void PlayTreeGetCoinFinished()
        {
            IsPlayFlyCoin = false;
            m_TreeCoinAni.SetBool("Hit", false);
            m_TreeAniAry[m_TreeLevel].SetBool("Hit", false);

            // Each flight adds experience once, also when a hit fires before the previous finish.
            if (!m_IsAddedExp)
            {
                AddExp();
            }
            if (m_PendingHitCount > 0)
            {
                // Two overlapping flights: two hits make the count 2. The first finish adds a
                // point and leaves 1 pending, so the flag is cleared. The second finish adds a
                // point again and ends at 0, giving two points for two flights.
                m_PendingHitCount--;
            }
            if (m_PendingHitCount > 0)
            {
                m_IsAddedExp = false;
            }
        }

        #endregion

        #region Idle

        public void PlayTreeIdle()
        {
            m_TreeCoinAni.SetBool("Jackpot", false);
            m_TreeAniAry[m_TreeLevel].SetBool("Jackpot", false);
            m_LevelUpEffectAni.SetActive(false);
        }

        #endregion

        #region Jackpot

        /// <summary> 準備jp </summary>
        public void PrepareIntoJackpot()
        {
            // If not played now, the flag makes a later AddExp at max level, or a PlayTreeLevelUp,
            // start the prepare animation.
            m_NeedPrepareJp = true;
            //是否在飛幣動畫中
            if (!IsPlayFlyCoin)
            {
                PlayPrepareIntoJackpot();
            }
        }

        public void PlayPrepareIntoJackpot()
        {
            // The request is cleared first so AddExp and PlayTreeLevelUp don't start it again.
            m_NeedPrepareJp = false;

            m_TreeCoinAni.SetBool("Hit", false);
            m_TreeAniAry[m_TreeLevel].SetBool("Hit", false);
            m_TreeAniAry[m_TreeLevel].SetBool("PrepareJP", true);
        }

        /// <summary> 播放樹進入Jackpot的表演 </summary>
        public void PlayTreeInJackpot()
        {
            m_NeedPrepareJp = false;
            m_TreeAniAry[m_TreeLevel].SetBool("Jackpot", true);
            m_TreeAniAry[m_TreeLevel].SetBool("PrepareJP", false);
        }

        /// <summary> 播放樹噴灑塗料的特效 </summary>
        public void PlayTreeSpayCoinInJackpot()
        {
            m_TreeCoinAni.SetBool("Jackpot", true);
            PlayTreeSpraySound();
        }

        /// <summary> 播放從Jackpot回到Idle的表演 </summary>
        public void PlayTreeJackpotFinished()
        {
            //清除動畫、播放idle
            ResetTreeAnimation(m_TreeLevel);
            m_TreeCoinAni.SetBool("Jackpot", false);
            m_TreeCoinAni.SetBool("Hit", false);
            //歸零
            ResetLevel();
            //播放升級表演
            PlayTreeLevelUp();
        }
        #endregion

        #region LevelUp

        /// <summary> 播放升級的表演 </summary>
        public void PlayTreeLevelUp()
        {
            m_LevelUpEffectAni.SetActive(false);
            //關掉所有升級特效
            for (int i = 0; i < 3; i++)
            {
                m_LevelUpEffectAry[i].SetActive(false);
            }
            //開啟指定層級的升級特效
            m_LevelUpEffectAry[m_TreeLevel].SetActive(true);
            m_LevelUpEffectAni.SetActive(true);
            PlayTreeLevelUpSound();

            //如果在Jackpot前夕就會等到動畫初始化完成，播放進入Jackpot的表演
            if (m_NeedPrepareJp)
            {
                // The prepare animation sets bools on the current level's Animator, so it waits
                // until that Animator is initialised.
                StartCoroutine(WaitForAnimationInited());
            }
        }

        /// <summary> 升級表演中(找不到註冊維顯事件) </summary>
        public void OnTreeLevelUping()
        {
            // AddExp and ResetLevel only change m_TreeLevel; the shown animator follows when this
            // method or Awake calls ChangeTreeLevel.
            ChangeTreeLevel();
        }

        //清除Animator狀態
        public void ResetTreeAnimation(int Lv)
        {
            m_TreeAniAry[Lv].SetBool("Jackpot", false);
            m_TreeAniAry[Lv].SetBool("PrepareJP", false);
            m_TreeAniAry[Lv].SetBool("Hit", false);
        }

        IEnumerator WaitForAnimationInited()
        {
            WaitWhile waitForWhile = new WaitWhile(() => !m_TreeAniAry[m_TreeLevel].isInitialized);
            yield return waitForWhile;
            PlayPrepareIntoJackpot();
        }

        /// <summary> 增加Tree可增加的經驗值，滿級後進入Jackpot模式，回一般模式獲得最大經驗 </summary>
        public void AddExp()
        {
            m_IsAddedExp = true;
            m_TreeExp++;
            //未滿最高等級判斷是否升級
            if (m_TreeLevel < c_TreeMaxLevel)
            {
                // Experience is cumulative while the threshold grows with level: at gold bet 2 the
                // tree reaches level 1 at 45 points and level 2 at 90.
                if (m_TreeExp >= GetNowLevelMaxExp())
                {
                    //清除動畫到Idle
                    ResetTreeAnimation(m_TreeLevel);
                    m_TreeLevel++;
                    PlayTreeLevelUp();
                }
            }
            else if (m_NeedPrepareJp)
            {
                PlayPrepareIntoJackpot();
            }
        }

        /// <summary> 等級歸0，例如Enter Jackpot需要清除等級 </summary>
        private void ResetLevel()
        {
            m_TreeExp = 0;
            m_TreeLevel = 0;
        }

        /// <summary> 等級改變、Animator替換 </summary>
        private void ChangeTreeLevel()
        {
            for (int i = 0; i < 3; i++)
            {
                m_TreeAniAry[i].gameObject.SetActive(i == m_TreeLevel);
            }
        }

        /// <summary> 改變三顆樹木的等級，目前的Bet *(1*(樹木等級+1) </summary>
        private int GetNowLevelMaxExp()
        {
            // The base is 15 per gold bet step (0 to 4 give 15 to 75), multiplied by level + 1:
            // bet 1 at level 1 gives 30 × 2 = 60. Any other bet leaves 0, so the next AddExp
            // passes the check.
            int goldBet = m_BetUI.GetGoldBet();
            int maxExp = 0;
            switch (goldBet)
            {
                case 0:
                    maxExp = 15;
                    break;
                case 1:
                    maxExp = 30;
                    break;
                case 2:
                    maxExp = 45;
                    break;
                case 3:
                    maxExp = 60;
                    break;
                case 4:
                    maxExp = 75;
                    break;
            }
            maxExp *= (m_TreeLevel + 1);
            return maxExp;
        }

        #endregion

        private void PlayTreeSpraySound()
        {
            SlotAudioManager.Instance.PlayOnce("16_Jackpot_change");
        }

        private void PlayCoinFlySound()
        {
            SlotAudioManager.Instance.PlayOnce("04_Feature_fly");
        }

        private void PlayTreeLevelUpSound()
        {
            SlotAudioManager.Instance.PlayOnce("05_Feature_lvup");
        }

    }
}
