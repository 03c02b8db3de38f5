/*
 * Sends line-based odds calls to the matching G96_OddsCtrl in m_OddsCtrlAry, and plays the board's
 * odds animation. Line ids are turned into array slots by GetLineObjIndex. Several ids share one
 * slot, so those lines share one controller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 賠訊管理系統
    /// </summary>
    public class G96_OddsTableSystem : MonoBehaviour
    {
        [SerializeField]
        private G96_OddsCtrl[] m_OddsCtrlAry;
        [SerializeField]
        private Animator m_BingoAnime;

        /// <summary>
        /// Each line gets the first value of its table entry. Lines with no key in the table keep
        /// their current text.
        /// </summary>
        public void SetAllOddsText(Dictionary<int, float[]> _table)
        {
            for (int i = 0; i < m_OddsCtrlAry.Length; i++)
            {
                int TargetID = m_OddsCtrlAry[i].LineID;

                if (_table.ContainsKey(TargetID))
                {
                    m_OddsCtrlAry[i].SetOddsText(_table[TargetID][0]);
                }
            }
        }

        /// <summary>
        /// Plays one of two fixed animator states by name, depending on whether jackpot odds are
        /// active.
        /// </summary>
        public void JackpotOddsActive(bool _activeJp)
        {
            if (_activeJp)
            {
                m_BingoAnime.Play("OddsAndJpLoop");
            }
            else
            {
                m_BingoAnime.Play("OnlyOdds");
            }
        }

        public void BingoRecovery(int _lineId)
        {
            int TargetObjIndex = GetLineObjIndex(_lineId);
            m_OddsCtrlAry[TargetObjIndex].BingoRecovery();
        }

        public void Bingo(int _lineId, int _numIndex)
        {
            int TargetObjIndex = GetLineObjIndex(_lineId);
            m_OddsCtrlAry[TargetObjIndex].Bingo(_numIndex);
        }

        /// <summary>
        /// Ids that map to the same slot each use up a count on that one controller. Example: two
        /// ids from the one-line group lower slot 0 twice.
        /// </summary>
        public void CancelPrewin(int[] _idAry, int _numIndex)
        {
            for (int i = 0; i < _idAry.Length; i++)
            {
                int TargetObjIndex = GetLineObjIndex(_idAry[i]);
                m_OddsCtrlAry[TargetObjIndex].CancelPrewin(_numIndex);
            }
        }

        /// <summary>
        /// Like CancelPrewin, ids that share a slot call CancelWin on the same controller once per
        /// id.
        /// </summary>
        public void CancelWin(int[] _idAry)
        {
            for (int i = 0; i < _idAry.Length; i++)
            {
                int TargetObjIndex = GetLineObjIndex(_idAry[i]);
                m_OddsCtrlAry[TargetObjIndex].CancelWin();
            }
        }

        public void Prewin(int _lineId, int _numIndex)
        {
            int TargetObjIndex = GetLineObjIndex(_lineId);
            m_OddsCtrlAry[TargetObjIndex].Prewin(_numIndex);
        }

        public void ResetAll()
        {
            for (int i = 0; i < m_OddsCtrlAry.Length; i++)
            {
                m_OddsCtrlAry[i].ResetThis();
            }
        }

        /// <summary>
        /// 將_id轉成Array的index
        /// </summary>
        /// <param name="_id">ID</param>
        /// <returns>Array的index</returns>
        private int GetLineObjIndex(int _id)
        {
            // Ids that match no case give slot 0. Every result must fall inside m_OddsCtrlAry.
            int RetIndex = 0;
            switch ((G96_Define.OddsLine)_id)
            {
                // The three one-line ids share slot 0.
                case G96_Define.OddsLine.TopOneLine:
                case G96_Define.OddsLine.MidOneLine:
                case G96_Define.OddsLine.BtmOneLine:
                    RetIndex = 0;
                    break;
                // These ids are offset by 2 from their enum value.
                case G96_Define.OddsLine.TurnVLine:
                case G96_Define.OddsLine.VLine:
                case G96_Define.OddsLine.CrossLine:
                case G96_Define.OddsLine.TurnHatLine:
                case G96_Define.OddsLine.HatLine:
                case G96_Define.OddsLine.SquareLine:
                case G96_Define.OddsLine.DoubleXLine:
                    RetIndex = _id - 2;
                    break;
                // The three two-line ids share slot 8.
                case G96_Define.OddsLine.TopMidTwoLine:
                case G96_Define.OddsLine.MidBtmTwoLine:
                case G96_Define.OddsLine.TopBtmTwoLine:
                    RetIndex = 8;
                    break;
                // These ids are offset by 4 from their enum value.
                case G96_Define.OddsLine.HLine:
                case G96_Define.OddsLine.MountainLine:
                case G96_Define.OddsLine.RailLine:
                case G96_Define.OddsLine.RectLine:
                case G96_Define.OddsLine.AllBingo:
                    RetIndex = _id - 4;
                    break;
                default:
                    break;
            }

            return RetIndex;
        }
    }
}
