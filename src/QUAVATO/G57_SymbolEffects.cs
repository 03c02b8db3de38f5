/*
 * Drives the visuals of one reel cell: kill, shine, wild change, fly and bingo effects. Each
 * effect is delegated to the shared G57_SymbolEffectsCtrl, while this component keeps the cell's
 * own state. Awake caches the SymbolEx and hides the kill effect, and SetBaseIndex must supply the
 * cell's wheel and row before PlayShiny runs. The cell's wild object lives in m_WildCtrl: the
 * controller creates it, the change and fly callbacks store it, PlayWildBingo shows and loops it,
 * StopWildBingo stops the loop, and a normal kill returns it to the pool.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Symbol特效、賠率.
    /// </summary>
    public class G57_SymbolEffects : MonoBehaviour
    {
        /// <summary>
        /// 特效Control.
        /// </summary>
        [SerializeField]
        G57_SymbolEffectsCtrl m_EffectCtrl = null;

        /// <summary>
        /// damage effect.
        /// </summary>
        [SerializeField]
        private GameObject m_CollisionEffect;

        /// <summary>
        /// 打掉的效果.
        /// </summary>
        [SerializeField]
        G57_SymbolPrefabsCtrl m_KillEffect = null;

        /// <summary>
        /// 動畫物件
        /// </summary>
        private SymbolEx m_Symbol;

        /// <summary>
        /// Wheel and row of this cell, used as indices into the controller's shine table; both stay
        /// -1 until SetBaseIndex is called.
        /// </summary>
        private int m_WheelIndex = -1;
        private int m_SymbolIndex = -1;
        /// <summary>
        /// Pooled wild effect belonging to this cell, or null when none has been created yet, or
        /// after a normal kill or Reset.
        /// </summary>
        private G57_SymbolPrefabsCtrl m_WildCtrl = null;

        /// <summary>
        /// Length in seconds of the kill effect's current Animator state, read once in Init.
        /// </summary>
        private float m_KillCurrentTime;
        /// <summary>
        /// True from PlayWildBingo until StopWildBingo, a normal kill, or a wild change or fly
        /// completing, so the stop trigger fires only while a loop is running.
        /// </summary>
        private bool m_IsPlayWildBingo = false;

        public float KillCurrentTime { get { return m_KillCurrentTime; } }

        void Awake()
        {
            Init();
        }

        public void Init()
        {
            m_Symbol = GetComponent<SymbolEx>();
            // Read while the kill effect is still active, because the next line hides it.
            m_KillCurrentTime = m_KillEffect.GetEffectTime();
            m_KillEffect.gameObject.SetActive(false);
        }

        public void SetBaseIndex(int WheelIndex, int SymIndex)
        {
            m_WheelIndex = WheelIndex;
            m_SymbolIndex = SymIndex;
        }

        public void Reset()
        {
            // Only the reference is dropped, so the next PlayWildBingo or wild change asks the
            // controller for another wild.
            m_WildCtrl = null;
        }

        public void PlayCollisionSmoke()
        {
            PlayCollisionAudio();
        }

        public void PlayShiny()
        {
            // Only S2_YELLOW_RED symbols can shine, and the controller also checks its table for
            // this wheel and row.
            if(m_Symbol.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S2_YELLOW_RED)
            {
                m_EffectCtrl.PlayShiny(m_WheelIndex, m_SymbolIndex, m_Symbol);
            }
        }

        public void PlayKill()
        {
            // Wolf symbols hand the kill to the wolf feature; every other symbol plays the local
            // kill effect.
            if (m_Symbol.SymbolInfo.SymbolID == CSFT_SYMBOL_ID.S4_WOLF)
            {
                //wolf殺象徵
                m_EffectCtrl.KillWolf();
            }
            else
            {
                //一般象徵兵播放特效.
                m_KillEffect.gameObject.SetActive(true);
                // Shows the symbol's sprite inside the kill effect; no callback is passed, so
                // nothing waits for the animation to end.
                m_KillEffect.SetSpriteAndPlayAni(m_Symbol.SpriteName, null);
                // Hides the symbol's own sprite one physics step later; Invoke finds the method by
                // its name string, so renaming DelayToDisableSprite silently breaks this.
                Invoke("DelayToDisableSprite", Time.fixedDeltaTime);

                if (m_WildCtrl != null)
                {
                    // Returns the cell's wild to the shared pool and clears the bingo flag, so a
                    // later bingo spawns a new wild.
                    m_EffectCtrl.ClearChild(m_WildCtrl.transform);

                    m_WildCtrl = null;
                    m_IsPlayWildBingo = false;
                }
            }

            // Kill audio is requested for wolf and normal kills alike, and the controller ignores
            // the request while its kill sound is still held.
            m_EffectCtrl.PlayKillAudio();
        }

        public void PlayChangeWild(System.Action OnComplete)
        {
            // Passes the current wild, possibly null, so the controller reuses it or creates one;
            // the callback stores the result hidden until PlayWildBingo shows it.
            m_EffectCtrl.PlayChangeWild(m_Symbol, m_WildCtrl, (wildChild) =>
            {
                m_WildCtrl = wildChild;
                wildChild.gameObject.SetActive(false);
                m_IsPlayWildBingo = false;
                if (OnComplete != null)
                {
                    OnComplete();
                }
            });
        }

        public bool PlayFlyAndBeWild(System.Action CompleteCallback)
        {
            // The returned flag says whether the wild has an "Appear" state, checked before the
            // fly starts; the wild is stored hidden only after Appear reports completion.
            bool isDoWildChange = m_EffectCtrl.PlayFlyCtrl(m_Symbol, m_WildCtrl, (wildChild) =>
            {
                m_WildCtrl = wildChild;
                wildChild.gameObject.SetActive(false);
                m_IsPlayWildBingo = false;
                if (CompleteCallback != null)
                {
                    CompleteCallback();
                }
            });
            
            return isDoWildChange;
        }

        public void PlayWildBingo()
        {
            // Creates the wild on demand; CreateWild can return null, which is why the next check
            // exists.
            if (m_WildCtrl == null)
            {
                m_WildCtrl = m_EffectCtrl.CreateWild(m_Symbol);
            }

            if (m_WildCtrl != null)
            {
                m_WildCtrl.gameObject.SetActive(true);
                // Moved to the symbol on every call because a pooled object keeps whatever
                // position it had last.
                m_WildCtrl.transform.position = m_Symbol.transform.position;
                // Plays the "Bingo" state on layer 0; StopWildBingo later ends its loop through
                // the StopLoop trigger.
                m_WildCtrl.PlayAssignAni("Bingo", 0);
                m_IsPlayWildBingo = true;
            }
        }

        public void StopWildBingo()
        {
            if (m_WildCtrl != null && m_IsPlayWildBingo)
            {
                m_WildCtrl.StopAniLoop();
                m_IsPlayWildBingo = false;
            }
        }

        private void DelayToDisableSprite()
        {
            // Called only through Invoke from PlayKill.
            m_Symbol.GetSprite().enabled = false;
        }

        public void StopWolfKill()
        {
            m_EffectCtrl.StopKillWolf();
        }

        private void PlayCollisionAudio()
        {
            // No finish callback is passed and the returned source is not kept, so overlapping
            // fall sounds are not limited here.
            SlotAudioManager.Instance.PlayOnce(
                "02.Symbol_Fall",
                null);
        }
    }
}
