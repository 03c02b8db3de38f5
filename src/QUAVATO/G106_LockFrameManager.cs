/*
 * Controls lock frames laid over a 3×3 grid of reel cells. CreateLockFrame sets which frames are
 * visible, CheckSymbolIntoTheLockFrame tests whether an active frame covers a given wheel/symbol
 * position, and ClearAllLockFrame hides them all. The UnlockFrame coroutine moves a particle to
 * one frame, hides that frame and plays the unlock animator, then turns both effects off. Frame
 * index i maps to a 1-based [wheel, symbol] pair through the dictionary.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G106_LockFrameManager : MonoBehaviour
    {
        [Header("鎖定框特效")]
        [SerializeField]
        private GameObject m_MoveParticleGObj;
        /// <summary>
        /// Used both as the DOMove duration and as the wait before the frame is hidden.
        /// </summary>
        private float m_MoveParticleDuration = 0.25f;
        [SerializeField]
        private Animator m_UnlockFrameAnimator;
        [SerializeField]
        private AnimationClip m_UnlockFrameAnimClip;
        /// <summary>
        /// Extra wait after the unlock clip length, before the effects are switched off.
        /// </summary>
        private float m_fUnlockFrameAfterDelayTime = 0.5f;

        [Header("鎖定框相關")]
        [SerializeField]
        private GameObject[] m_LockFrameGObj;
        /// <summary>
        /// 鎖定框的index對應的輪盤圖塊
        /// </summary>
        private Dictionary<int, int[]> m_LockFrameIndexToWheelPosMappingDic = new Dictionary<int, int[]>
        {
            {0, new int[2]{1,1} },
            {1, new int[2]{1,2} },
            {2, new int[2]{1,3} },
            {3, new int[2]{2,1} },
            {4, new int[2]{2,2} },
            {5, new int[2]{2,3} },
            {6, new int[2]{3,1} },
            {7, new int[2]{3,2} },
            {8, new int[2]{3,3} },
        };

        /// <summary>
        /// Loops over the argument's length, so a shorter array leaves the remaining frames
        /// unchanged.
        /// </summary>
        public void CreateLockFrame(bool[] _LockFramePos) //開啟鎖定框
        {
            for (int i=0;i< _LockFramePos.Length; i++)
            {
                m_LockFrameGObj[i].SetActive(_LockFramePos[i]);
            }

        }

        public IEnumerator UnlockFrame(int _iUnlockFramePos,Vector3 _ParticleStartPosV3)
        {
            m_MoveParticleGObj.transform.position = _ParticleStartPosV3;
            // The particle is placed while still inactive, and one end of frame passes before it
            // is enabled and moved.
            yield return new WaitForEndOfFrame();
            
            //移動特效開啟
            m_MoveParticleGObj.SetActive(true);
            m_MoveParticleGObj.transform.DOMove(m_LockFrameGObj[_iUnlockFramePos].transform.position, m_MoveParticleDuration);
            SlotAudioManager.Instance.PlayOnce(G106_AudioKey.free_game_unlock_feature.ToString());
                    
            yield return new WaitForSeconds(m_MoveParticleDuration); //等到移動結束

            //鎖定框消失
            m_LockFrameGObj[_iUnlockFramePos].SetActive(false);
            //鎖解除的特效開啟
            m_UnlockFrameAnimator.transform.position = m_LockFrameGObj[_iUnlockFramePos].transform.position;
            m_UnlockFrameAnimator.gameObject.SetActive(true);

            // The wait follows the clip's length, so the clip must match what the animator plays.
            yield return new WaitForSeconds(m_UnlockFrameAnimClip.length); //等到特效放完
            
            yield return new WaitForSeconds(m_fUnlockFrameAfterDelayTime); //再等一段時間

            //關閉所有特效
            m_MoveParticleGObj.SetActive(false);
            m_UnlockFrameAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// 根據所給的座標判斷是否有圖案進入鎖定狀態
        /// </summary>
        /// <param name="_iWheelIndex"></param>
        /// <param name="_SymbolIndex"></param>
        /// <returns></returns>
        public bool CheckSymbolIntoTheLockFrame(int _iWheelIndex,int _SymbolIndex)
        {
            // Inactive frames are skipped. Example: if only frame 4 is active, (2,2) returns true
            // and (1,1) returns false.
            for (int i=0;i<m_LockFrameGObj.Length; i++)
            {//輪詢所有鎖定框
                if (!m_LockFrameGObj[i].activeSelf)
                {
                    continue;
                }
                if (m_LockFrameIndexToWheelPosMappingDic[i][0] == _iWheelIndex
                    && m_LockFrameIndexToWheelPosMappingDic[i][1] == _SymbolIndex)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// 將鎖定框全部關閉
        /// </summary>
        public void ClearAllLockFrame()
        {
            for(int i=0;i< m_LockFrameGObj.Length; i++)
            {
                m_LockFrameGObj[i].SetActive(false);
            }
        }
    }
}
