/*
 * A slot reel symbol component that shows a UISprite and carries the symbol's ID, sprite index and
 * type. It swaps the picture either by index through the sprite changer or by atlas and sprite
 * name, and each swap is recorded as the "origin" sprite that later reverts return to. Frame
 * animations run on a UIMultiAtlasAnimation that is created on this object when needed, or on one
 * the caller hands in. Prefab effects are added as child objects. Init must run first, because
 * ChangeSymbol, ChangeSprite and SetNowSpriteToOrigin use the sprite, SymbolInfo and origin record
 * that it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class SymbolEx : MonoBehaviour
    {
        /// <summary>
        /// Created by Init. ChangeSymbol copies values into this instance instead of keeping the
        /// caller's object.
        /// </summary>
        [NonSerialized]
        public SymbolInfomation  SymbolInfo;
        protected UISprite m_Sprite;
        protected NGUISpriteChange m_SpriteChanger;

        /// <summary>
        /// Set while m_AnimationCtrl points to an animation passed into
        /// PlayAnimation(UIMultiAtlasAnimation). The other play and set methods then drop that
        /// reference and fetch this object's own component instead.
        /// </summary>
        private bool m_IsNotSymbolAniCtrl = false;

        private UIMultiAtlasAnimation m_AnimationCtrl;
        private GameObject m_EffectObj;
        /// <summary>
        /// The atlas and sprite name that RevertSpriteToOrigin and RevertOriginalAtlas go back to.
        /// ChangeSymbol, ChangeSprite and SetNowSpriteToOrigin overwrite it with the current
        /// sprite.
        /// </summary>
        private UISpriteAtlasData m_OriginSpriteData;

        /// <summary>
        /// Returns an empty string when no sprite is cached, for example before Init or after
        /// OnDestroy.
        /// </summary>
        public string SpriteName
        {
            get
            {
                if (m_Sprite != null)
                {
                    return m_Sprite.spriteName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Clears the origin record and resets the animation controller, then drops all cached
        /// references.
        /// </summary>
        private void OnDestroy()
        {
            if(m_OriginSpriteData != null)
            {
                m_OriginSpriteData.AtlasData = null;
                m_OriginSpriteData.SpriteName = null;
                m_OriginSpriteData = null;
            }

            if (m_AnimationCtrl != null)
            {
                m_AnimationCtrl.Reset();
                m_AnimationCtrl = null;
            }

            m_EffectObj = null;
            m_Sprite = null;
            m_SpriteChanger = null;
        }

        /// <summary>
        /// The UISprite must be present, because the origin record is built from its atlas and name
        /// as configured on the object.
        /// </summary>
        public void Init()
        {
            m_SpriteChanger = GetComponent<NGUISpriteChange>();
            m_Sprite = GetComponent<UISprite>();
            m_AnimationCtrl = GetComponent<UIMultiAtlasAnimation>();
            SymbolInfo = new SymbolInfomation();
            m_OriginSpriteData = new UISpriteAtlasData(m_Sprite.atlas ,m_Sprite.spriteName);
        }

        /// <summary>
        /// The three info fields are copied even when the method returns early. With five sprites
        /// in the changer, index 5 returns without resizing, index -1 keeps the current sprite but
        /// still resizes, and index 2 switches the sprite, makes it the new origin, then resizes.
        /// </summary>
        public virtual void ChangeSymbol(SymbolInfomation Info)
        {
            SymbolInfo.SymbolID = Info.SymbolID;
            SymbolInfo.SpriteIndex = Info.SpriteIndex;
            SymbolInfo.Type = Info.Type;

            if (m_SpriteChanger == null)
            {
                return;
            }
            if (SymbolInfo.SpriteIndex >= m_SpriteChanger.m_sprites.Count)
            {
                return;
            }
            if (SymbolInfo.SpriteIndex != -1)
            {
                m_SpriteChanger.ChangeSprite(SymbolInfo.SpriteIndex);
                SetNowSpriteToOrigin();
            }

            ReSize();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetSpriteEnable(bool _bEnable)
        {
            m_Sprite.enabled = _bEnable;
        }

        /// <summary>
        /// Looks the sprite up again if it is not cached, so this method works before Init.
        /// </summary>
        public void ReSize()
        {
            if (m_Sprite == null)
            {
                m_Sprite = gameObject.GetComponent<UISprite>();
            }

            Vector3 tLocalPosition = this.transform.localPosition;

            m_Sprite.MakePixelPerfect();

            //如果位置有改變的話, 就把原本的給賦值回來
            this.transform.localPosition = tLocalPosition;
        }

        /// <summary>
        /// A null atlas, or a null or empty name, leaves that part unchanged. Either way, whatever
        /// the sprite ends up showing becomes the origin.
        /// </summary>
        public void ChangeSprite(UIAtlas AtlasObj, string SpriteNameValue)
        {
            if(AtlasObj != null)
            {
                m_Sprite.atlas = AtlasObj;
            }
            if(SpriteNameValue != null && SpriteNameValue.Length > 0)
            {
                m_Sprite.spriteName = SpriteNameValue;
            }

            SetNowSpriteToOrigin();
        }

        public void ChangeAtlas(UIAtlas AtlasObj)
        {
            m_Sprite.atlas = AtlasObj;
        }

        /// <summary>
        /// Loads atlases and frames without playing them. The borrowed-animation flag is left as it
        /// is.
        /// </summary>
        public UIMultiAtlasAnimation SetAnimation(UIAtlas[] AtlasAry, List<MultiSpriteData> SpriteList)
        {
            if (m_IsNotSymbolAniCtrl)
            {
                m_AnimationCtrl = null;
            }

            if (m_AnimationCtrl == null)
            {
                m_AnimationCtrl = NGUITools.AddMissingComponent<UIMultiAtlasAnimation>(gameObject);
            }
            m_AnimationCtrl.ResetAtlas(AtlasAry);
            m_AnimationCtrl.SetList(SpriteList);

            return m_AnimationCtrl;
        }

        /// <summary>
        /// Replaces any earlier finish callback, even with null, and resumes using this object's
        /// own animation component.
        /// </summary>
        public UIMultiAtlasAnimation PlayAnimation(bool IsLoop = false, Action<UIMultiAtlasAnimation> Callback = null)
        {
            if (m_IsNotSymbolAniCtrl)
            {
                m_AnimationCtrl = null;
            }

            if (m_AnimationCtrl == null)
            {
                m_AnimationCtrl = NGUITools.AddMissingComponent<UIMultiAtlasAnimation>(gameObject);
            }

            m_IsNotSymbolAniCtrl = false;

            m_AnimationCtrl.IsLoop = IsLoop;
            m_AnimationCtrl.Event_PlayFinished = Callback;
            m_AnimationCtrl.Play(true);

            return m_AnimationCtrl;
        }

        /// <summary>
        /// Uses the caller's animation instead of this object's component. Turning it off and on
        /// makes Unity run its OnDisable and OnEnable before Play.
        /// </summary>
        public UIMultiAtlasAnimation PlayAnimation(UIMultiAtlasAnimation currentAni)
        {
            m_AnimationCtrl = currentAni;
            m_IsNotSymbolAniCtrl = true;

            m_AnimationCtrl.enabled = false;
            m_AnimationCtrl.enabled = true;
            m_AnimationCtrl.Play(true);

            return m_AnimationCtrl;
        }

        /// <summary>
        /// Restores the origin sprite before the new atlases and frame list are applied, when the
        /// data asks for it.
        /// </summary>
        public UIMultiAtlasAnimation PlayAnimation(UIAnimationData AniData)
        {
            if (m_IsNotSymbolAniCtrl)
            {
                m_AnimationCtrl = null;
            }

            if (m_AnimationCtrl == null)
            {
                m_AnimationCtrl = NGUITools.AddMissingComponent<UIMultiAtlasAnimation>(gameObject);
            }

            if(AniData.IsSetOriginSpriteData)
            {
                m_AnimationCtrl.SetOriginSprite();
            }

            m_AnimationCtrl.ResetAtlas(AniData.AtlasAry);
            m_AnimationCtrl.SetList(AniData.SpriteList);
            m_AnimationCtrl.IsLoop = AniData.IsLoop;
            m_AnimationCtrl.IsFixedSpriteSize = AniData.IsFixedSpriteSize;
            m_AnimationCtrl.ChangeFramePerSecond(AniData.FramePerSecond);
            m_AnimationCtrl.Event_PlayFinished = AniData.Callback;

            m_IsNotSymbolAniCtrl = false;
            m_AnimationCtrl.Play(true);

            return m_AnimationCtrl;
        }
          
        /// <summary>
        /// Picks frames by sprite name prefix instead of an explicit frame list.
        /// </summary>
        public UIMultiAtlasAnimation PlayAnimation(UIAtlas[] AtlasAry, string SpriteNamePrefix, 
           bool IsLoop = false, Action<UIMultiAtlasAnimation> Callback = null)
        {
            if (m_IsNotSymbolAniCtrl)
            {
                m_AnimationCtrl = null;
            }

            if (m_AnimationCtrl == null)
            {
                m_AnimationCtrl = NGUITools.AddMissingComponent<UIMultiAtlasAnimation>(gameObject);
            }
            m_AnimationCtrl.ResetAtlas(AtlasAry);
            m_AnimationCtrl.ResetSpriteName(SpriteNamePrefix);
            m_AnimationCtrl.IsLoop = IsLoop;
            m_AnimationCtrl.Event_PlayFinished = Callback;

            m_IsNotSymbolAniCtrl = false;
            m_AnimationCtrl.Play(true);

            return m_AnimationCtrl;
        }

        /// <summary>
        /// Adds a new child instance, unless EffectPrefabs is the very object already held, such as
        /// one set through SetPlayAnimationGameObject. In that case the object is only moved to the
        /// given position.
        /// </summary>
        public GameObject PlayAnimation(GameObject EffectPrefabs, Vector3 EffectLocalPosition)
        {
            if (EffectPrefabs!=m_EffectObj)
            {
                m_EffectObj = NGUITools.AddChild(gameObject, EffectPrefabs);
            }
            m_EffectObj.transform.localPosition = EffectLocalPosition;

            return m_EffectObj;
        }

        /// <summary>
        /// Hides the symbol by clearing its sprite name. The origin record is not touched, so
        /// StopAnimation can restore the symbol.
        /// </summary>
        public GameObject PlayAnimationWithHideMainSymbol(GameObject EffectPrefabs, Vector3 EffectLocalPosition)
        {
            PlayAnimation(EffectPrefabs,  EffectLocalPosition);
            m_Sprite.spriteName = string.Empty;
            return m_EffectObj;
        }

        public void SetPlayAnimationGameObject(GameObject EffectObj)
        {
            m_EffectObj = EffectObj;
        }

        /// <summary>
        /// Destroying the effect also restores the origin sprite. The frame animation is only
        /// stopped, not reset, and the sprite is reverted only when an effect existed.
        /// </summary>
        public void StopAnimation()
        {
            if (m_EffectObj != null)
            {
                UnityEngine.Object.Destroy(m_EffectObj);
                m_EffectObj = null;

                RevertSpriteToOrigin();
            }

            if (m_AnimationCtrl != null)
            {
                m_AnimationCtrl.Stop();
            }
        }

        /// <summary>
        /// Passes a null name, so only the atlas changes. ChangeSprite then records that atlas with
        /// the current name as the origin.
        /// </summary>
        public void RevertOriginalAtlas()
        {
            if (m_OriginSpriteData != null)
            {
                ChangeSprite(m_OriginSpriteData.AtlasData, null);
            }
        }

        public void RevertSpriteToOrigin()
        {
            if (m_OriginSpriteData != null)
            {
                ChangeSprite(m_OriginSpriteData.AtlasData, m_OriginSpriteData.SpriteName);
                m_Sprite.MakePixelPerfect();
            }
        }

        /// <summary>
        /// Throws if Init has not run, because the origin record would not exist yet.
        /// </summary>
        public void SetNowSpriteToOrigin()
        {
            m_OriginSpriteData.ResetAtlasData(m_Sprite.atlas, m_Sprite.spriteName);
        }

        /// <summary>
        /// Unlike StopAnimation, this also resets the animation and leaves the effect object and
        /// sprite as they are.
        /// </summary>
        public void ResetAnimationAndSprite()
        {
            if(m_AnimationCtrl != null)
            {
                m_AnimationCtrl.Stop();
                m_AnimationCtrl.Reset();
            }
        }

        /// <summary>
        /// Adds the animation component if none is cached, so callers always get a controller back.
        /// </summary>
        public UIMultiAtlasAnimation GetAnimationCtrl()
        {
            if(m_AnimationCtrl == null)
            {
                m_AnimationCtrl = NGUITools.AddMissingComponent<UIMultiAtlasAnimation>(gameObject);
            }

            return m_AnimationCtrl;
        }

        /// <summary>
        /// Returns null before Init has cached the sprite.
        /// </summary>
        public UISprite GetSprite()
        {
            return m_Sprite;
        }
    }
}
