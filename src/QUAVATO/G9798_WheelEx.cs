/*
 * Shows a reel that carries a score label for each symbol slot. The labels sit on m_TextWheel,
 * which follows the strip through every position change. When PassTheSymbol scrolls the strip,
 * each slot takes the symbol and score of the slot before it, and slot 0 takes a new entry. A
 * random-symbol pass gets a random score for Special symbols and an empty one for others. A result
 * pass gets the head of m_ScoreResultList, which SetResultScore or SetResultEmptyList fills.
 * Symbol colours are dimmed or restored only during feature game time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// G9798_WheelEx
    /// 
    /// 2020 03 / 06
    /// </summary>
    public class G9798_WheelEx : UGUI_WheelEx
    {
        public Action<int, Vector3> Event_RotationMove;

        [SerializeField]
        GameObject m_TextWheel;

        [SerializeField]
        Text[] m_TextAry;

        /// <summary>
        /// Queue of pending result scores, consumed from index 0 by each PassTheSymbol that
        /// receives result info.
        /// </summary>
        List<string> m_ScoreResultList;

        private void OnDestroy()
        {
            if (m_ScoreResultList != null)
            {
                m_ScoreResultList.Clear();
            }
            m_ScoreResultList = null;
        }


        protected override void CustomInit()
        {
            // If the inspector left m_TextAry empty, the labels are gathered from m_TextWheel's
            // children, and their order sets which label belongs to which slot index.
            m_ScoreResultList = new List<string>(15);
            if (m_TextAry.Length == 0)
            {
                m_TextAry = m_TextWheel.GetComponentsInChildren<Text>();
            }
        }

        public override void SetResultWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            // Reads _infoAry for every slot index, so it needs at least m_SymbolAryUGUI.Length
            // entries. The scores are fake ones, not taken from the result list.
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                m_SymbolAryUGUI[i].ChangeSymbol(_infoAry[i]);
                ChangeFakeScore(i, _infoAry[i].Type);
            }
        }

        protected override void RotationMove()
        {
            base.RotationMove();
            // Keeps the label wheel at the strip's local position during rotation.
            m_TextWheel.transform.localPosition = m_ThisTransform.localPosition;
        }

        override protected void PassTheSymbol(SlotGameEx.SymbolInfomation Info = null)
        {
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            m_TextWheel.transform.localPosition = m_ThisTransform.localPosition;
            // Runs from the last slot down, so each slot copies from slot i - 1 before that slot
            // is overwritten.
            for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
            {
                if (i != 0)
                {
                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);

                    ChangeBeLastScore(i, i - 1);
                }
                else
                {
                    if (Info == null)
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                        ChangeFakeScore(i, m_SymbolAryUGUI[i].m_SymbolInfo.Type);
                    }
                    else
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(Info);
                        // Takes the queue head, so with no result queued the queue is empty and
                        // the call fails.
                        ChangeScore(i, m_ScoreResultList[0]);
                        m_ScoreResultList.RemoveAt(0);
                    }
                }
                // Recolours every slot after the shift, because a symbol that moves keeps the
                // colour of the Image it lands on.
                CheckSymbolColor(i);
            }
            if (Event_SymbolChanged != null)
            {
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
            }
        }

        override protected IEnumerator BreakAndBound()
        {
            m_Status = Status.BreakToBound;
            // While the wheel still has speed, it keeps moving for UGUI_BreakSneakingTime fixed
            // steps before the bounce.
            if (m_RotationSpeed > 0.001f)
            {
                for (int i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
                {
                    RotationMove();
                    yield return m_WaitForFixedUpdate;
                }
            }
            PlaySpeicialShow();
            Vector3 _Distance = m_ThisLocalPosition - m_OriginWheelPos;

            // Tweens a factor from 1 to 0 with OutQuart easing. The position is origin plus the
            // starting offset times the factor, so the strip and labels glide back to
            // m_OriginWheelPos, and Stopped runs on completion.
            DOVirtual.Float(1,
                0,
                NowRotateInfo.BreakAndBoundTime,
                (value) =>
                 {  //回到原始位置;
                     m_ThisLocalPosition.x = m_OriginWheelPos.x + _Distance.x * value;
                     m_ThisLocalPosition.y = m_OriginWheelPos.y + _Distance.y * value;
                     m_ThisTransform.localPosition = m_ThisLocalPosition;
                     m_TextWheel.transform.localPosition = m_ThisTransform.localPosition;
                 }).SetEase(Ease.OutQuart).OnComplete(Stopped).SetId(c_BreakAndBoundTweenKey + WheelIndex);

            // Raised right after the tween starts, not when the wheel stops.
            if (Event_WheelBreakAndBound != null)
            {
                Event_WheelBreakAndBound(m_iWheelIndex, m_SymbolAryUGUI);
            }
        }

        public void ChangeTargetSymbol(int SymbolIndex, short SymbolID)
        {
            // Replaces only the symbol. The slot's score label keeps its text.
            m_SymbolAryUGUI[SymbolIndex].ChangeSymbol(MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(SymbolID, 0));
        }

        public void ChangeTargetSymbolToFeatureSym(int SymbolIndex, string ScoreStr)
        {
            m_SymbolAryUGUI[SymbolIndex].ChangeSymbol(G9798_FeatureCenter.Instance.GetFeatureSymInfo);
            ChangeScore(SymbolIndex, ScoreStr);
        }

        void CheckSymbolColor(int SymbolIndex)
        {
            // Outside feature game time this leaves the colour untouched. Inside it, Special
            // symbols get the original colour and all others get the dark one.
            if (G9798_FeatureCenter.Instance.CheckFeatureGameTime)
            {
                if (m_SymbolAryUGUI[SymbolIndex].m_SymbolInfo.Type == SlotGameEx.SymbolType.Special)
                {
                    m_SymbolAryUGUI[SymbolIndex].GetImage().color = G9798_FeatureCenter.Instance.OriginSymbolColor;
                }
                else
                {
                    m_SymbolAryUGUI[SymbolIndex].GetImage().color = G9798_FeatureCenter.Instance.DarkSymbolColor;
                }
            }
        }

        public void AllSymbolChangeToDark()
        {
            for (int i = 0; i < SymbolAmount; i++)
            {
                CheckSymbolColor(i);
            }
        }

        public void SetResultScore(string[] ValueAry)
        {
            m_ScoreResultList.Clear();
            // Filled in reverse. With three slots the queue is [V2, V1, V0]. After three result
            // passes, slot 0 holds V0, slot 1 holds V1 and slot 2 holds V2, so each value lands on
            // its own index.
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                m_ScoreResultList.Add(ValueAry[i]);
            }
        }

        /// <summary>
        /// Queues one empty score per slot in the same way, so result passes clear the labels.
        /// </summary>
        public void SetResultEmptyList()
        {
            m_ScoreResultList.Clear();
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                m_ScoreResultList.Add(string.Empty);
            }
        }

        public string GetScoreStr(int SymbolIndex)
        {
            return m_TextAry[SymbolIndex].text;
        }

        /// <summary>
        /// Pass the symbol. Change number score.
        /// </summary>
        /// <param name="SymbolIndex">Symbol index.</param>
        /// <param name="Str">String.</param>
        public void ChangeScore(int SymbolIndex, string Str)
        {
            m_TextAry[SymbolIndex].text = Str;
            // The scale is recomputed from the new text each time, so the label size matches its
            // contents.
            m_TextAry[SymbolIndex].transform.localScale = G9798_FeatureCenter.Instance.GetTextNewScale(Str);
        }

        void ChangeFakeScore(int SymbolIndex, SlotGameEx.SymbolType SymType)
        {
            if (SymType == SlotGameEx.SymbolType.Special)
            {
                ChangeScore(SymbolIndex, G9798_FeatureCenter.Instance.GetRandomScore());
            }
            else
            {
                ChangeScore(SymbolIndex, string.Empty);
            }
        }

        void ChangeBeLastScore(int SymbolIndex, int LastSymbolIndex)
        {
            m_TextAry[SymbolIndex].text = m_TextAry[LastSymbolIndex].text;
            // Copies the previous slot's text, then recomputes the scale from the copied string.
            m_TextAry[SymbolIndex].transform.localScale = G9798_FeatureCenter.Instance.GetTextNewScale(m_TextAry[SymbolIndex].text);
        }

    }
}
