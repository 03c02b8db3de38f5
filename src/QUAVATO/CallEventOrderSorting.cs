/*
 * Reorders a delegate's invocation list so handlers declared in classes named in an enum run in
 * that enum's order, ahead of all other handlers, which keep their relative order. Sort splits the
 * list, bubble-sorts it by declaring-type name and rebuilds the delegate through the ref
 * parameter.
 */
using System;

namespace QUAVATO
{
    public class CallEventOrderSorting
    {
        /// <summary>
        /// GDK提供的 Event 呼叫順序列舉(Class Name)
        /// </summary>
        public enum ExToolInitOrder
        {
            /// <summary>
            /// Names must match handler class names exactly; their order here is the call order.
            /// </summary>
            SymbolSortingEx,
            BigRectSymbolParserEx,
            SymbolShowPrefabControllerEx
        }

        /// <summary>
        /// 依列舉 T 的順序重新排列委派的呼叫順序
        /// </summary>
        public static void Sort<T>(ref System.Action<System.EventArgs> _TargetDelegate)
        {
            // Needs a non-null delegate, since its invocation list is read.
            Delegate[] _SortDelegateArray = SortDelegateOrderByEnum<T>(_TargetDelegate);
            // Cleared and rebuilt so the combined delegate follows the sorted order.
            _TargetDelegate = null;

            for (int i = 0; i < _SortDelegateArray.Length; i++)
            {
                _TargetDelegate += (_SortDelegateArray[i] as Action<System.EventArgs>);
            }
        }

        /// <summary>
        /// 將滙入的 _TargetDelegate 根據 System.Enum.Parse 的結果，拆解出 Delegate 陣列並根據  System.Enum.Parse 的結果排序
        /// </summary>
        private static Delegate[] SortDelegateOrderByEnum<T>(Delegate _TargetDelegate)
        {
            Delegate[] _DelegateArray = _TargetDelegate.GetInvocationList();

            // Bubble sort: [X, BigRectSymbolParserEx, SymbolSortingEx] becomes
            // [BigRectSymbolParserEx, SymbolSortingEx, X] after the first pass and
            // [SymbolSortingEx, BigRectSymbolParserEx, X] after the second.
            for (int i = 1; i <= _DelegateArray.Length; i++)
            {
                for (int j = 1; j <= _DelegateArray.Length - i; j++)
                {
                    // An unnamed handler never moves ahead on its own; a named one swaps past an
                    // unnamed one, and two named ones swap when the later has the smaller enum
                    // value.
                    if (!System.Enum.IsDefined(typeof(T), _DelegateArray[j].Method.DeclaringType.Name))
                    {
                        continue;
                    }
                    else if (!System.Enum.IsDefined(typeof(T), _DelegateArray[j - 1].Method.DeclaringType.Name))
                    {
                        Exchange(ref _DelegateArray[j], ref _DelegateArray[j - 1]);
                        continue;
                    }

                    int _iCompareResult = (int)System.Enum.Parse(typeof(T), _DelegateArray[j].Method.DeclaringType.Name);
                    int _iCompareResultMinusOne = (int)System.Enum.Parse(typeof(T), _DelegateArray[j - 1].Method.DeclaringType.Name);

                    if (_iCompareResult < _iCompareResultMinusOne)
                    {
                        Exchange(ref _DelegateArray[j], ref _DelegateArray[j - 1]);
                    }
                }
            }

            return _DelegateArray;
        }

        /// <summary>
        /// 交換兩者內容
        /// </summary>
        private static void Exchange(ref Delegate _DelegateA, ref Delegate _DelegateB)
        {
            Delegate _Temp = _DelegateA;
            _DelegateA = _DelegateB;
            _DelegateB = _Temp;
        }
    }
}
