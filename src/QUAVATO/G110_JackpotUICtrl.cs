/*
 * Drives the jackpot collection UI: a collected count and fill bar measured against descending
 * thresholds, a highlight on the pool whose threshold is met, and the level-up clips with their
 * level-number and background sprite swaps. Recovery restores the whole state in one call, while
 * ChangeCollectNum and AddCollectNum update the count during play. ChangeCollectNum tweens the bar
 * and then highlights a pool through CollectFull. PlayLevelUp stores the new level and starts
 * clips whose animation events call back into the sprite handlers. The thresholds must be set
 * before any method that reads them runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using QUAVATO;

namespace QUAVATO
{
    /// <summary>
    /// 累積彩金模塊
    /// </summary>
    public class G110_JackpotUICtrl : MonoBehaviour
    {
        /// <summary>
        /// Exposes the world position of the count text to callers.
        /// </summary>
        public Vector3 CollectTextPos { get { return m_CollectAmountText.transform.position; } }
        [SerializeField]
        private GameObject m_CollectBar;

        [SerializeField]
        private GameObject m_CollcetAmountObj;

        [SerializeField]
        private GameObject m_LevelUpEffect;
        [SerializeField]
        private Animator m_MainUIAnime;

        [SerializeField]
        private Animator[] m_JpPoolAnime;

        [SerializeField]
        private Animator m_CollectBarAnime;

        [SerializeField]
        private Animator[] m_CollectGoalAnime;

        [SerializeField]
        private G110_AnimationEvent m_MainUIAnimeEvent;

        [SerializeField]
        private Image m_CollectBarImage;

        [SerializeField]
        private Text m_CollectAmountText;

        [SerializeField]
        private Text[] m_ThresholdNormalText;

        [SerializeField]
        private Text[] m_ThresholdWinText;

        [SerializeField]
        private ParticleSystem m_CollectAmountEffect;

        [SerializeField]
        private GameObject m_JackpotCollectTip;

        [SerializeField]
        private UGUISpriteChange m_LevelSpriteChange;

        [SerializeField]
        private UGUISpriteChange[] m_BGSpriteChange;

        [SerializeField]
        private UGUISpriteChange[] m_TargetBGSpriteChange;

        /// <summary>
        /// Duration in seconds of the fill tween started by ChangeCollectNum.
        /// </summary>
        [SerializeField]
        private float m_fCollectBarChargeTime = 0.5f;

        /// <summary>
        /// 集滿的數量門檻
        /// </summary>
        private int[] m_aCollectAmountThreshold;

        /// <summary>
        /// 集滿的量
        /// </summary>
        private int m_iCurrentCollectAmount;

        /// <summary>
        /// 升級的目標
        /// </summary>
        private int m_iCurrentTargetLevel = 1;

        /// <summary>
        /// 記錄集滿的獎池
        /// </summary>
        private int m_iCurrentHitJpIndex = -1;

        /// <summary>
        /// Each handler here is called from an animation event raised by the main UI animator's
        /// clips.
        /// </summary>
        private void Start()
        {
            m_MainUIAnimeEvent.Event_PlayLevelUp += PlayJpPoolLevelUp;
            m_MainUIAnimeEvent.Event_ChangeLevelNumber += ChangeLevelNumber;
            m_MainUIAnimeEvent.Event_ChangeBG += ChangeBG;
            m_MainUIAnimeEvent.Event_ChangeTargetBG += ChangeTargetBG;
            m_MainUIAnimeEvent.Event_StartLevelUp += PlayStartLevelUpEffect;
        }

        /// <summary>
        /// Removes the same five handlers that Start added, so the event source keeps no reference
        /// to a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            m_MainUIAnimeEvent.Event_PlayLevelUp -= PlayJpPoolLevelUp;
            m_MainUIAnimeEvent.Event_ChangeLevelNumber -= ChangeLevelNumber;
            m_MainUIAnimeEvent.Event_ChangeBG -= ChangeBG;
            m_MainUIAnimeEvent.Event_ChangeTargetBG -= ChangeTargetBG;
            m_MainUIAnimeEvent.Event_StartLevelUp -= PlayStartLevelUpEffect;
        }

        #region// Public Function

        /// <summary>
        /// _threshold runs from high to low, index 0 being the top pool, so the first threshold met
        /// is the best jackpot reached.
        /// </summary>
        public void Recovery(int[] _threshold, int _collectNum, int _level)
        {
            m_aCollectAmountThreshold = _threshold;
            m_iCurrentCollectAmount = _collectNum;
            m_iCurrentTargetLevel = _level;

            // Runs after the threshold assignment because it reads m_aCollectAmountThreshold to
            // fill the threshold labels.
            ActiveCollectObj(true);
            m_CollectAmountText.text = m_iCurrentCollectAmount.ToString();
            // The fill is set directly here, without the tween that ChangeCollectNum uses.
            m_CollectBarImage.fillAmount = BarShowCalculation(_collectNum);

            int iSetIndex = -1;
            // Stops at the first threshold met. Example: thresholds [100, 80, 60, 40, 20] and
            // count 65 give index 2.
            for(int i = 0; i < m_aCollectAmountThreshold.Length; ++i)
            {
                if(_collectNum >= m_aCollectAmountThreshold[i])
                {
                    iSetIndex = i;
                    break;
                }
            }

            if(iSetIndex != -1)
            {
                // The index is cast straight to G110_Define.JpName, so threshold i stands for enum
                // value i.
                CollectFull((G110_Define.JpName)iSetIndex);
                m_iCurrentHitJpIndex = iSetIndex;
            }

            // Applies the restored level's sprite and background at once, without waiting for
            // animation events.
            ChangeLevelNumber();
            ChangeBG();
        }

        /// <summary>
        /// JP可以升級了
        /// </summary>
        /// <param name="_targetLevel"></param>
        public void PlayLevelUp(int _targetLevel)
        {
            // Stored before the clips start, so the handlers called by their animation events read
            // the new level.
            m_iCurrentTargetLevel = _targetLevel;
            // Level 10 is the top level: it gets its own animation, sound and background.
            if (_targetLevel >= 10)
            {
                m_MainUIAnime.Play("LevelMax");
                SlotAudioManager.Instance.PlayOnce("jp_levelup_gold");
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("jp_levelup");
                m_MainUIAnime.Play("LevelUp");
            }

            // The bar clip plays in both branches.
            m_CollectBarAnime.Play("Bar_LevelUp");
        }

        /// <summary>
        /// 清空集滿的動畫效果
        /// </summary>
        /// <param name="_jpIndex"></param>
        public void HitJackpot(int _jpIndex)
        {
            // The idle clip matches the current level. A _jpIndex outside 0–4 dims every pool and
            // plays no sound.
            if (m_iCurrentTargetLevel == 10)
            {
                m_MainUIAnime.Play("LevelMaxIdle");
            }
            else
            {
                m_MainUIAnime.Play("Idle");
            }
            // Assumes exactly five pools; both arrays need at least five entries.
            for (int i = 0; i < 5; ++i)
            {
                if (i != _jpIndex)
                {
                    m_JpPoolAnime[i].Play("LightToBlack");
                }
                else
                {
                    SlotAudioManager.Instance.PlayOnce("jp_show");
                    m_JpPoolAnime[i].Play("Win");
                }
            }
        }

        /// <summary>
        /// Test用
        /// </summary>
        /// <param name="_threshold"></param>
        public void SetThreshold(int[] _threshold)
        {
            // Replaces only the array; labels and bar stay unchanged until ActiveCollectObj or a
            // count update reads it.
            m_aCollectAmountThreshold = _threshold;
        }

        /// <summary>
        /// 收集部分顯示或關閉
        /// </summary>
        /// <param name="_active"></param>
        public void ActiveCollectObj(bool _active)
        {
            // Needs m_aCollectAmountThreshold set first via Recovery or SetThreshold, or this
            // throws.
            for (int i = 0; i < m_aCollectAmountThreshold.Length; ++i)
            {
                // Both label arrays need at least as many entries as there are thresholds.
                m_ThresholdNormalText[i].text = m_aCollectAmountThreshold[i].ToString();
                m_ThresholdWinText[i].text = m_aCollectAmountThreshold[i].ToString();
            }
            m_CollectBar.SetActive(_active);
            m_CollcetAmountObj.SetActive(_active);
            // Always resets the text to "0"; Recovery writes the real count right after.
            m_CollectAmountText.text = "0";
            // The collect tip is shown exactly when the collect bar and count are hidden.
            m_JackpotCollectTip.SetActive(!_active);
        }

        /// <summary>
        /// Returns every animator, sprite and counter to level 1, with no pool highlighted and an
        /// empty bar.
        /// </summary>
        public void ResetAllEffect()
        {
            for (int i = 0; i < 5; ++i)
            {
                m_CollectGoalAnime[i].Play("Idle");
                m_JpPoolAnime[i].Play("Idle");
            }

            m_MainUIAnime.Play("IdleLoop");
            for(int i = 0; i < m_BGSpriteChange.Length; ++i)
            {
                m_BGSpriteChange[i].ChangeSprite(0);
            }
            m_LevelSpriteChange.ChangeSprite(0);

            // Layer 1 of pool 0 is switched back on at full weight on reset.
            m_JpPoolAnime[0].SetLayerWeight(1, 1);
            m_MainUIAnime.Play("Idle");
            // With -1, the next ChangeCollectNum may highlight any pool again.
            m_iCurrentHitJpIndex = -1;
            m_iCurrentTargetLevel = 1;
            m_CollectBarImage.fillAmount = 0;
            m_iCurrentCollectAmount = 0;
            m_CollectAmountText.text = "0";
        }

        #endregion//

        #region// Private Function

        /// <summary>
        /// 計算進條的量
        /// </summary>
        /// <param name="_num"></param>
        /// <returns></returns>
        private float BarShowCalculation(float _num)
        {

            // Zero gives an empty bar and anything at or above the top threshold a full one.
            if (_num == 0) return 0;
            if (_num >= m_aCollectAmountThreshold[0]) return 1f;

            float fReturnFrac = 0f;
            float fSinglePer = 1f / m_aCollectAmountThreshold.Length;
            // The bar is split into equal slices, one per threshold. Example: thresholds [100, 80,
            // 60, 40, 20] give slices of 0.2. For 70, index 2 (60) is the first threshold below
            // it, so fNowFrac = 0.2 × (10 / 20) = 0.1 and the fill is 0.2 × 3 + 0.1 = 0.7. The
            // strict ">" keeps the fill continuous: 60 itself is caught at 40 and gives 0.2 × 2 +
            // 0.2 = 0.6.
            for (int i = 1; i < m_aCollectAmountThreshold.Length; ++i)
            {
                if (_num > m_aCollectAmountThreshold[i])
                {
                    float fNowFrac = fSinglePer * ((_num - (float)m_aCollectAmountThreshold[i]) / ((float)m_aCollectAmountThreshold[i - 1] - (float)m_aCollectAmountThreshold[i]));
                    fReturnFrac = fSinglePer * (m_aCollectAmountThreshold.Length - i) + fNowFrac;
                    break;
                }
            }
            // Below the lowest threshold the fill is a share of the first slice; 10 of 20 gives
            // 1/6.
            if (fReturnFrac == 0 && _num > 0)
            {
                fReturnFrac = fSinglePer * (_num / m_aCollectAmountThreshold[m_aCollectAmountThreshold.Length - 1]);
            }

            return fReturnFrac;
        }


        #endregion//

        #region// Event

        /// <summary>
        /// The count and text change at once, but the pool highlight waits for the fill tween to
        /// finish.
        /// </summary>
        public void ChangeCollectNum(int _num)
        {

            m_CollectAmountEffect.Play();
            m_iCurrentCollectAmount = _num;

            m_CollectAmountText.text = m_iCurrentCollectAmount.ToString();

            float fToNeed = BarShowCalculation(_num);
            DOVirtual.Float(m_CollectBarImage.fillAmount, fToNeed, m_fCollectBarChargeTime, (value) =>
            {
                m_CollectBarImage.fillAmount = value;
            }).OnComplete(() =>
            {
                int iShowIndex = -1;
                // Same top-down search as in Recovery, so the best pool reached wins.
                for (int i = 0; i < m_aCollectAmountThreshold.Length; ++i)
                {
                    if (_num >= m_aCollectAmountThreshold[i])
                    {
                        iShowIndex = i;
                        break;
                    }
                }

                // Moves only to a higher pool (lower index); a count that stays or drops never
                // goes back to a lesser pool.
                if(iShowIndex != -1)
                {
                    if(iShowIndex < m_iCurrentHitJpIndex || m_iCurrentHitJpIndex == -1)
                    {
                        CollectFull((G110_Define.JpName)iShowIndex);
                        m_iCurrentHitJpIndex = iShowIndex;
                    }
                }
            });
        }

        /// <summary>
        /// 添加收集數
        /// </summary>
        public void AddCollectNum()
        {

            // Changes only the text; the bar stays until ChangeCollectNum is called.
            m_CollectAmountEffect.Play();
            // Adds one to the count, with the same particle effect as ChangeCollectNum.
            m_iCurrentCollectAmount++;
            m_CollectAmountText.text = m_iCurrentCollectAmount.ToString();
        }

        /// <summary>
        /// Highlights one pool and returns the other four to Idle. A value outside 0–4 leaves all
        /// five idle and plays no sound.
        /// </summary>
        private void CollectFull(G110_Define.JpName _jpName)
        {
            for (int i = 0; i < 5; ++i)
            {
                if (i != (int)_jpName)
                {
                    m_CollectGoalAnime[i].Play("Idle");
                    m_JpPoolAnime[i].Play("Idle");
                }
                else
                {
                    SlotAudioManager.Instance.PlayOnce("jp_collect");
                    m_CollectGoalAnime[i].Play("CollectFull");
                    m_JpPoolAnime[i].Play("Prewin");
                }
            }
        }

        #endregion//

        #region// Animation Event

        /// <summary>
        /// The index comes from the animation event and selects which pool animator plays.
        /// </summary>
        private void PlayJpPoolLevelUp(int _index)
        {
            // A pool already in its prewin loop gets the combined clip so the prewin highlight
            // stays on.
            if(m_JpPoolAnime[_index].GetCurrentAnimatorStateInfo(0).IsName("PreWinLoop"))
            {
                m_JpPoolAnime[_index].Play("LevelUpWithPrewin");
            }
            else
            {
                m_JpPoolAnime[_index].Play("LevelUp");
            }
        }

        private void PlayStartLevelUpEffect()
        {
            m_LevelUpEffect.SetActive(true);
        }

        private void ChangeLevelNumber()
        {
            // Sprite index is level − 1, so levels 1–10 map to sprites 0–9.
            m_LevelSpriteChange.ChangeSprite(m_iCurrentTargetLevel - 1);
        }

        /// <summary>
        /// Every background sprite changer gets the same index.
        /// </summary>
        private void ChangeBG()
        {
            if(m_iCurrentTargetLevel >= 10)
            {
                for(int i = 0; i < m_BGSpriteChange.Length; ++i)
                {
                    m_BGSpriteChange[i].ChangeSprite(3);
                }
            }
            else
            {
                // Below level 10 the background cycles every three levels: 1,4,7 → 0; 2,5,8 → 1;
                // 3,6,9 → 2. Sprite 3 is for max level.
                int iBGType = (m_iCurrentTargetLevel - 1) % 3;
                for (int i = 0; i < m_BGSpriteChange.Length; ++i)
                {
                    m_BGSpriteChange[i].ChangeSprite(iBGType);
                }
            }
        }

        /// <summary>
        /// Uses the same level-to-sprite mapping as ChangeBG, but on the target backgrounds and
        /// through its own animation event.
        /// </summary>
        private void ChangeTargetBG()
        {
            if (m_iCurrentTargetLevel >= 10)
            {
                for (int i = 0; i < m_TargetBGSpriteChange.Length; ++i)
                {
                    m_TargetBGSpriteChange[i].ChangeSprite(3);
                }
            }
            else
            {
                int iBGType = (m_iCurrentTargetLevel - 1) % 3;
                for (int i = 0; i < m_TargetBGSpriteChange.Length; ++i)
                {
                    m_TargetBGSpriteChange[i].ChangeSprite(iBGType);
                }
            }
        }

        #endregion//
    }
}
