/*
 * Decides, reel by reel, whether a special symbol should keep showing its stop effect, using
 * per-symbol rules in SymbolShowRuleList. Progress for each symbol is kept in m_CheckedShowList as
 * a CheckedShowItem. Each item records which wheels counted, how many hits there were, and whether
 * the run is broken; once broken, later checks for that symbol return false.
 * CheckTargetIsShowEffect and AddShinyCountInTargetCheckedShowItem both create items on demand.
 * Items persist across calls until Reset clears them.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
#pragma warning disable 1591

namespace QUAVATO
{
    public class SymbolShowRule : MonoBehaviour
    {
        [Header("When Stop, Special Symbol Effect Rule")]
        public SymbolShowRuleReorderableList SymbolShowRuleList = new SymbolShowRuleReorderableList();
        /// <summary>
        /// Per-symbol progress, created on demand and kept until Reset.
        /// </summary>
        private DynamicList<CheckedShowItem> m_CheckedShowList = new DynamicList<CheckedShowItem>();

        [Serializable]
        public class SymbolShowRuleReorderableList : ReorderableList<SpecialSymbolItem> { }

		#region SerializableClass
		[Serializable]
        public class SpecialSymbolItem
        {
            /// <summary>
            /// The standard of stopping when this symbol is mutiple symbols. (Scatter symbol is a typical case.) If that is marked true, DisplayWheelAry should have only to fill maximality WheelIndex.
            /// </summary>
            public bool IsMutiSymbolsInWheel = false;

            public int SymbolID = -1;
            public int SymbolAmount = 3;

            /// <summary>
            /// The standard of stopping when this symbol is continuous in different wheels. 
            /// </summary>
            public bool IsContinuous;
            /// <summary>
            /// Wheel indexes in checking order. Position 0 is the origin reel for IsFixedAtFirst,
            /// and the last position ends the run. A wheel missing from the array gets position -1
            /// in CheckTargetIsShowEffect.
            /// </summary>
            public int[] DisplayWheelAry;

            public bool IsFixedAtFirst = true;
        }

        /// <summary>
        /// ShinyCount and ShinyWheelList can differ: ShinyWheelList holds each wheel at most once
        /// in most paths, while ShinyCount may grow several times for the same wheel.
        /// </summary>
        public class CheckedShowItem
        {
            public int SymbolID;
            public int ShinyCount;
            public bool IsBreak;
            public DynamicList<int> ShinyWheelList = new DynamicList<int>();
            /// <summary>
            /// CheckTargetIsShowEffect keeps separate items per CheckType for the same symbol,
            /// while GetShowItem and AddShinyCountInTargetCheckedShowItem match on SymbolID alone.
            /// </summary>
            public int CheckType = -1;

            public CheckedShowItem(int Index, int Check)
            {
                SymbolID = Index;
                IsBreak = false;
                ShinyCount = 0;
                CheckType = Check;
                ShinyWheelList = new DynamicList<int>();
            }
        }
        #endregion

        /// <summary>
        /// Appends to the existing rules rather than replacing them.
        /// </summary>
        protected void SetSymbolShowRule(SpecialSymbolItem[] SettingInfoAry)
        {
            SymbolShowRuleList.List.AddRange(SettingInfoAry);
        }

        public void Reset()
        {
            m_CheckedShowList.Clear();
        }

        /// <summary>
        /// Returns the first item for SymbolID whatever its CheckType, or null if none exists.
        /// </summary>
        public CheckedShowItem GetShowItem(int SymbolID)
        {
            CheckedShowItem Resault = m_CheckedShowList.Find(delegate (CheckedShowItem obj) { return obj.SymbolID == SymbolID; });
            return Resault;
        }

        /// <summary>
        /// Records a hit, creating a CheckType 0 item if the symbol has none. The wheel is added to
        /// ShinyWheelList only once. With IsMutiSymbolsInWheel the count always grows by AddCount;
        /// otherwise it grows only when the wheel was already listed, so a first hit on a wheel
        /// records just the wheel.
        /// </summary>
        public void AddShinyCountInTargetCheckedShowItem(int WheelIndex, int SymbolID, int AddCount)
        {
            CheckedShowItem ResaultInfo = m_CheckedShowList.Find(delegate (CheckedShowItem obj) { return obj.SymbolID == SymbolID; });
            if (ResaultInfo == null)
            {
                ResaultInfo = new CheckedShowItem(SymbolID, 0);
                m_CheckedShowList.Add(ResaultInfo);
            }
            // Expects a rule for SymbolID to exist, since it is read below without a null check.
            SpecialSymbolItem SettingInfoObj = SymbolShowRuleList.Find(obj => obj.SymbolID == SymbolID);
            bool IsNewInfoInList = false;
            if (!ResaultInfo.ShinyWheelList.Contains(WheelIndex))
            {
                IsNewInfoInList = true;
                ResaultInfo.ShinyWheelList.Add(WheelIndex);
            }
            if((!SettingInfoObj.IsMutiSymbolsInWheel && !IsNewInfoInList) || SettingInfoObj.IsMutiSymbolsInWheel)
                ResaultInfo.ShinyCount += AddCount;
        }

        /// <summary>
        /// Returns whether this wheel's symbol should show its effect and updates the item's
        /// progress. Symbols with no rule return true and leave no item.
        /// </summary>
        public bool CheckTargetIsShowEffect(WheelEx WheelObj, int SymbolID, int SymbolSeat, int CheckType = 0)
        {
            CheckedShowItem ResaultInfo = m_CheckedShowList.Find(delegate (CheckedShowItem obj) { return obj.SymbolID == SymbolID && obj.CheckType == CheckType; });
            SpecialSymbolItem SettingInfoObj = SymbolShowRuleList.Find(obj => obj.SymbolID == SymbolID);
            if (SettingInfoObj != null)
            {
                int TargetWheelIndex = WheelObj.WheelIndex;
                int TargetReel_Origin = SettingInfoObj.DisplayWheelAry[0];
                // Position of this wheel in DisplayWheelAry, or -1 if unlisted; with {0,2,4},
                // wheel 2 gives 1.
                int TargetReel_Fix = Array.FindIndex(SettingInfoObj.DisplayWheelAry, n => n == TargetWheelIndex);
                if (ResaultInfo != null)
                {
                    if (ResaultInfo.IsBreak)
                        return false;

                    // With one symbol per wheel, a ShinyCount equal to this position plus one
                    // means this position was already counted, so it returns true again without
                    // counting.
                    if (!SettingInfoObj.IsMutiSymbolsInWheel && (ResaultInfo.ShinyCount - 1) == TargetReel_Fix)
                        return true;
                }

                if (ResaultInfo == null)
                {
                    ResaultInfo = new CheckedShowItem(SymbolID, CheckType);
                    m_CheckedShowList.Add(ResaultInfo);
                }

                #region SettingStandard_IsFixedAtFirst
                bool IsShowInEffect = true;
                // With IsFixedAtFirst the run must begin on the origin reel. The origin reel
                // counts and returns true, while a later reel reached with nothing counted breaks
                // the item.
                if (SettingInfoObj.IsFixedAtFirst)
                {
                    // If it's fixed symbol, but target has shinning symbol in wheels, secondary regulation should pass then stop and show.
                    if (TargetWheelIndex == TargetReel_Origin)
                    {
                        ResaultInfo.ShinyWheelList.Add(TargetWheelIndex);
                        ResaultInfo.ShinyCount++;
                        return IsShowInEffect;
                    }
                    else if (ResaultInfo.ShinyCount == 0)
                    {
                        IsShowInEffect = false;
                        ResaultInfo.IsBreak = true;
                        return IsShowInEffect;
                    }
                }
                #endregion SettingStandard_IsFixedAtFirst

                if (!ResaultInfo.IsBreak)
                {
                    int TargetCount = SettingInfoObj.DisplayWheelAry.Length;
                    if (SettingInfoObj.IsContinuous)
                    {
                        int ShinyCount = ResaultInfo.ShinyWheelList.Count;
                        // -1 stands for an empty ShinyWheelList.
                        int LastShinyWheel_Index = ShinyCount == 0 ? -1 : ResaultInfo.ShinyWheelList[ShinyCount - 1];
                        // Only counts when no reel has been counted yet and this reel is listed,
                        // or when the listed reel just before this one is the last entry. That
                        // entry is a wheel index, so it is compared against the wheel index
                        // listed at the previous position of DisplayWheelAry.
                        bool IsCanBeCounted = (LastShinyWheel_Index == -1 && TargetReel_Fix != -1) || (LastShinyWheel_Index > -1 && TargetReel_Fix > 0 && SettingInfoObj.DisplayWheelAry[TargetReel_Fix - 1] == LastShinyWheel_Index);
                        if (IsCanBeCounted)
                        {
                            if (!ResaultInfo.ShinyWheelList.Contains(TargetWheelIndex))
                                ResaultInfo.ShinyWheelList.Add(TargetWheelIndex);

                            ResaultInfo.ShinyCount++;
                        }
                        else
                        {
                            IsShowInEffect = false;
                            ResaultInfo.IsBreak = true;
                        }
                    }
                    else
                    {
                        // Unlisted wheels neither count nor break, and fall through to return
                        // true.
                        if (TargetReel_Fix != -1)
                        {
                            ResaultInfo.ShinyCount++;
                            // Example with DisplayWheelAry {0,1,2,3,4}, SymbolAmount 3 and one
                            // symbol per wheel: a first hit at position 3 makes ShinyCount 1, with
                            // 1 wheel left and 2 still needed, so 2 > 1 breaks. With
                            // IsMutiSymbolsInWheel and 3 visible symbols, the remaining wheel
                            // allows 3, so the run continues.
                            int IngoreWheelCount = TargetCount - TargetReel_Fix - 1;
                            int IngoreSymbolCount = SettingInfoObj.IsMutiSymbolsInWheel ? IngoreWheelCount * WheelObj.VisibleSymbolAmount : IngoreWheelCount;
                            int ShoudShowCount = SettingInfoObj.SymbolAmount - ResaultInfo.ShinyCount;
                            if (ShoudShowCount > IngoreSymbolCount)
                            {
                                IsShowInEffect = false;
                                ResaultInfo.IsBreak = true;
                            }
                            else if (!ResaultInfo.ShinyWheelList.Contains(TargetWheelIndex))
                                ResaultInfo.ShinyWheelList.Add(TargetWheelIndex);
                        }
                    }

                    // On the last listed wheel, a seat at or beyond the visible plus above-top
                    // symbols breaks the item. This call still returns its result, but later
                    // checks return false.
                    if (!ResaultInfo.IsBreak && IsShowInEffect && TargetReel_Fix == SettingInfoObj.DisplayWheelAry.Length - 1)
                    {
                        int VisableSymbolIndex = WheelObj.VisibleSymbolAmount + WheelObj.OutOfTopSymbolAmount;
                        if (SymbolSeat >= VisableSymbolIndex)
                            ResaultInfo.IsBreak = true;
                    }
                }

                return IsShowInEffect;
            }
            return true;
        }
    }
}
#pragma warning restore 1591
