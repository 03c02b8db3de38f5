/*
 * Tracks collected tiles of one suit on a row of dark and light slots. AddCollect claims the next
 * slot and returns its world position at once, while LightSuit lights slots after a delay; two
 * separate counters track claimed and lit slots. When the lit count is one short of the slot
 * count, the ready effects and a ready sound play. At the full count the win object shows, the
 * ready effects stop and a win sound plays. The sound names depend on whether the suit index is at
 * most 2. InitCollect must run first to supply the audio manager.
 */
namespace MiniJPGame
{
    using System.Collections;
    using UnityEngine;

    public class SuitCollect : MonoBehaviour
    {
        public GameObject[] m_ReadyEffectGO;
        public CollectTile[] m_CollectTilesGOAry;
        public GameObject m_mahjongWinGO;

        public int m_iCollectPosIdx;
        public int m_iCollectLightIdx;
        /// <summary>
        /// Set by AddCollect when the claimed count is one short of full, before the lights catch
        /// up.
        /// </summary>
        bool m_bIsReady;
        AudioCtrlManager m_audioMgr;

        //-------------------[SFX]
        int m_iSuitIdx;
        //-------------------------

        public bool IsReady()
        {
            return m_bIsReady;
        }

        public void InitCollect(AudioCtrlManager _audioMgr, int _suitIdx)
        {
            m_audioMgr = _audioMgr;
            m_iSuitIdx = _suitIdx;
            ResetCollect();
        }

        /// <summary>
        /// Returns every slot to dark, zeroes both counters and hides the effects and the win
        /// object.
        /// </summary>
        public void ResetCollect()
        {
            m_iCollectPosIdx = 0;
            m_iCollectLightIdx = 0;
            m_bIsReady = false;
            for (int i = 0; i < m_ReadyEffectGO.Length; i++)
            {
                m_ReadyEffectGO[i].SetActive(false);
            }
            for (int i = 0; i < m_CollectTilesGOAry.Length; i++)
            {
                m_CollectTilesGOAry[i].Dark.SetActive(true);
                m_CollectTilesGOAry[i].Light.SetActive(false);
            }
            m_mahjongWinGO.SetActive(false);
        }

        public void CloseReadyEffect(float _delayTime)
        {
            StartCoroutine(CloseReadyEffectCR(_delayTime));
        }

        /// <summary>
        /// Acts on the lit count after the delay: one short of full hides the ready effects, and
        /// full also hides the win object.
        /// </summary>
        public IEnumerator CloseReadyEffectCR(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            if (m_iCollectLightIdx == (m_CollectTilesGOAry.Length - 1))
            {
                for (int i = 0; i < m_ReadyEffectGO.Length; i++)
                {
                    m_ReadyEffectGO[i].SetActive(false);
                }
            }
            if (m_iCollectLightIdx == m_CollectTilesGOAry.Length)
            {
                m_mahjongWinGO.SetActive(false);
                for (int i = 0; i < m_ReadyEffectGO.Length; i++)
                {
                    m_ReadyEffectGO[i].SetActive(false);
                }
            }
        }

        public Vector3 AddCollect(float _delayTime)
        {
            Vector3 vecPos = Vector3.zero;
            // Once all slots are claimed, it returns Vector3.zero and starts no lighting.
            if (m_iCollectPosIdx >= m_CollectTilesGOAry.Length)
                return vecPos;
            if (m_iCollectPosIdx < m_CollectTilesGOAry.Length)
                vecPos = m_CollectTilesGOAry[m_iCollectPosIdx].Dark.transform.position;
            m_iCollectPosIdx++;
            // Example with 3 slots: the second call sets ready, and the third claims the last
            // slot.
            if (m_iCollectPosIdx == (m_CollectTilesGOAry.Length - 1))
            {
                m_bIsReady = true;
            }
            // Each call schedules its own delayed lighting step.
            StartCoroutine(LightSuit(_delayTime));
            return vecPos;
        }

        IEnumerator LightSuit(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            m_iCollectLightIdx++;
            // Relights every slot up to the new count, not only the newest; the bounds check skips
            // counts past the array.
            for (int i = 0; i < m_iCollectLightIdx; i++)
            {
                if (i < m_CollectTilesGOAry.Length)
                {
                    m_CollectTilesGOAry[i].Dark.SetActive(false);
                    m_CollectTilesGOAry[i].Light.SetActive(true);
                }
            }
            if (m_iCollectLightIdx == (m_CollectTilesGOAry.Length - 1))
            {
                for (int i = 0; i < m_ReadyEffectGO.Length; i++)
                {
                    m_ReadyEffectGO[i].SetActive(true);
                }

                // Suit indexes 0 to 2 play one ready sound, and any higher index plays the other.
                if (m_iSuitIdx <= 2)
                {
                    //PlaySFX.
                    m_audioMgr.PlaySound("MJReadyJP", true, false);
                }
                else
                {
                    //PlaySFX.
                    m_audioMgr.PlaySound("MJReadyBonus", true, false);
                }
            }
            if (m_iCollectLightIdx == m_CollectTilesGOAry.Length)
            {
                m_mahjongWinGO.SetActive(true);
                for (int i = 0; i < m_ReadyEffectGO.Length; i++)
                {
                    m_ReadyEffectGO[i].SetActive(false);
                }

                if (m_iSuitIdx <= 2)
                {
                    //PlaySFX.
                    m_audioMgr.PlaySound("MJWin2", true, false);
                }
                else
                {
                    //PlaySFX.
                    m_audioMgr.PlaySound("MJWin1", true, false);
                }
            }
        }

        /// <summary>
        /// Hides the effects without changing the counters or slot lights.
        /// </summary>
        public void CloseAllEffect()
        {
            m_mahjongWinGO.SetActive(false);
            for (int i = 0; i < m_ReadyEffectGO.Length; i++)
            {
                m_ReadyEffectGO[i].SetActive(false);
            }
        }
    }
}
