/*
 * Holds one frame animation per wheel index that stands in for the moving symbols while a wheel
 * spins with a fake controller. Awake hides every animation. WheelEx shows and plays the one for
 * its index when spinning starts, then hides and stops it when stopping begins. The other methods
 * swap the sprite name or sprite data list on every animation or on one index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class WheelFakeRotControllerEx : MonoBehaviour
    {
        [SerializeField] private UIMultiAtlasAnimation[] m_FakeAnimationAry;
        [SerializeField] private bool m_IsRandomStartIndex = false;
        [SerializeField] private int m_MaxFrameIndex = 30;

        private void Awake()
        {
            SetAllFakeSpritesEnable(false);
        }

        public void SetSingleFakeSpriteStart(int WheelIndex)
        {
            // WheelIndex indexes the animation array directly, so each wheel's index needs a
            // matching entry.
            m_FakeAnimationAry[WheelIndex].gameObject.SetActive(true);
            if (m_IsRandomStartIndex)
            {
                // Reseeds Unity's shared random state from a new GUID's hash on every call, so the
                // start frame changes between spins; this also replaces the seed that any other
                // user of UnityEngine.Random sees.
                UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
                // The int overload excludes its maximum, so starts fall in 0 to m_MaxFrameIndex -
                // 1, which is 0 to 29 by default.
                int tRandomStart = UnityEngine.Random.Range(0, m_MaxFrameIndex);
                m_FakeAnimationAry[WheelIndex].SetStartIndex(tRandomStart);
            }
            m_FakeAnimationAry[WheelIndex].Play(false);
        }

        public void SetSingleFakeSpriteStop(int WheelIndex)
        {
            // Deactivates before stopping, the reverse of the start order.
            m_FakeAnimationAry[WheelIndex].gameObject.SetActive(false);
            m_FakeAnimationAry[WheelIndex].Stop();
        }

        /// <summary>
        /// Only activates the objects; unlike SetSingleFakeSpriteStart it does not call Play or
        /// pick a start frame.
        /// </summary>
        public void SetAllFakeSpriteStart()
        {
            SetAllFakeSpritesEnable(true);
        }

        private void SetAllFakeSpritesEnable(bool IsEnable)
        {
            for (int i = 0, iLen = m_FakeAnimationAry.Length; i < iLen; i++)
            {
                m_FakeAnimationAry[i].gameObject.SetActive(IsEnable);
            }
        }

        public void SetAllSymbolAnimSprite(String FakeSpriteName)
        {
            for(int i = 0; i < m_FakeAnimationAry.Length; i++)
            {
                m_FakeAnimationAry[i].ResetSpriteName(FakeSpriteName);
            }
        }

        public void SetAllSymbolAnimSprite(List<MultiSpriteData> AniSpriteDataList)
        {
            for(int i = 0; i < m_FakeAnimationAry.Length; i++)
            {
                m_FakeAnimationAry[i].SetList(AniSpriteDataList);
            }
        }

        public void SetSymbolAnimSprite(int Index, String FakeSpriteName)
        {
            m_FakeAnimationAry[Index].ResetSpriteName(FakeSpriteName);
        }

        public void SetSymbolAnimSprite(int Index, List<MultiSpriteData> AniSpriteDataList)
        {
            m_FakeAnimationAry[Index].SetList(AniSpriteDataList);
        }
    }
}
