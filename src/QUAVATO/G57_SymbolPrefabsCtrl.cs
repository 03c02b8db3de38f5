/*
 * Wraps one pooled effect prefab that runs either an Animator state or a Spine fly animation over
 * a symbol sprite. Every play method stores its completion action in one slot,
 * m_EffectCompleteCallback, which the next play overwrites. OnAniComplete fires that action for
 * Animator effects, and the Spine "symbol" event fires it for the fly. Init hides both animated
 * objects, and the play methods activate them again.
 */
using Spine.Unity;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G57_SymbolPrefabsCtrl : MonoBehaviour
    {
        /// <summary>
        /// 飛翔Spine動畫.
        /// </summary>
        [SerializeField]
        SkeletonAnimation m_SpineObj = null;

        /// <summary>
        /// 對應象徵的Sprite.
        /// </summary>
        [SerializeField]
        UISprite m_SymbolSprite = null;

        /// <summary>
        /// 其他Sprite.
        /// </summary>
        [SerializeField]
        UISprite[] m_OtherSpriteAry = null;

        /// <summary>
        /// 動畫.
        /// </summary>
        [SerializeField]
        private Animator m_SymbolAni = null;

        /// <summary>
        /// 記錄用子物件.
        /// </summary>
        private SymbolEx m_SymbolTemp = null;

        /// <summary>
        /// 播放完成CALLBACK.
        /// </summary>
        private Action m_EffectCompleteCallback = null;

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            if (m_SymbolAni != null)
            {
                m_SymbolAni.gameObject.SetActive(false);
            }

            if (m_SpineObj != null)
            {
                // The Spine object is switched on and then off, so it ends up inactive.
                m_SpineObj.gameObject.SetActive(true);
                m_SpineObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 設置Sprite.
        /// </summary>
        /// <param name="spName"></param>
        /// <param name="OnComplete"></param>
        public void SetSpriteAndPlayAni(string spName, Action OnComplete)
        {
            // A null or empty name keeps the sprite already shown.
            if (!string.IsNullOrEmpty(spName) && m_SymbolSprite != null)
            {
                m_SymbolSprite.spriteName = spName;
            }

            m_EffectCompleteCallback = OnComplete;
            m_SymbolAni.gameObject.SetActive(true);
            // Plays by state hash 0 on the Animator.
            m_SymbolAni.Play(0);
        }

        /// <summary>
        /// 設置Sprite.
        /// </summary>
        /// <param name="spName"></param>
        /// <param name="StateName"></param>
        /// <param name="OnComplete"></param>
        public void SetSpriteAndPlayAni(string spName, string StateName, int LayerIndex, Action OnComplete)
        {
            if (!string.IsNullOrEmpty(spName) && m_SymbolSprite != null)
            {
                m_SymbolSprite.spriteName = spName;
            }

            m_EffectCompleteCallback = OnComplete;
            // PlayAssignAni does nothing without an Animator; in that case OnComplete is stored
            // but this call never fires it.
            PlayAssignAni(StateName, LayerIndex);
        }

        public void PlaySpineFly(SymbolEx SymObj, Action OnComplete)
        {
            // Kept so the "start" event can hide this symbol's sprite.
            m_SymbolTemp = SymObj;
            int symbolID = SymObj.SymbolInfo.SymbolID;
            m_SpineObj.gameObject.SetActive(true);

            // 改為動態換裝.
            switch (symbolID)
            {
                // Symbols S14 to S18 select the matching Spine skin; any other ID keeps the skin
                // already set.
                case CSFT_SYMBOL_ID.S14_WHITE_A:
                    m_SpineObj.skeleton.SetSkin("A");
                    break;
                case CSFT_SYMBOL_ID.S15_BLACK_K:
                    m_SpineObj.skeleton.SetSkin("K");
                    break;
                case CSFT_SYMBOL_ID.S16_BLACK_Q:
                    m_SpineObj.skeleton.SetSkin("Q");
                    break;
                case CSFT_SYMBOL_ID.S17_BLACK_J:
                    m_SpineObj.skeleton.SetSkin("J");
                    break;
                case CSFT_SYMBOL_ID.S18_WHITE_10:
                    m_SpineObj.skeleton.SetSkin("10");
                    break;
            }

            string aniFlyName = "Symbol_Fly";
            // Reseeds Unity's global generator from a new GUID's hash. Range(0, 3) returns 0, 1 or
            // 2, and only 2 changes the name, so 0 and 1 play "Symbol_Fly" and 2 plays
            // "Symbol_Fly2".
            UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
            int random = UnityEngine.Random.Range(0, 3);
            if (random > 1)
            {
                aniFlyName += random.ToString();
            }

            UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
            // Sets a random playback speed between 0.6 and 1.0, so flies started together do not
            // move in step.
            m_SpineObj.timeScale = UnityEngine.Random.Range(0.6f, 1.0f);

            m_EffectCompleteCallback = OnComplete;
            // The handler removes itself at the "symbol" event, so the completion action fires
            // once per fly.
            m_SpineObj.state.Event += OnFlyEvent;
            m_SpineObj.state.SetAnimation(0, aniFlyName, false);
        }

        /// <summary>
        /// 停留播放動畫
        /// </summary>
        public void StopAniLoop()
        {
            if (m_SymbolAni != null)
            {
                // Sets the StopLoop trigger; whether the loop actually ends depends on the
                // Animator controller's transitions.
                m_SymbolAni.SetTrigger("StopLoop");
            }
        }

        /// <summary>
        /// 播放指定動畫.
        /// </summary>
        /// <param name="StateName"></param>
        /// <param name="LayerIndex"></param>
        public void PlayAssignAni(string StateName, int LayerIndex)
        {
            if (m_SymbolAni != null)
            {
                m_SymbolAni.gameObject.SetActive(true);
                m_SymbolAni.Play(StateName, LayerIndex);
            }
        }

        private void OnFlyEvent(Spine.TrackEntry TargetTrackEntry, Spine.Event e)
        {
            if (e.Data.Name == "symbol")
            {
                m_SpineObj.state.Event -= OnFlyEvent;
                if (m_EffectCompleteCallback != null)
                {
                    m_EffectCompleteCallback();
                }
            }
            else if(e.Data.Name == "start")
            {
                // The "start" event hides the original symbol's sprite while the fly plays over
                // it.
                m_SymbolTemp.GetSprite().enabled = false;
            }
        }

        /// <summary>
        /// ＡＮＩ播完時使用.
        /// </summary>
        public void OnAniComplete()
        {
            // Fires whatever the latest play stored; the slot is not cleared afterwards.
            if (m_EffectCompleteCallback != null)
            {
                m_EffectCompleteCallback();
            }
        }

        /// <summary>
        /// 取得特效總長.
        /// </summary>
        /// <returns></returns>
        public float GetEffectTime(int LayerIndex = 0)
        {
            // The Animator takes precedence and gives the current state's length on that layer at
            // call time. Otherwise the Spine track's AnimationTime is returned, and 0 if neither
            // exists.
            if (m_SymbolAni != null)
            {
                return m_SymbolAni.GetCurrentAnimatorStateInfo(LayerIndex).length;
            }

            if(m_SpineObj != null)
            {
                return m_SpineObj.state.GetCurrent(LayerIndex).AnimationTime;
            }

            return 0f;
        }

        /// <summary>
        /// 設置Wild深度.
        /// </summary>
        public void SetDepth(int Depth)
        {
            if (m_SymbolSprite != null)
            {
                m_SymbolSprite.depth = Depth;
            }

            // The other sprites are offset, not set. Example: Depth 11 with other sprites at
            // depths 2 and 3 gives 2+11+0=13 and 3+11+1=15.
            for (int i = 0, length = m_OtherSpriteAry.Length; i < length; i++)
            {
                m_OtherSpriteAry[i].depth += Depth + i;
            }
        }

        /// <summary>
        /// 取得動畫物件.
        /// </summary>
        /// <returns></returns>
        public Animator GetAnimator()
        {
            return m_SymbolAni;
        }

        /// <summary>
        /// 取得對應圖片.
        /// </summary>
        /// <returns></returns>
        public UISprite GetSprite()
        {
            return m_SymbolSprite;
        }

        public bool CheckHasState(int LayerIndex, string StateName)
        {
            // Converts the state name to the Animator's hash and asks m_SymbolAni whether that
            // state exists; the result is also logged.
            int nameHash = Animator.StringToHash(StateName);
            bool isHasState = m_SymbolAni.HasState(0, nameHash);
            Debug.Log("<color='#b5d87b'>(KILL) " + gameObject.name + " isHasState(" + StateName +") = " + isHasState + "</color>", Debug.PrintLevel.all);

            return isHasState; 
        }
    }
}
