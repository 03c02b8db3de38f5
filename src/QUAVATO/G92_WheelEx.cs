/*
 * Keeps fire overlays attached to symbols as this wheel scrolls. PassTheSymbol shifts every symbol
 * one slot down, and NextFire carries each fire flag along with its symbol. The top slot takes
 * either a fake symbol with a random fire or a queued result whose fire flag comes from the array
 * given to SetFireStatus; wheel 0 gets no new fires. m_FireStatusNowAry mirrors which m_FireAry
 * images are active, so CustomInit must run before any fire call.
 */
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G92_WheelEx : UGUI_WheelEx
    {
        [SerializeField]
        private UnityEngine.UI.Image[] m_FireAry = null;

        /// <summary>
        /// Fire flag per queued result, indexed by the current count of m_ResultQueue; a value
        /// above 0 lights the fire when that result enters the top slot.
        /// </summary>
        private short[] m_FireStatusResultAry = null;
        private short[] m_FireStatusNowAry = null;
        /// <summary>
        /// World position of slot 0, captured once at init; GetTargtIndexPos offsets from it, so it
        /// does not follow later moves of the wheel.
        /// </summary>
        private Vector3 m_FirstSymbolVect;

        protected override void CustomInit()
        {
            m_FireStatusNowAry = new short[SymbolAmount];
            m_FirstSymbolVect = m_SymbolAryUGUI[0].transform.position;
        }

        protected override void CustomDestroy()
        {
            m_FireStatusNowAry = null;
            m_FireStatusResultAry = null;
        }

        public override void SetResultWheelSymbolAry(SymbolInfomation[] _infoAry)
        {
            base.SetResultWheelSymbolAry(_infoAry);

            // Every fire is cleared when a new result set arrives; fires come back only as symbols
            // enter through PassTheSymbol.
            for (int i = 0; i < SymbolAmount; i++)
            {
                HideFire(i);
            }
        }

        protected override void PassTheSymbol(SymbolInfomation _info = null)
        {
            ///滾輪位置
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
            ///徹換符號
            for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
            {
                // Slots are walked from last to first so each slot copies its neighbour above
                // before that neighbour is overwritten; slot 0 is filled last with the incoming
                // symbol.
                if (i == 0)
                {
                    if (_info == null)
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                        RandomFire(i);
                    }
                    else
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(_info);
                        NewFire(m_ResultQueue.Count);
                    }
                }
                else
                {
                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                    NextFire(i);
                }
            }

            if (Event_SymbolChanged != null)
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
        }

        public void SetFireStatus(short[] ary)
        {
            m_FireStatusResultAry = ary;
        }

        private void NewFire(int Index)
        {
            if (WheelIndex == 0)
            {
                return;
            }

            if (m_FireStatusResultAry == null)
            {
                return;
            }

            if (m_FireStatusResultAry[Index] > 0)
            {
                ShowFire(0);
            }
            else
            {
                HideFire(0);
            }
        }

        private void RandomFire(int Index)
        {
            if (WheelIndex == 0)
            {
                return;
            }

            // Symbol IDs below 10 never carry a fire on fake symbols.
            if (m_SymbolAryUGUI[Index].m_SymbolInfo.SymbolID < 10)
            {
                HideFire(Index);
                return;
            }

            //Bonus 圖標觸發機率為 20%
            int OddsRandomValue = UnityEngine.Random.Range(0, 10);
            // Of the values 0 to 9, only 8 and 9 pass this check.
            if (OddsRandomValue > 7)
            {
                ShowFire(Index);
            }
            else
            {
                HideFire(Index);
            }
        }

        private void NextFire(int Index)
        {
            // Slot i takes the flag that slot i - 1 held before this pass, which is still
            // unchanged because slots are processed from the bottom up.
            if (m_FireStatusNowAry[Index - 1] > 0)
            {
                ShowFire(Index);
            }
            else
            {
                HideFire(Index);
            }
        }

        public void ShowFire(int Index)
        {
            m_FireAry[Index].gameObject.SetActive(true);
            m_FireStatusNowAry[Index] = 1;
        }

        public void HideFire(int Index)
        {
            m_FireAry[Index].gameObject.SetActive(false);
            m_FireStatusNowAry[Index] = 0;
        }

        public bool GetFireStatus(int SymbolIndex)
        {
            if (m_FireStatusNowAry == null)
            {
                return false;
            }

            return m_FireStatusNowAry[SymbolIndex] == 1;
        }

        public Vector3 GetTargtIndexPos(int SymbolIndex)
        {
            // Each slot sits one m_RotationDistance.y step from slot 0; with y = -150, slot 2 lies
            // 300 units below it.
            return m_FirstSymbolVect + new Vector3(0, m_RotationDistance.y * SymbolIndex);
        }
    }
}
