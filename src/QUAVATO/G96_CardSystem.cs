using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The G96 bingo cards. Each card holds 15 numbers (see G96_Define); the number of switched-on
    /// cards is the bet's line count. Card ids from the server (CardID) are indexes into m_Cards.
    /// New numbers are drawn here when a card's random button is pressed (column c holds numbers
    /// c*15+1 to c*15+15), or are assigned by the server.
    /// </summary>
    public class G96_CardSystem : MonoBehaviour
    {
        private const int c_NumberCount = 15;
        private const int c_RowCount = 3;
        private const int c_ColumnRange = 15;

        //開關卡片後，開著的卡片數(線數)
        public Action<int> Event_WhenCardOnOff;
        //重選號碼後，是否已完成開局
        public Action<bool> Event_RandomNumber;

        [SerializeField] private G96_CardController[] m_Cards;

        private int[][] m_CardNumbers;
        private bool m_bInitFinish;
        private int m_iExtraBuyNumber = -1;

        /// <summary>
        /// Numbers of every card; a switched-off card gives an empty array.
        /// </summary>
        public int[][] AllCardNumber
        {
            get
            {
                int[][] ary = new int[m_Cards.Length][];
                for (int i = 0; i < m_Cards.Length; i++)
                    ary[i] = m_Cards[i].Active ? (int[])m_CardNumbers[i].Clone() : new int[0];
                return ary;
            }
        }

        public void Init()
        {
            m_CardNumbers = new int[m_Cards.Length][];
            for (int i = 0; i < m_Cards.Length; i++)
            {
                int cardIndex = i;
                m_CardNumbers[i] = new int[c_NumberCount];
                m_Cards[i].Init();
                m_Cards[i].Event_OnSwitchCard += OnSwitchCard;
                m_Cards[i].Event_ClickRandNumBtn += () => OnClickRandomNumber(cardIndex);
            }
        }

        //開局後先給每張卡一組號碼
        /// <summary>Deals each card its numbers and tells the host how many cards are on (the round's lines).</summary>
        public void AfterStartGame()
        {
            for (int i = 0; i < m_Cards.Length; i++)
                SetCardNumber(i, RandomCardNumber());
            m_bInitFinish = true;
            OnSwitchCard(-1, true);
        }

        public void AssignCardNumber(int[][] _numberAry)
        {
            for (int i = 0; i < m_Cards.Length && i < _numberAry.Length; i++)
            {
                if (_numberAry[i] != null && _numberAry[i].Length == c_NumberCount)
                    SetCardNumber(i, _numberAry[i]);
            }
        }

        public void ResetSystem()
        {
            m_iExtraBuyNumber = -1;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                m_Cards[i].ResetThis();
                m_Cards[i].CloseAllWinEffect();
            }
        }

        public void ActiveAllCardBtn(bool _active)
        {
            for (int i = 0; i < m_Cards.Length; i++)
                m_Cards[i].ActiveBtn(_active);
        }

        /// <summary>
        /// Marks a drawn ball on every switched-on card; returns its index in the card, -1 when no
        /// card holds it.
        /// </summary>
        public int MarkNumber(int _number)
        {
            int markIndex = -1;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                int index = FindNumberIndex(i, _number);
                if (index >= 0)
                {
                    m_Cards[i].BingoMark(index);
                    markIndex = index;
                }
            }
            return markIndex;
        }

        //加購球：先取得號碼位置(飛行目標)，再標記
        public Vector3 ExtraBuyGetNumPosition(int _number)
        {
            m_iExtraBuyNumber = _number;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                int index = FindNumberIndex(i, _number);
                if (index >= 0)
                    return m_Cards[i].ReturnNumberPosition(index);
            }
            return Vector3.zero;
        }

        public int MarkExtraBuyNumber()
        {
            return MarkNumber(m_iExtraBuyNumber);
        }

        /// <summary>
        /// Shows a near win on one card; returns the card index, which picks the card's colour in
        /// the odds table.
        /// </summary>
        public int ShowPrewin(int _cardId, G96_AwardCtrl.ShowBallAwardInfo.PrewinInfo _info)
        {
            int numIndex = FindNumberIndex(_cardId, _info.Number);
            int[] cancel = _info.CancelPrewinLineAry ?? new int[0];
            m_Cards[_cardId].ShowPrewin(_info.LineID, numIndex, _info.Number, _info.Odds, cancel);
            return _cardId;
        }

        public void ShowWin(int _cardId, int _lineId, double _winAmount, int _markNumIndex)
        {
            m_Cards[_cardId].ShowWin(_lineId, _winAmount, _markNumIndex);
        }

        public void RecoveryWin(int _cardId, int _lineId, double _winAmount)
        {
            m_Cards[_cardId].RecoveryWin(_lineId, _winAmount);
        }

        public void StopAllWinEffect()
        {
            for (int i = 0; i < m_Cards.Length; i++)
                m_Cards[i].CloseAllWinEffect();
        }

        public void UpdateAllCardWinNumber(double[] _winAry)
        {
            for (int i = 0; i < m_Cards.Length && i < _winAry.Length; i++)
                m_Cards[i].SetCardWinNumber(_winAry[i]);
        }

        /// <summary>
        /// card_sg_status per card: 0 no bonus, 1 a new bonus, 2 a bonus already played.
        /// </summary>
        public void ShowBonusCover(int[] _statusAry, bool _rightNow)
        {
            for (int i = 0; i < m_Cards.Length && i < _statusAry.Length; i++)
            {
                if (_statusAry[i] == 0)
                    m_Cards[i].CloseBonusCover();
                else
                    m_Cards[i].ShowBonusCover(_statusAry[i] == 1, _rightNow);
            }
        }

        //special_game_id為觸發bonus的卡片
        public void BonusTrigger(int _cardId)
        {
            if (_cardId >= 0 && _cardId < m_Cards.Length)
                m_Cards[_cardId].TriggerBonus();
        }

        private void OnSwitchCard(int _id, bool _active)
        {
            int line = 0;
            for (int i = 0; i < m_Cards.Length; i++)
            {
                if (m_Cards[i].Active)
                    line++;
            }
            if (Event_WhenCardOnOff != null)
                Event_WhenCardOnOff(line);
        }

        private void OnClickRandomNumber(int _cardIndex)
        {
            SetCardNumber(_cardIndex, RandomCardNumber());
            if (Event_RandomNumber != null)
                Event_RandomNumber(m_bInitFinish);
        }

        private void SetCardNumber(int _cardIndex, int[] _numbers)
        {
            m_CardNumbers[_cardIndex] = _numbers;
            m_Cards[_cardIndex].SetAllNumber(_numbers);
        }

        private int FindNumberIndex(int _cardIndex, int _number)
        {
            if (!m_Cards[_cardIndex].Active)
                return -1;
            return Array.IndexOf(m_CardNumbers[_cardIndex], _number);
        }

        //每欄3個不重複、由小到大的號碼
        private int[] RandomCardNumber()
        {
            int[] numbers = new int[c_NumberCount];
            List<int> pool = new List<int>();
            for (int col = 0; col < c_NumberCount / c_RowCount; col++)
            {
                pool.Clear();
                for (int n = 1; n <= c_ColumnRange; n++)
                    pool.Add(col * c_ColumnRange + n);
                List<int> picked = new List<int>();
                for (int row = 0; row < c_RowCount; row++)
                {
                    int at = UnityEngine.Random.Range(0, pool.Count);
                    picked.Add(pool[at]);
                    pool.RemoveAt(at);
                }
                picked.Sort();
                for (int row = 0; row < c_RowCount; row++)
                    numbers[col * c_RowCount + row] = picked[row];
            }
            return numbers;
        }
    }
}
