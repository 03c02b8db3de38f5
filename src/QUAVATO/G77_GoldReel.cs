/*
 * Drives one golden reel column's visuals: a real reel image that is shown or hidden as a whole,
 * five fake reel cells whose visibility is carried by CanvasRenderer alpha, and one border image
 * placed below or above a cell. SetReelEnable writes each cell's state both to its alpha and to
 * m_FakeGoldReelEnableAry, and OnEnable replays that array so the cells come back as they were.
 * CheckShowFakeReel reads the state back from the alpha, which is how AddFakeWheel and MoveNext
 * decide where the border goes. SetResult stores the all-golden and dragon flags, and hides the
 * border when the column is all golden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_GoldReel : MonoBehaviour
    {

        [SerializeField]
        private Image m_RealGoldReelImage;
        [SerializeField]
        private CanvasRenderer[] m_FakeGoldReelObjAry;
        [SerializeField]
        private Image m_FakeGoldReelBorderImage;

        [HideInInspector]
        public bool IsGoldWheelResult = false;
        [HideInInspector]
        public bool IsHaveSpecialSymResult = false;

        private float m_Height;

        /// <summary>
        /// One flag per fake cell, indices 0–4; OnEnable and AllSetActive loop over five, and the
        /// existence checks index m_FakeGoldReelObjAry up to 4.
        /// </summary>
        private bool[] m_FakeGoldReelEnableAry = new bool[5];

        private void OnEnable()
        {
            for (int i = 0; i < 5; ++i)
            {
                SetReelEnable(i, m_FakeGoldReelEnableAry[i]);
            }
        }

        public void Init(float EndLineY, float HeightValue)
        {
            m_Height = HeightValue;

            HideFakeWheel();
            HideRealWheel();
        }

        public void AddFakeWheel()
        {
            // Cell 0 is made visible. If cell 1 is hidden, the border goes under cell 0; otherwise
            // a border that is already visible moves down one cell height.
            SetReelEnable(0, true);

            if(!CheckShowFakeReel(1))
            {
                ShowBorder(0);
            }
            else
            {
                NextBorder();
            }
        }

        public void AddTagetFakeWheel(int Index)
        {
            SetReelEnable(Index, true);

            HideBorder();
        }

        public void DontAddFakeWheel()
        {
            SetReelEnable(0, false);
        }

        public void MoveNext(int Index)
        {
            // Copies the visibility of cell Index-1 into cell Index, so calls from index 4 down to
            // 1 shift every state up one index. Example with Index 3: if cell 2 is hidden and cell
            // 3 is shown, the border is first put under cell 3, then cell 3 is hidden. Index 0
            // does nothing.
            int NextIndex = Index - 1;

            if(NextIndex >= 0)
            {
                if(!CheckShowFakeReel(NextIndex) && CheckShowFakeReel(Index))
                {
                    ShowBorder(Index);
                }

                SetReelEnable(Index, CheckShowFakeReel(NextIndex));
            }
        }

        public bool CheckFakeReelShowing()
        {
            // UnityEngine.Object's bool conversion is true only while the object exists and has
            // not been destroyed, so this checks that all five cells are alive, not their alpha.
            bool Result = m_FakeGoldReelObjAry[0] && m_FakeGoldReelObjAry[1] && m_FakeGoldReelObjAry[2] && m_FakeGoldReelObjAry[3] && m_FakeGoldReelObjAry[4];

            if(!Result)
            {
                HideFakeWheel();

                return false;
            }

            return true;
        }

        public void WheelSpining()
        {
        }

        public void HideFakeWheel()
        {
            AllSetActive(false);
            HideBorder();
        }

        public void SetResult(bool AllGolden, bool HaveDragon)
        {
            IsGoldWheelResult = AllGolden;
            IsHaveSpecialSymResult = HaveDragon;

            if(IsGoldWheelResult)
            {
                HideBorder();
            }
        }

        public void HideBorder()
        {
            m_FakeGoldReelBorderImage.enabled = false;
            // Each call moves the border another 100000 units down in local space. ShowBorder
            // writes an absolute world position, so the accumulated offset is replaced on the next
            // show.
            m_FakeGoldReelBorderImage.transform.localPosition += (new Vector3(0, -1000 * 100));
        }

        public void ShowBorder(int Index, bool IsTopBorder = false)
        {
            m_FakeGoldReelBorderImage.enabled = true;

            if(IsTopBorder)//非首Reel，左邊格子為透明時
            {
                m_FakeGoldReelBorderImage.rectTransform.position = new Vector3(m_FakeGoldReelObjAry[Index].transform.position.x, m_FakeGoldReelObjAry[Index].transform.position.y + (m_Height * 0.5f));
            }
            else
            {
                m_FakeGoldReelBorderImage.rectTransform.position = new Vector3(m_FakeGoldReelObjAry[Index].transform.position.x, m_FakeGoldReelObjAry[Index].transform.position.y - (m_Height * 0.5f));
            }
        }

        private void NextBorder()
        {
            // Only a border that is currently enabled moves; a hidden border keeps its position.
            if(m_FakeGoldReelBorderImage.enabled)
            {
                var BorderTransform = m_FakeGoldReelBorderImage.rectTransform;
                BorderTransform.localPosition += new Vector3(0, -m_Height);
            }
        }
        public void HideRealWheel()
        {
            m_RealGoldReelImage.gameObject.SetActive(false);
        }

        public void ShowRealWheel()
        {
            m_RealGoldReelImage.gameObject.SetActive(true);
        }

        private void AllSetActive(bool IsActive)
        {
            for (int i = 0; i < 5; ++i)
            {
                SetReelEnable(i, IsActive);
            }
        }

        private bool CheckShowFakeReel(int Index)
        {
            // SetReelEnable writes alpha 1 or 0.001, which fall on either side of the 0.9
            // threshold.
            return m_FakeGoldReelObjAry[Index].GetAlpha() > 0.9f;
        }

        private void SetReelEnable(int Index, bool isEnable)
        {
            if (isEnable)
            {
                m_FakeGoldReelObjAry[Index].SetAlpha(1f);
            }
            else
            {
                m_FakeGoldReelObjAry[Index].SetAlpha(0.001f);
            }

            m_FakeGoldReelEnableAry[Index] = isEnable;
        }

        public bool CheckIsShowing()
        {
            // Same existence check as CheckFakeReelShowing, but nothing is hidden when it fails.
            return (m_FakeGoldReelObjAry[0] && m_FakeGoldReelObjAry[1] && m_FakeGoldReelObjAry[2] && m_FakeGoldReelObjAry[3] && m_FakeGoldReelObjAry[4]);
        }
    }
}
