/*
 * Resizes the wheel area between three and six rows by shifting and stretching a set of
 * RectTransforms in steps of m_fDeltaY, then updates every wheel's VisibleSymbolAmount and
 * OutOfTopSymbolAmount by the row change. ChangeSize animates with DOTween and chains the move and
 * stretch through completion callbacks, while ChangeSizeRightNow reaches the same end state at
 * once. Only changes that leave or return to three rows also translate the rects, so the one-row
 * shift happens once per trip out of size 3. m_iCurrentSize is the row count every request is
 * measured against.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G90_WheelBlockSizeCtrl : MonoBehaviour
    {
        [SerializeField] private RectTransform[] m_AllObjTrans;
        /// <summary>
        /// Parallel to m_AllObjTrans: a true entry makes that rect follow moves but never stretch.
        /// </summary>
        [SerializeField] private bool[] m_bOnlyMove;
        [SerializeField] private UGUI_WheelEx[] m_WheelAry;
        [SerializeField] private float m_fDeltaY = 98f;
        /// <summary>
        /// Indexed by the absolute row change minus one, so changes of 1 to 3 rows need three
        /// entries; the lookup runs even when a reset time replaces the value.
        /// </summary>
        [SerializeField] private float[] m_fChangeSizeTime;

        [SerializeField] private float m_fMovingTime = 0.5f;
        [SerializeField] private float m_fResetChangeTime = 0.4f;
        [SerializeField] private float m_fResetMoveTime = 0.2f;

        private int m_iCurrentSize = 3;

        public void ChangeSizeRightNow(int _size)
        {
            // Sizes outside 3..6 and requests for the current size return before anything changes.
            if (_size > 6 || _size < 3 || _size == m_iCurrentSize)
                return;

            int deltaSize = _size - m_iCurrentSize;

            //3=>5要先上移再拉長
            if (m_iCurrentSize == 3 && _size > m_iCurrentSize)
            {
                // Example 3 to 5: every rect shifts by -98 on y, then stretched rects gain 2 × 98
                // = 196 at the top, so their bottom ends 98 lower and their top 98 higher.
                MoveWheelRightNow(true);
                BiggerOrSmallerRightNow(deltaSize);
            }
            //5=>3要先拉短再下移
            else if (_size == 3 && m_iCurrentSize > _size)
            {
                MoveWheelRightNow(false);
                BiggerOrSmallerRightNow(deltaSize);
            }
            else
            {
                BiggerOrSmallerRightNow(deltaSize);
            }

            for(int i = 0; i < m_WheelAry.Length; i++)
            {
                // Wheels show deltaSize more rows and keep that many fewer above the top; 5 to 3
                // subtracts 2 from visible and adds 2 above.
                m_WheelAry[i].VisibleSymbolAmount += deltaSize;
                m_WheelAry[i].OutOfTopSymbolAmount -= deltaSize;
            }
            m_iCurrentSize = _size;
        }

        /// <summary>
        /// Returns false for a rejected size and true as soon as the tweens are started; _onFinish
        /// runs after the wheel counts are updated.
        /// </summary>
        public bool ChangeSize(int _size, System.Action _onFinish = null)
        {
            if (_size > 6 || _size < 3 || _size == m_iCurrentSize)
                return false;

            int _deltaSize = _size - m_iCurrentSize;

            //3=>5要先上移再拉長
            if (m_iCurrentSize == 3 && _size > m_iCurrentSize)
            {
                MoveWheel(true, () =>
                {
                    //拉長完變數字
                    BiggerOrSmaller(_deltaSize, () =>
                    {
                        for (int i = 0; i < m_WheelAry.Length; i++)
                        {
                            m_WheelAry[i].VisibleSymbolAmount += _deltaSize;
                            m_WheelAry[i].OutOfTopSymbolAmount -= _deltaSize;
                        }
                        _onFinish?.Invoke();
                    });
                    // Set only when the move finishes, so a call made during that move still
                    // measures from 3; the other paths set it at once.
                    m_iCurrentSize = _size;
                });
            }
            //5=>3要先拉短再下移
            else if (_size == 3 && m_iCurrentSize > _size)
            {
                // Shrinking to 3 passes the reset flag, so the stretch uses m_fResetChangeTime
                // while the move after it uses m_fMovingTime.
                BiggerOrSmaller(_deltaSize, () =>
                {
                    MoveWheel(false, () =>
                    {
                        for (int i = 0; i < m_WheelAry.Length; i++)
                        {
                            m_WheelAry[i].VisibleSymbolAmount += _deltaSize;
                            m_WheelAry[i].OutOfTopSymbolAmount -= _deltaSize;
                        }
                        _onFinish?.Invoke();
                    });
                }, true);
                m_iCurrentSize = _size;
            }
            else
            {
                BiggerOrSmaller(_deltaSize, () => {
                    for (int i = 0; i < m_WheelAry.Length; i++)
                    {
                        m_WheelAry[i].VisibleSymbolAmount += _deltaSize;
                        m_WheelAry[i].OutOfTopSymbolAmount -= _deltaSize;
                    }
                    _onFinish?.Invoke();
                });
                m_iCurrentSize = _size;
            }
            return true;
        }

        private void MoveWheel(bool _moveDown, System.Action _onFinish = null, bool _bReset = false)
        {
            float deltaBottom = m_fDeltaY;
            if (_moveDown)
                deltaBottom = -deltaBottom;

            // Offsets are captured before the tween so each frame applies value × delta to a fixed
            // base instead of adding to the previous frame.
            float[] allObjLeft = new float[m_AllObjTrans.Length];
            float[] allObjBottom = new float[m_AllObjTrans.Length];//左下
            float[] allObjRight = new float[m_AllObjTrans.Length];
            float[] allObjTop = new float[m_AllObjTrans.Length];//右上點
            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                allObjRight[i] = m_AllObjTrans[i].offsetMax.x;
                allObjTop[i] = m_AllObjTrans[i].offsetMax.y;
                allObjLeft[i] = m_AllObjTrans[i].offsetMin.x;
                allObjBottom[i] = m_AllObjTrans[i].offsetMin.y;
            }

            float time = 0;
            if (_bReset)
                time = m_fResetMoveTime;
            else
                time = m_fMovingTime;
            DOVirtual.Float(0, 1, time, (value) => {
                float deltaValue = value * deltaBottom;
                for (int i = 0; i < m_AllObjTrans.Length; i++)
                {
                    // Min and max shift by the same amount, so the rect translates without
                    // changing size: moving down with m_fDeltaY 98, both edges sit 49 lower at
                    // value 0.5.
                    m_AllObjTrans[i].offsetMin = new Vector2(allObjLeft[i], allObjBottom[i] + deltaValue);
                    m_AllObjTrans[i].offsetMax = new Vector2(allObjRight[i], allObjTop[i] + deltaValue);
                }
            }).OnComplete(() => { _onFinish?.Invoke(); });
        }

        private void BiggerOrSmaller(int _deltaSize, System.Action _onFinish = null, bool _bReset = false)
        {
            // A positive change raises only the top edge (offsetMax.y) and a negative one lowers
            // it; bottoms stay where the move left them.
            float deltaTop = _deltaSize * m_fDeltaY;

            float time = m_fChangeSizeTime[Mathf.Abs(_deltaSize)-1];
            if (_bReset)
                time = m_fResetChangeTime;

            float[] allObjRight = new float[m_AllObjTrans.Length];
            float[] allObjTop = new float[m_AllObjTrans.Length];//右上點
            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                allObjRight[i] = m_AllObjTrans[i].offsetMax.x;
                allObjTop[i] = m_AllObjTrans[i].offsetMax.y;
            }

            DOVirtual.Float(0, 1, time, (value) => {
                float deltaValue = value * deltaTop;
                for (int i = 0; i < m_AllObjTrans.Length; i++)
                {
                    if (!m_bOnlyMove[i])
                        m_AllObjTrans[i].offsetMax = new Vector2(allObjRight[i], allObjTop[i] + deltaValue);
                }
            }).OnComplete(()=> { _onFinish?.Invoke(); });
        }

        private void MoveWheelRightNow(bool _moveDown)
        {
            float deltaBottom = m_fDeltaY;
            if (_moveDown)
                deltaBottom = -deltaBottom;

            float[] allObjLeft = new float[m_AllObjTrans.Length];
            float[] allObjBottom = new float[m_AllObjTrans.Length];//左下
            float[] allObjRight = new float[m_AllObjTrans.Length];
            float[] allObjTop = new float[m_AllObjTrans.Length];//右上點
            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                allObjRight[i] = m_AllObjTrans[i].offsetMax.x;
                allObjTop[i] = m_AllObjTrans[i].offsetMax.y;
                allObjLeft[i] = m_AllObjTrans[i].offsetMin.x;
                allObjBottom[i] = m_AllObjTrans[i].offsetMin.y;
            }

            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                m_AllObjTrans[i].offsetMin = new Vector2(allObjLeft[i], allObjBottom[i] + deltaBottom);
                m_AllObjTrans[i].offsetMax = new Vector2(allObjRight[i], allObjTop[i] + deltaBottom);
            }
        }

        private void BiggerOrSmallerRightNow(int _deltaSize)
        {
            // Same end state as BiggerOrSmaller at tween value 1, applied in one step.
            float deltaTop = _deltaSize * m_fDeltaY;

            float[] allObjRight = new float[m_AllObjTrans.Length];
            float[] allObjTop = new float[m_AllObjTrans.Length];//右上點
            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                allObjRight[i] = m_AllObjTrans[i].offsetMax.x;
                allObjTop[i] = m_AllObjTrans[i].offsetMax.y;
            }

            for (int i = 0; i < m_AllObjTrans.Length; i++)
            {
                if (!m_bOnlyMove[i])
                    m_AllObjTrans[i].offsetMax = new Vector2(allObjRight[i], allObjTop[i] + deltaTop);
            }
        }
    }
}
