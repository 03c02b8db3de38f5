/*
 * Tracks and animates the cloud covers of five wheels with four clouds each, keeping each wheel's
 * count of removed clouds in m_CloudsStatusAry. Free-game settings are stored as a whole array or
 * per wheel and applied by ShowAllClouds or ShowFGClouds, where ReShowByWheel hides the first
 * clouds up to the count. ShowCloudOut and ShowCloudIn remove or return single clouds by symbol
 * row, use each Animator's IsExist bool to avoid counting a cloud twice, and flag the data manager
 * to save. GetOpenFrameCount reports three base rows plus the opened count.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G92_CloudsCtrl : MonoBehaviour
    {
        [Serializable]
        class CloudItem
        {
            /// <summary>
            /// One Animator per cloud layer; each method plays a named state from its start and
            /// keeps IsExist in step with whether the cloud covers its cell.
            /// </summary>
            public Animator[] CloudAry;
            public void Stay(int Index)
            {
                CloudAry[Index].Play("stay", 0, 0);
                CloudAry[Index].SetBool("IsExist", true);
            }
            public void FlyIn(int Index)
            {
                CloudAry[Index].Play("in", 0, 0);
                CloudAry[Index].SetBool("IsExist", true);
            }
            public void FlyOut(int Index)
            {
                CloudAry[Index].Play("out", 0, 0);
                CloudAry[Index].SetBool("IsExist", false);
            }
            public void ScatterOut(int Index)
            {
                CloudAry[Index].Play("scatter_out", 0, 0);
                CloudAry[Index].SetBool("IsExist", false);
            }
            public void Hide(int Index)
            {
                CloudAry[Index].Play("hide", 0, 0);
                CloudAry[Index].SetBool("IsExist", false);
            }
            /// <summary>
            /// IsExist read back from the animator is the only per-cloud state; callers test it
            /// before changing the opened count.
            /// </summary>
            public bool CheckIsExist(int Index)
            {
                return CloudAry[Index].GetBool("IsExist");
            }
        }

        [SerializeField]
        CloudItem[] m_CloudsAry;

        /// <summary>
        /// 各輪雲的狀態
        /// </summary>
        short[] m_CloudsStatusAry;
        /// <summary>
        /// 各輪雲的狀態
        /// </summary>
        short[] m_FgCloudSetting;

        void Awake()
        {
            // Starts with every cloud present and zero opened on every wheel; needs at least five
            // items with at least four animators each.
            m_CloudsStatusAry = new short[5];
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    m_CloudsAry[i].Stay(j);
                }
            }
        }

        #region FGCloudsFunction

        /// <summary>
        /// Keeps the caller's array reference, which also acts as the floor that ShowCloudIn will
        /// not go below.
        /// </summary>
        public void SetFGCloudsStatus(short[] StatusAry)
        {
            m_FgCloudSetting = StatusAry;
        }

        /// <summary>
        /// Creates a zeroed five-wheel array on first use.
        /// </summary>
        public void SetFGCloudsStatusBySingle(int WheelIndex, short Status)
        {
            if (m_FgCloudSetting == null)
            {
                m_FgCloudSetting = new short[5];
            }
            m_FgCloudSetting[WheelIndex] = Status;
        }

        /// <summary>
        /// Needs m_FgCloudSetting to have been set by one of the two setters first.
        /// </summary>
        public void ShowFGClouds(int WheelIndex)
        {
            ReShowByWheel(WheelIndex, m_FgCloudSetting[WheelIndex]);
        }

        /// <summary>
        /// 顯示黑雲
        /// </summary>
        public void ShowAllClouds()
        {
            for (int i = 0; i < 5; ++i)
            {
                if (m_FgCloudSetting != null)
                {
                    m_CloudsStatusAry[i] = m_FgCloudSetting[i];
                    // Only clouds at an index equal to or above the setting are reset to stay;
                    // lower ones keep their current animation. Example: setting 2 leaves clouds 0
                    // and 1 and resets 2 and 3.
                    for (int j = 0; j < 4; j++) //第六格會出現在第五輪，這時第五輪必須將對應之雲隱藏
                    {
                        if (m_FgCloudSetting[i] - 1 >= j) //根據次數，剩餘幾層第幾層的雲不隱藏
                        {
                            continue;
                        }
                        m_CloudsAry[i].Stay(j);
                    }
                }
                else
                {
                    // Without free-game settings every wheel goes back to zero opened with all
                    // four clouds staying.
                    m_CloudsStatusAry[i] = 0;
                    for (int j = 0; j < 4; ++j)
                    {
                        m_CloudsAry[i].Stay(j);
                    }
                }
            }
        }

        public void ReShowByWheel(int WheelIndex, short OpenCount)
        {
            m_CloudsStatusAry[WheelIndex] = OpenCount;
            // Clouds below OpenCount are hidden and the rest stay. Example: OpenCount 1 hides
            // cloud 0 and keeps 1 to 3; the save flag is then cleared.
            for (int j = 0; j < 4; ++j)
            {
                if (j < OpenCount)
                {
                    m_CloudsAry[WheelIndex].Hide(j);
                }
                else
                {
                    m_CloudsAry[WheelIndex].Stay(j);
                }
            }
            G92_GameManager.Instance.DataMgr.SetNeedSaveCloudEffect(false);
        }

        public short[] GetCloudData()
        {
            // Returns the live array, so changes made through it affect this controller.
            return m_CloudsStatusAry;
        }

        public int GetOpenFrameCount(int WheelIndex)
        {
            // Two opened clouds give 5 frames.
            return 3 + m_CloudsStatusAry[WheelIndex];
        }

        public int GetOpenCloudCount(int WheelIndex)
        {
            return m_CloudsStatusAry[WheelIndex];
        }

        #endregion FGCloudsFunction

        public bool ShowCloudOut(int WheelIndex, int SymbolIndex)
        {
            bool rtnBool = false;
            // Rows 1 to 4 map to clouds 3 down to 0, so row 4 uses cloud 0; other rows have no
            // cloud and return false.
            if (SymbolIndex > 0 && SymbolIndex < 5)
            {
                int cloudIdx = 4 - SymbolIndex;
                if (m_CloudsAry[WheelIndex].CheckIsExist(cloudIdx))
                {
                    m_CloudsStatusAry[WheelIndex]++;
                    m_CloudsAry[WheelIndex].FlyOut(cloudIdx);
                    G92_GameManager.Instance.DataMgr.SetNeedSaveCloudEffect(true);
                    PlayCloudDisappearAudio();
                    rtnBool = true;
                }
            }
            return rtnBool;
        }

        public void ShowCloudIn(int WheelIndex, int SymbolIndex)
        {
            if (SymbolIndex > 0 && SymbolIndex < 5)
            {
                int cloudIdx = 4 - SymbolIndex;
                // Setting 2 blocks cloud indices 0 and 1, which are rows 4 and 3.
                if (m_FgCloudSetting != null && m_FgCloudSetting[WheelIndex] - 1 >= cloudIdx) //最少開幾層的雲的話，雲往回飛也不該超過min
                {
                    return;
                }
                if (!m_CloudsAry[WheelIndex].CheckIsExist(cloudIdx))
                {
                    m_CloudsStatusAry[WheelIndex]--;
                    m_CloudsAry[WheelIndex].FlyIn(cloudIdx);
                    G92_GameManager.Instance.DataMgr.SetNeedSaveCloudEffect(true);
                }
            }
        }

        /// <summary>
        /// Opens the cloud at OpenCount if present, else tries the next index up until one is found
        /// or the array ends, so at most one cloud opens per call. Example: with cloud 1 already
        /// gone, OpenCount 1 opens cloud 2.
        /// </summary>
        public void ShowScatterCloudOut(int WheelIndex, int OpenCount)
        {
            if (m_CloudsAry[WheelIndex].CheckIsExist(OpenCount))
            {
                m_CloudsStatusAry[WheelIndex]++;
                m_CloudsAry[WheelIndex].ScatterOut(OpenCount);
                PlayScatterCloudDisappearAudio();
            }
            else if (OpenCount + 1 < m_CloudsAry[WheelIndex].CloudAry.Length)
            {
                ShowScatterCloudOut(WheelIndex, OpenCount + 1);
            }
        }

        void PlayCloudDisappearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Skylight_Unlock");
        }
        void PlayScatterCloudDisappearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_Scatter_Unlock");
        }
    }
}
