/*
 * The view of one enemy symbol. It picks a sprite variant from its id, sets layer depths, fires
 * the Animator triggers "waitloop", "disappear" and "fight", and flies to a world position while
 * reporting shadow points along the way. The disappear animation ends in
 * OnDisappearEffectFinished, which passes this transform to the stored callback that owners use to
 * despawn it. Tween ids are built from the GameObject name, so OnDestroy kills only this object's
 * tweens unless names repeat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G60_SpecialSymbol : MonoBehaviour
    {
        [HideInInspector] public int SymbolID;
        [SerializeField] Animator m_Animator;
        [SerializeField] UISprite m_Sprite = default;
        [SerializeField] UIMultiAtlasAnimation m_SpriteAni;
        [SerializeField] GameObject m_FireParticle = default;
        [SerializeField] NGUISpriteChange m_SpriteChange = default;
        [SerializeField] NGUISpriteChange m_LightSpriteChange = default;
        UISprite m_LightSprite = default;
        UISprite m_FireSprite = default;

        /// <summary>
        /// Set by both SetShadowStatus and ShowMoveEffect; the last one set is the one used.
        /// </summary>
        private Action<Transform> Event_AfterDisappearEvent;
        string m_MoveTweenKey = string.Empty;
        string m_ScaleTweenKey = string.Empty;

        void Awake()
        {
            Init();
        }

        void OnDestroy()
        {
            if (DOTween.IsTweening(m_MoveTweenKey))
            {
                DOTween.Kill(m_MoveTweenKey);
            }

            if (DOTween.IsTweening(m_ScaleTweenKey))
            {
                DOTween.Kill(m_ScaleTweenKey);
            }
        }

        public void Init()
        {
            if (m_SpriteAni != null)
            {
                m_SpriteAni.gameObject.SetActive(false);
            }

            m_MoveTweenKey = gameObject.name + "_FightMoveTweenKey";
            m_ScaleTweenKey = gameObject.name + "_FightScaleTweenKey";

            if (m_LightSpriteChange != null)
            {
                m_LightSprite = m_LightSpriteChange.GetComponent<UISprite>();
            }

            if (m_FireParticle != null)
            {
                m_FireSprite = m_FireParticle.GetComponent<UISprite>();
                m_FireParticle.SetActive(false);
            }
        }

        public void SetSprite(int SymID)
        {
            SymbolID = SymID;

            // Variant index is id − 11, e.g. id 11 gives 0 and id 14 gives 3.
            var symIndex = SymID - 11;

            // Monkey King
            if (m_SpriteChange != null)
            {
                m_SpriteChange.ChangeSprite(symIndex);
            }

            // Light
            if (m_LightSpriteChange != null)
            {
                m_LightSpriteChange.ChangeSprite(symIndex);
                // The light starts almost invisible at alpha 0.05.
                m_LightSprite.alpha = 0.05f;
            }
        }

        public void SetMainStatus()
        {
            // Id 10 keeps its depth; other ids go to 80, with the light at 81 and the fire at 79.
            if(SymbolID != 10)
            {
                SetDepth(80);
            }            
        }

        public void SetShadowStatus(Action<Transform> AfterDisappearEvent)
        {
            Event_AfterDisappearEvent = AfterDisappearEvent;
            // Depth 5 puts shadows under the main symbols at 80. This needs m_LightSprite, which
            // is set only when m_LightSpriteChange is assigned.
            SetDepth(5);            

            m_LightSprite.alpha = 0.05f;
            
            ShowFireEffect();
            // Shadows start fading at once; the callback returns them to the pool when the fade
            // ends.
            ShowDisappearEffect();
        }

        public void ShowLoopEffect()
        {
            SetMainStatus();
            ShowFireEffect();
            m_Animator.SetTrigger("waitloop");
        }

        public void ShowFireEffect()
        {
            if (m_FireParticle != null)
            {
                m_FireParticle.SetActive(true);
            }
        }

        public void ShowDisappearEffect()
        {
            m_Animator.SetTrigger("disappear");
        }

        public void ShowBingoEffect(List<MultiSpriteData> SpriteList)
        {
            if(m_SpriteAni != null)
            {
                if(SpriteList != null)
                {
                    m_SpriteAni.SetList(SpriteList);
                }
                
                // The static sprite is hidden by alpha while the frame animation plays;
                // StopBingoEffect brings the alpha back to 1.
                m_Sprite.alpha = 0.001f;
                m_SpriteAni.gameObject.SetActive(true);
                m_FireParticle.SetActive(false);
                m_SpriteAni.Play(true);
            }            
        }

        public void StopBingoEffect()
        {
            if (m_SpriteAni != null)
            {
                m_SpriteAni.Stop();
                m_Sprite.alpha = 1f;
                m_SpriteAni.gameObject.SetActive(false);
            }
        }

        public void ShowFightEffect() 
        {
            m_Animator.SetTrigger("fight");
        }
              
        public float ShowMoveEffect(
            float MovePerFrameTime, 
            float DelayTime, 
            Vector3 WorldPos, 
            float IconWidth, 
            float RootScale, 
            Action<G60_SpecialSymbol> UpdateEvent, 
            Action<G60_SpecialSymbol> AddEnemyEvent,
            Action<Transform> DespawnEvent
            )
        {
            Event_AfterDisappearEvent = DespawnEvent;

            // Target scale makes the drawn width match IconWidth, e.g. 120 / (100 × 0.8) = 1.5,
            // applied evenly on all axes.
            var sy = IconWidth / (m_Sprite.width * RootScale);
            
            var distance = UnityEngine.Vector3.Distance(this.transform.position, WorldPos);
            // E.g. 0.4 s per unit over 2.5 units gives a 1 s flight.
            var duration = MovePerFrameTime * distance;
            float createShadowGapDistance = 0.5f;

            // Shadow spacing by distance: 2 or more → /10, 1 to 2 → /6, 0.5 to 1 → /3, otherwise
            // /1.25. For example, 2.5 units gives a gap of 0.25, or about ten shadows.
            if(distance >= 2)
            {
                createShadowGapDistance = distance / 10;
            }
            else if(distance >= 1)
            {
                createShadowGapDistance = distance / 6;
            }
            else if (distance >= 0.5f)
            {
                createShadowGapDistance = distance / 3;
            }
            else
            {
                createShadowGapDistance = distance / 1.25f;
            }

            PlayEnemyMoveAudio();

            Debug.Log("Move!! " + gameObject.name + " : distance = " + distance + " | Per " + createShadowGapDistance + " Create Shadow", Debug.PrintLevel.all);

            float gapDistance = 0;
            Vector3 lastPosition = this.transform.position;

            // Scale and move share the same duration, delay and ease, so the symbol reaches full
            // size as it arrives.
            this.transform.DOScale(sy, duration).SetDelay(DelayTime).SetEase(Ease.OutCubic).SetId(m_ScaleTweenKey);            
            this.transform.DOMove(WorldPos, duration).SetDelay(DelayTime).SetEase(Ease.OutCubic).OnUpdate(
                    () =>
                    {
                        // Measured from the last shadow point, so shadows stay evenly spaced even
                        // though the ease changes the speed.
                        gapDistance = Vector3.Distance(this.transform.position, lastPosition);
                        if (gapDistance >= createShadowGapDistance)
                        {
                            UpdateEvent(this);
                            lastPosition = this.transform.position;
                        }
                    }
                ).OnComplete(() =>
                {
                    // On arrival the symbol plays its disappear animation and reports to the
                    // caller; the despawn callback fires later, when that animation finishes.
                    ShowDisappearEffect();
                    if (AddEnemyEvent != null)
                    {
                        AddEnemyEvent(this);
                    }                    
                }).SetId(m_MoveTweenKey);

            return duration;
        }

        /// <summary>
        /// The light is drawn one layer above the base and the fire one layer below.
        /// </summary>
        void SetDepth(int BaseDepth = 100)
        {
            if (m_Sprite != null)
            {
                m_Sprite.depth = BaseDepth;
            }
            if (m_LightSprite != null)
            {
                m_LightSprite.depth = BaseDepth + 1;
            }
            if (m_FireSprite != null)
            {
                m_FireSprite.depth = BaseDepth - 1;
            }
        }

        public void OnDisappearEffectFinished()
        {
            if(Event_AfterDisappearEvent != null)
            {
                Event_AfterDisappearEvent(this.transform);
            }
        }

        private void PlayEnemyMoveAudio()
        {
            SlotAudioManager.Instance.PlayOnce("monkey_fg_symbolmove", null, true);
        }
    }
}
