/*
 * Applies per-spin display rules for special slot symbols as wheel results arrive one wheel at a
 * time. Reset clears each rule's counters before a spin. For each wheel, SetSingleWheelData
 * rewrites symbols that substitute for a special symbol and counts special symbols on their listed
 * wheels. It marks a rule broken once the rule can no longer reach its needed count or misses a
 * required wheel. CheckRlueBreak reports broken rules through RuleBreak, and CheckSymbolShow and
 * GetReplaceSymbolData tell callers whether, and as what, a symbol should be shown given the rule
 * state so far.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Symbol顯示設定
    /// </summary>
    public class SymbolShowPrefabRule : MonoBehaviour
    {
        /// <summary>
        /// Invoked with a symbol ID each time a rule fails: once for the special symbol and once
        /// for each symbol set to be replaced by it.
        /// </summary>
        public Action<int> RuleBreak;

        [Serializable]
        public class SpecialSymbolRultReorderableList : ReorderableList<SpecialSymbolRult> { }

        [Header("Special Symbol Rule")]
        public SpecialSymbolRultReorderableList SpecialSymbolRuleList = new SpecialSymbolRultReorderableList();


        /// <summary>
        /// One rule per special symbol ID; the serialized fields are configuration, and the
        /// NonSerialized ones are per-spin state rebuilt by Reset and updated by
        /// SetSingleWheelData.
        /// </summary>
        [Serializable]
        public class SpecialSymbolRult
        {
            public int m_iSymbolId = -1;
            public int m_iSingleWheelDisplayMaxAmount = 0;
            /// <summary>
            /// When set, the rule fails if the symbol is absent from the first wheel listed in
            /// m_iDisplayWheelAry.
            /// </summary>
            public bool m_bFixedAtFirstWheel = false;
            /// <summary>
            /// When set, a listed wheel without the symbol ends its run: if the needed count is
            /// already met, the symbol stops being shown on later wheels, otherwise the rule fails.
            /// </summary>
            public bool m_bContinuousInWheel = false;
            [Header("會出現的轉輪位置, 數字由低至高排序(從0開始)")]
            public int[] m_iDisplayWheelAry;
            [NonSerialized]
            public int m_iAccumulationAmount = 0;
            public int m_iNeedAmount = 3;
            [NonSerialized]
            public bool m_bRuleBreak = false;
            /// <summary>
            /// Parallel to m_iDisplayWheelAry; true marks a listed wheel as already processed, so
            /// it no longer counts as a remaining chance.
            /// </summary>
            [NonSerialized]
            public bool[] m_bCheckWheelAry;
            [NonSerialized]
            public bool m_bIsContinue = true;

            /// <summary>
            /// Must run before each spin's first wheel, because counts and break flags otherwise
            /// carry over; the check array is allocated on first use and cleared afterwards.
            /// </summary>
            public void Reset()
            {
                m_iAccumulationAmount = 0;
                m_bRuleBreak = false;
                m_bIsContinue = true;
                if (m_bCheckWheelAry == null)
                {
                    m_bCheckWheelAry = new bool[m_iDisplayWheelAry.Length];
                }
                else
                {
                    for (int i = 0; i < m_bCheckWheelAry.Length; i++)
                    {
                        m_bCheckWheelAry[i] = false;
                    }
                }
            }
        }


        [Serializable]
        public class SymbolReplaceSettingReorderableList : ReorderableList<SymbolReplaceSetting> { }

        [Header("SymbolId ReplaceSetting")]
        public SymbolReplaceSettingReorderableList ReplaceSymbolIdList = new SymbolReplaceSettingReorderableList();

        /// <summary>
        /// A symbol with m_iSearchSymbolId is treated as m_iReplaceSymbolId, but only while the
        /// rule for the replacement ID has not failed.
        /// </summary>
        [Serializable]
        public class SymbolReplaceSetting
        {
            [Header("將SearchSymbolId設定的Id當成ReplaceSymbolId設定的Id判斷")]
            public int m_iSearchSymbolId = 0;
            public int m_iReplaceSymbolId = 0;
            [Header("要不要使用取代Symbol的停輪音效")]
            public bool m_bUseReplaceSymbolWheelStopAudio = false;
        }


        /// <summary>
        /// Clears the spin state of every rule; call it before feeding the first wheel of a spin.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < SpecialSymbolRuleList.Count; i++)
            {
                SpecialSymbolRuleList[i].Reset();
            }
        }

        /// <summary>
        /// 設置各輪Rule計算
        /// </summary>
        /// <param name="_iWheelIndex">輪數</param>
        /// <param name="_iSingleWheelData">單輪symbol ID array</param>
        public void SetSingleWheelData(int _iWheelIndex, int[] _iSingleWheelData)
        {
            // The wheel's array is modified in place: replaced symbols are written back, so the
            // caller sees the substituted IDs afterwards. Each special symbol found on one of its
            // listed wheels adds one to that rule's count.
            for (int iCurrentSingleSymbol = 0; iCurrentSingleSymbol < _iSingleWheelData.Length; iCurrentSingleSymbol++)
            {
                //取代顯示symbolId設定
                if (ReplaceSymbolIdList != null && ReplaceSymbolIdList.List != null)
                {
                    SymbolReplaceSetting targetSymbolReplaceSetting = ReplaceSymbolIdList.Find(
                        delegate (SymbolReplaceSetting _SearchSymbolReplaceSetting)
                        {
                            return _SearchSymbolReplaceSetting.m_iSearchSymbolId == _iSingleWheelData[iCurrentSingleSymbol];
                        });
                    //有符合要置換symbol的設定，且，設定要被替換的symbol未違反任一規則
                    if (targetSymbolReplaceSetting != null && IsRuleBreak(targetSymbolReplaceSetting.m_iReplaceSymbolId) == false)
                    {
                        //停輪Id改成取代的id
                        _iSingleWheelData[iCurrentSingleSymbol] = targetSymbolReplaceSetting.m_iReplaceSymbolId;
                    }
                }

                //檢查累積
                SpecialSymbolRult targetSpecialSymbolRule = SpecialSymbolRuleList.Find(
                    delegate (SpecialSymbolRult _SearchSpecialSymbolRule)
                    {
                        return _SearchSpecialSymbolRule.m_iSymbolId == _iSingleWheelData[iCurrentSingleSymbol];
                    });
                if (targetSpecialSymbolRule != null && IntegerArrayExist(targetSpecialSymbolRule.m_iDisplayWheelAry, _iWheelIndex))
                {
                    targetSpecialSymbolRule.m_iAccumulationAmount++;
                }
            }

            //有記錄其他規則的特殊symbol，本輪沒有出現，且剩餘轉輪顯示數不足時，可以先判定規則失敗
            for (int iSpecialSymbolRuleIndex = 0; iSpecialSymbolRuleIndex < SpecialSymbolRuleList.Count; iSpecialSymbolRuleIndex++)
            {
                if (SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bRuleBreak == true)
                {
                    continue;
                }
                // Best case still reachable: unprocessed listed wheels times the per-wheel
                // maximum, plus what is already counted. For example, with wheels {0,1,2,3,4},
                // maximum 1 and need 3, finding nothing on wheels 0 to 2 gives 2 × 1 + 0 = 2 < 3
                // at wheel 2, and the rule fails; one earlier hit gives 2 × 1 + 1 = 3, and it
                // survives. CheckRemainingDisplayWheel also marks this wheel processed, so it runs
                // for every rule not yet broken.
                int iAllowDisplayReaminingAMount = CheckRemainingDisplayWheel(iSpecialSymbolRuleIndex, _iWheelIndex) * SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSingleWheelDisplayMaxAmount + SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iAccumulationAmount;

                //剩餘轉輪顯示數不足(不能再取代其它symbol)
                if (iAllowDisplayReaminingAMount < SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iNeedAmount)
                {
                    SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bRuleBreak = true;
                    //檢查是否是取代symbol，發出規則失敗事件
                    CheckRlueBreak(SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSymbolId);
                }
                //最右1輪
                else if (SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bFixedAtFirstWheel == true &&
                   SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iDisplayWheelAry[0] == _iWheelIndex &&
                   IntegerArrayExist(_iSingleWheelData, SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSymbolId) == false)
                {
                    SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bRuleBreak = true;
                    //檢查是否是取代symbol，發出規則失敗事件
                    CheckRlueBreak(SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSymbolId);
                }
                //這輪不再顯示wheelAry中
                else if (SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bContinuousInWheel == true &&
                   IntegerArrayExist(SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iDisplayWheelAry, _iWheelIndex) == true &&
                   IntegerArrayExist(_iSingleWheelData, SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSymbolId) == false)
                {
                    // A run that ends after reaching the need is kept but stopped, which makes
                    // CheckSymbolShow return false for this symbol on later wheels.
                    if (SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iAccumulationAmount < SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iNeedAmount)
                    {
                        SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bRuleBreak = true;
                        //檢查是否是取代symbol，發出規則失敗事件
                        CheckRlueBreak(SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_iSymbolId);
                    }
                    else
                    {
                        SpecialSymbolRuleList[iSpecialSymbolRuleIndex].m_bIsContinue = false;
                    }
                }
            }
        }

        /// <summary>
        /// 檢查是不是取代symbolId的設定，是的話發出規則失敗事件
        /// </summary>
        /// <param name="_iSpecialSymbolId">被取代symbolId</param>
        public void CheckRlueBreak(int _iSpecialSymbolId)
        {
            // Nothing is reported when no listener is attached. Substitute symbols are reported
            // first, then the special symbol itself, and several settings that share one
            // replacement each produce a call.
            if (RuleBreak != null)
            {
                if (ReplaceSymbolIdList.Count > 0)
                {
                    for (int i = 0; i < ReplaceSymbolIdList.Count; i++)
                    {
                        //取代的symbolId等於被取代symbolId
                        if (ReplaceSymbolIdList[i].m_iReplaceSymbolId == _iSpecialSymbolId)
                        {
                            RuleBreak(ReplaceSymbolIdList[i].m_iSearchSymbolId);
                        }
                    }
                }
                RuleBreak(_iSpecialSymbolId);
            }
        }

        /// <summary>
        /// 檢查這輪是否顯示symbol
        /// </summary>
        /// <param name="_iWheelIndex">輪數</param>
        /// <param name="_iSymbolID">symbol id</param>
        public bool CheckSymbolShow(int _iWheelIndex, int _iSymbolID)
        {
            // The ID is first mapped through an active replacement, so a substitute is judged by
            // its special symbol's rule. IDs without a rule always return true. A rule's symbol
            // returns false once its rule has failed, on wheels the rule does not list, and after
            // its run has stopped.
            if (ReplaceSymbolIdList != null && ReplaceSymbolIdList.List != null)
            {
                SymbolReplaceSetting targetSymbolReplaceSetting = ReplaceSymbolIdList.Find(
                    delegate (SymbolReplaceSetting _SearchSymbolReplaceSetting)
                    {
                        return _SearchSymbolReplaceSetting.m_iSearchSymbolId == _iSymbolID;
                    });
                //有符合要置換symbol的設定，且，設定要被替換的symbol未違反任一規則
                if (targetSymbolReplaceSetting != null && IsRuleBreak(targetSymbolReplaceSetting.m_iReplaceSymbolId) == false)
                {
                    _iSymbolID = targetSymbolReplaceSetting.m_iReplaceSymbolId;
                }
            }

            SpecialSymbolRult targetSpecialSymbolRule = SpecialSymbolRuleList.Find(
                    delegate (SpecialSymbolRult _SearchSpecialSymbolRule)
                    {
                        return _SearchSpecialSymbolRule.m_iSymbolId == _iSymbolID;
                    });
            if (targetSpecialSymbolRule != null)
            {
                if (targetSpecialSymbolRule.m_bRuleBreak == true || IntegerArrayExist(targetSpecialSymbolRule.m_iDisplayWheelAry, _iWheelIndex) == false)
                {
                    return false;
                }
                if (targetSpecialSymbolRule.m_bIsContinue == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 有被取代的symbolId設定，回傳資訊
        /// </summary>
        /// <param name="_iSearchSymbol">被取代symbolId</param>
        /// <param name="_bUseWheelStopAudio">需不需要撥放停輪音效</param>
        /// <param name="_iSymbolIndex">要撥第幾號</param>
        public void GetReplaceSymbolData(int _iSearchSymbol, ref bool _bUseWheelStopAudio, ref int _iSymbolIndex)
        {
            // The ref arguments are overwritten only when a replacement applies and its rule has
            // not failed; otherwise the caller's values stay as passed in. The index written is
            // the replacement symbol ID.
            if (ReplaceSymbolIdList.List != null && ReplaceSymbolIdList.Count > 0)
            {
                //有符合要置換symbol的設定，且，設定要被替換的symbol未違反任一規則
                SymbolReplaceSetting targetSymbolReplaceSetting = ReplaceSymbolIdList.Find(
                    delegate (SymbolReplaceSetting _SearchSymbolReplaceSetting)
                    {
                        return _SearchSymbolReplaceSetting.m_iSearchSymbolId == _iSearchSymbol;
                    });
                if (targetSymbolReplaceSetting != null && IsRuleBreak(targetSymbolReplaceSetting.m_iReplaceSymbolId) == false)
                {
                    _iSymbolIndex = targetSymbolReplaceSetting.m_iReplaceSymbolId;
                    _bUseWheelStopAudio = targetSymbolReplaceSetting.m_bUseReplaceSymbolWheelStopAudio;
                }
            }
        }

        /// <summary>
        /// 設定轉輪出現的步驟，需要手動設定
        /// </summary>
        /// <param name="_iRuleIndex">對應第幾個rule</param>
        /// <param name="_iWheelIndex">輪數</param>
        public void SetTargetWheelIsChecked(int _iRuleIndex, int _iWheelIndex)
        {
            // Marks a listed wheel as processed outside SetSingleWheelData, which lowers the
            // remaining count used by later checks; wheels not in the rule's list are ignored.
            int[] iDisplayWheelAry = SpecialSymbolRuleList[_iRuleIndex].m_iDisplayWheelAry;

            if (SpecialSymbolRuleList[_iRuleIndex].m_bCheckWheelAry == null)
            {
                SpecialSymbolRuleList[_iRuleIndex].m_bCheckWheelAry = new bool[iDisplayWheelAry.Length];
            }

            int iFindedIndex = System.Array.FindIndex(iDisplayWheelAry, delegate (int i)
            {
                return i == _iWheelIndex;
            });

            if (iFindedIndex > -1)
            {
                SpecialSymbolRuleList[_iRuleIndex].m_bCheckWheelAry[iFindedIndex] = true;
            }
        }

        public void SetRuleAccumulationAmountPlusOne(int _iRuleIndex)
        {
            // Adds to the count by rule index directly, without consulting the rule's wheel list.
            SpecialSymbolRuleList[_iRuleIndex].m_iAccumulationAmount++;
        }

        /// <summary>
        /// 檢查symbol規則是否有失敗
        /// </summary>
        private bool IsRuleBreak(int _iSymbolId)
        {
            // A symbol with no rule counts as not broken, so a replacement into it stays active.
            SpecialSymbolRult targetSpecialSymbolRule = SpecialSymbolRuleList.Find(
                      delegate (SpecialSymbolRult _SearchSpecialSymbolRule)
                      {
                          return _SearchSpecialSymbolRule.m_iSymbolId == _iSymbolId;
                      });
            if (targetSpecialSymbolRule != null && targetSpecialSymbolRule.m_bRuleBreak == true)
            {
                return true;
            }
            return false;
        }

        private bool IntegerArrayExist(int[] _iAry, int _iValue)
        {
            for (int i = 0; i < _iAry.Length; i++)
            {
                if (_iAry[i] == _iValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 檢查還有幾輪會出現此symbol
        /// </summary>
        /// <param name="_iIndex">rule</param>
        /// <param name="_iCurrentWheelIndex">輪數</param>
        private int CheckRemainingDisplayWheel(int _iIndex, int _iCurrentWheelIndex)
        {
            // Counts listed wheels that are neither the current wheel nor already processed, and
            // as a side effect marks the current wheel processed. For example, with the list
            // {1,3,5}, wheel 1 done and current wheel 3, it returns 1.
            int[] iDisplayWheelAry = SpecialSymbolRuleList[_iIndex].m_iDisplayWheelAry;
            if (SpecialSymbolRuleList[_iIndex].m_bCheckWheelAry == null)
            {
                SpecialSymbolRuleList[_iIndex].m_bCheckWheelAry = new bool[iDisplayWheelAry.Length];
            }
            int iRemainingDisplayWheelAmount = 0;

            for (int i = 0; i < iDisplayWheelAry.Length; i++)
            {
                //這輪
                if (iDisplayWheelAry[i] == _iCurrentWheelIndex)
                {
                    SpecialSymbolRuleList[_iIndex].m_bCheckWheelAry[i] = true;
                }
                //未完成的輪數
                else if (SpecialSymbolRuleList[_iIndex].m_bCheckWheelAry[i] == false)
                {
                    iRemainingDisplayWheelAmount++;
                }
            }
            return iRemainingDisplayWheelAmount;
        }
    }
}
