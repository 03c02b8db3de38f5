/*
 * Overlay reel built on UGUI_WheelEx. The manager loads its result, sets the single symbol to pass
 * in, then spins it. Rotation moves the strip once per physics step until the change position is
 * crossed, passes that symbol in and hands over to BreakAndBound. GetResultInfoAry reads the
 * displayed symbols back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO;
using DG.Tweening;


namespace QUAVATO
{
    //百搭盤改寫的版本，用UGUI操作的
    public class G89_WildWheel : UGUI_WheelEx
    {
        [SerializeField, Header("該輪面的CanvasGroup")]
        CanvasGroup m_CanvasGroup;

        //轉動後真正要顯示上來的圖示
        SlotGameEx.SymbolInfomation m_NextTopSymbol;
        /// <summary>
        /// The array last given to SetResultWheelSymbolAry. GetResultInfoAry overwrites its five
        /// entries in place and returns the same instance, so it must be set first.
        /// </summary>
        SlotGameEx.SymbolInfomation[] m_InfoAry;

        public void SetNextSymbol(SlotGameEx.SymbolInfomation Info)
        {
            m_NextTopSymbol = Info;
        }

        public void ChangeFirstSymbol(SlotGameEx.SymbolInfomation Info)
        {
            m_SymbolAryUGUI[0].ChangeSymbol(Info);
        }

        public override void SetResultWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            base.SetResultWheelSymbolAry(_infoAry);
            m_InfoAry = _infoAry;
        }

        //重新確認輪面內各個UGUI的Symbol，回存成InfoAry
        public SlotGameEx.SymbolInfomation[] GetResultInfoAry()
        {
            for (int i = 0; i < 5; i++)
            {
                m_InfoAry[i]= m_SymbolAryUGUI[i].m_SymbolInfo;
            }
            return m_InfoAry;
        }

        //顯示輪面
        public void Show()
        {
            m_CanvasGroup.alpha = 1;
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_SymbolAryUGUI[i].Show();
            }
        }
        //隱藏輪面
        public void Hide()
        {
            // Only the alpha changes; the object stays active and its symbols keep their state.
            m_CanvasGroup.alpha = 0;
        }

        //執行輪面的轉動
        protected override IEnumerator Rotation()
        {
            // Exactly one symbol is passed in per spin: the first crossing sets Stopping, and the
            // loop exits after the next physics-step wait.
            while (m_Status < UGUI_WheelEx.Status.Stopping)
            {
                RotationMove();
                if (CheckOverSymbolChangingPos())
                {
                    PassTheSymbol(m_NextTopSymbol);
                    m_Status = UGUI_WheelEx.Status.Stopping;
                }
                yield return new WaitForFixedUpdate();
                if (m_Status == UGUI_WheelEx.Status.Stopping)
                {
                    break;
                }
            }

            StartCoroutine(BreakAndBound());
        }
    }
}
