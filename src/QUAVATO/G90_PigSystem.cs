/*
 * Drives a piggy-bank character through three growth levels as coins are collected, keeping its
 * Spine clip, a coin-collect Animator and particle effects in step with the level.
 * ShowCollectEffect adds coins, may raise the level against per-level thresholds, then plays the
 * matching collect or grow-up clips. RecoveryPigStatus reapplies the idle loop for the stored
 * level, and it runs after each start-game request through the event hooked in Awake. The level
 * and coin count are the shared state: ReturnToZero clears both, while PigShakeOnGrowWheel and the
 * jackpot methods change only visuals.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G90_PigSystem : MonoBehaviour
    {
        [SerializeField] private SpineAnimationCtrl m_PigSpine;
        /// <summary>
        /// Layer 0 of this Animator carries the per-level coin states; TurnToJpGame plays its state
        /// on layer 1.
        /// </summary>
        [SerializeField] private Animator m_CoinCollectAnime;

        /// <summary>
        /// Indexed by the level's integer value after any level-up, so it needs an entry for every
        /// level ShowCollectEffect can reach.
        /// </summary>
        [SerializeField] private ParticleSystem[] m_CollectParticle;
        [SerializeField] private ParticleSystem m_JpTurnParticle;
        [SerializeField] private ParticleSystem m_JpPreWinParticle;

        /// <summary>
        /// Read only while the level is below Lv_2, so two entries cover every lookup; a level is
        /// gained when the running count goes strictly above the entry.
        /// </summary>
        [SerializeField] private int[] m_iCoinThreshold;

        private G90_Define.PigLv m_CurrentLv = 0;
        /// <summary>
        /// Coins counted toward the next level; reset to zero on each level-up and by ReturnToZero.
        /// </summary>
        private int m_iCurrentCoinCount = 0;

        private void Awake()
        {
            // Subscribed here and removed in OnDestroy so a destroyed pig is not called back by
            // the static event.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
        }

        private void OnStartGame(System.EventArgs _args)
        {
            // Only the visuals are restored; the level and coin count carry over between games.
            RecoveryPigStatus();
        }

        public void PreTriggerJp(bool _play)
        {
            if (_play)
            {
                m_JpPreWinParticle.Play();
            }
            else
            {
                m_JpPreWinParticle.Stop();
            }
        }

        public void TurnToJpGame()
        {
            //豬會衝出去的粒子特效
            m_JpTurnParticle.Play();
            //變回無硬幣循環動畫
            m_CoinCollectAnime.Play("TurnEffect", 1);
        }

        public void ReturnToZero()
        {
            m_iCurrentCoinCount = 0;
            m_CurrentLv = 0;
            // Reapplies the Lv_0 idle loop and the NoCoin state now that the level is cleared.
            RecoveryPigStatus();
        }

        public void RecoveryPigStatus()
        {
            // Each level sets a looping Spine clip and the matching Animator state on layer 0; a
            // level outside Lv_0..Lv_2 changes nothing.
            switch (m_CurrentLv)
            {
                case G90_Define.PigLv.Lv_0:
                    //生出來的循環
                    m_PigSpine.m_sAnimationName = "Piggy_Loop";
                    m_PigSpine.IsLoop = true;
                    m_PigSpine.ResetSpineAnima();
                    //0共通的衝刺循環
                    m_CoinCollectAnime.Play("NoCoin", 0);
                    break;
                case G90_Define.PigLv.Lv_1:
                    //吃了第一顆金幣的生氣循環
                    m_PigSpine.m_sAnimationName = "Pig_Loop";
                    m_PigSpine.IsLoop = true;
                    m_PigSpine.ResetSpineAnima();
                    //1共通的衝刺循環
                    m_CoinCollectAnime.Play("Coin_Lv1", 0);
                    break;
                case G90_Define.PigLv.Lv_2:
                    //吃了第二顆金幣的噴火循環
                    m_PigSpine.m_sAnimationName = "FatPig_Loop";
                    m_PigSpine.IsLoop = true;
                    m_PigSpine.ResetSpineAnima();
                    //2共通的衝刺循環
                    m_CoinCollectAnime.Play("Coin_Lv2", 0);
                    break;
                default:
                    break;
            }
        }

        public void ShowCollectEffect(int _coinAmount)
        {
            // Example with thresholds {5, 8}: at Lv_0 holding 3 coins, adding 3 gives 6, above 5,
            // so the count restarts at 0 (the extra coin is not carried) and the level becomes
            // Lv_1; adding 2 instead gives 5, not above 5, so the level stays.
            m_iCurrentCoinCount += _coinAmount;
            // The Lv_2 test comes first, so the threshold array is never read at the top level.
            bool LvUpperRequired = m_CurrentLv < G90_Define.PigLv.Lv_2 && m_iCurrentCoinCount > m_iCoinThreshold[(int)m_CurrentLv];
            //如果不到進化值，會增加到當前為進化值，但不會進化
            if(LvUpperRequired)
            {
                m_iCurrentCoinCount = 0;
                m_CurrentLv = m_CurrentLv + 1;
            }

            // Played after the level-up so a pig that just grew shows the new level's particle.
            m_CollectParticle[(int)m_CurrentLv].Play();

            // For levels 1 and 2, LvUpperRequired picks between the grow-up clip with the
            // pig_bigger sound and the plain collect clip; each non-looping clip is followed by
            // the level's loop passed to AddSpineAnima. Lv_0 is only ever reached here without
            // growing.
            switch (m_CurrentLv)
            {
                case G90_Define.PigLv.Lv_0:
                    //播吃的動畫
                    m_PigSpine.m_sAnimationName = "Piggy_Collect";
                    m_PigSpine.IsLoop = false;
                    m_PigSpine.ResetSpineAnima();
                    m_PigSpine.AddSpineAnima("Piggy_Loop", true);
                    break;
                case G90_Define.PigLv.Lv_1:
                    //如果是剛到1
                    if (LvUpperRequired)
                    {
                        SlotAudioManager.Instance.PlayOnce("pig_bigger", null, true);
                        //播吃了第二顆金幣就變噴火的循環
                        m_PigSpine.m_sAnimationName = "PiggyChangeLV2";
                        m_PigSpine.IsLoop = false;
                        m_PigSpine.ResetSpineAnima();
                        m_PigSpine.AddSpineAnima("Pig_Loop", true);
                        //1的專屬外掛動畫
                        m_CoinCollectAnime.Play("Appear_Lv1", 0);
                    }
                    else
                    {
                        //播吃的動畫
                        m_PigSpine.m_sAnimationName = "Pig_Collect";
                        m_PigSpine.IsLoop = false;
                        m_PigSpine.ResetSpineAnima();
                        m_PigSpine.AddSpineAnima("Pig_Loop", true);
                        //1的專屬吃硬幣動畫
                        m_CoinCollectAnime.Play("Collect_Lv1", 0);
                    }
                    break;
                case G90_Define.PigLv.Lv_2:
                    //如果是剛到2
                    if (LvUpperRequired)
                    {
                        SlotAudioManager.Instance.PlayOnce("pig_bigger", null, true);
                        //播吃了第二顆金幣就變噴火的循環
                        m_PigSpine.m_sAnimationName = "PigChangeLV3";
                        m_PigSpine.IsLoop = false;
                        m_PigSpine.ResetSpineAnima();
                        m_PigSpine.AddSpineAnima("FatPig_Loop", true);
                        //2的專屬外掛動畫
                        m_CoinCollectAnime.Play("Appear_Lv2", 0);
                    }
                    else
                    {
                        //如果已經到2播動畫
                        m_PigSpine.m_sAnimationName = "FatPig_Collect";
                        m_PigSpine.IsLoop = false;
                        m_PigSpine.ResetSpineAnima();
                        m_PigSpine.AddSpineAnima("FatPig_Loop", true);
                        //2的專屬吃硬幣動畫
                        m_CoinCollectAnime.Play("Collect_Lv2", 0);
                    }
                    break;
                default:
                    break;
            }
        }

        public void PigShakeOnGrowWheel(bool _play)
        {
            // Both choices loop: true repeats the level's collect clip, false returns to its idle
            // loop; the Animator and particles are left as they are.
            switch (m_CurrentLv)
            {
                case G90_Define.PigLv.Lv_0:
                    if (_play)
                    {
                        m_PigSpine.m_sAnimationName = "Piggy_Collect";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    else
                    {                        
                        m_PigSpine.m_sAnimationName = "Piggy_Loop";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    break;
                case G90_Define.PigLv.Lv_1:
                    if (_play)
                    {
                        m_PigSpine.m_sAnimationName = "Pig_Collect";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    else
                    {                    
                        m_PigSpine.m_sAnimationName = "Pig_Loop";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    break;
                case G90_Define.PigLv.Lv_2:
                    if (_play)
                    {
                        m_PigSpine.m_sAnimationName = "FatPig_Collect";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    else
                    {                     
                        m_PigSpine.m_sAnimationName = "FatPig_Loop";
                        m_PigSpine.IsLoop = true;
                        m_PigSpine.ResetSpineAnima();
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
