/*
 * Links server data to the feature bar for the main game. At game start it builds a table of
 * feature items for each bet and shows the entry for the current total bet, refreshing it when the
 * bet changes. On each spin it clears the wheels due to trigger, then reads them again from the
 * spin result. As each wheel stops, it plays the bar's prepare-trigger animation for every
 * matching entry. Event handlers are attached in Awake and detached in OnDestroy.
 */
using QUAVATO.SlotGameEx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G78_FeatureGameCtrl : MonoBehaviour
    {
        /// <summary>
        /// Null means no wheel is armed; OnPrepareSpin and SetSpinExtraData both reset it.
        /// </summary>
        int[] m_PrepareTriggerFeatureWheel = null;//每個轉輪等於幾就是要跑特色
        [SerializeField] G78_FeatureBar m_FeatureBar;
        [SerializeField] UGUI_WheelBlockControllerEx m_WheelBlockControllerEx;
        /// <summary>
        /// Keyed by total bet value; each array holds that bet's items in bar order, with the
        /// newest at the end, as AddItemInfo keeps it.
        /// </summary>
        Dictionary<double, G78_FeatureItemInfo[]> m_ItemInfoDic = new Dictionary<double, G78_FeatureItemInfo[]>();

        void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += GetStartGameExtraData;
            MainGameHostEx.s_Event_SpinRequest += SetSpinExtraData;
            SlotGDK.Instance.Event_ClickChangeBet += ResetCurrentBetFeatureItem;
            m_WheelBlockControllerEx.Event_PrepareSpin += OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped += OnSingleWheelStop;
        }
        void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= GetStartGameExtraData;
            MainGameHostEx.s_Event_SpinRequest -= SetSpinExtraData;
            SlotGDK.Instance.Event_ClickChangeBet -= ResetCurrentBetFeatureItem;
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnPrepareSpin;
            m_WheelBlockControllerEx.Event_SingleWheelStopped -= OnSingleWheelStop;
        }
        //進遊戲收到的extra_info
        void GetStartGameExtraData(EventArgs _Args)
        {
            var _StartGameArgs = _Args as StartGameExArgs;

            // "bet_item_info" maps bet strings to objects with parallel "item" (kind codes) and
            // "arg" arrays; index j of both arrays makes one item.
            var BetItemJson = _StartGameArgs.ExtraInfo.ToJSON("bet_item_info");
            List<string> _BetAry = new List<string>(BetItemJson.fields.Keys);
            JSON _ItemJSON = null;
            for (int i = 0; i < _BetAry.Count; i++)
            {
                List<G78_FeatureItemInfo> _G78FeatureItemInfoAry = new List<G78_FeatureItemInfo>();
                _ItemJSON = BetItemJson.ToJSON(_BetAry[i]);
                var itemAry = _ItemJSON.ToArray<int>("item");
                var argAry = _ItemJSON.ToArray<double>("arg");
                for (int j = 0; j < itemAry.Length; j++)
                {
                    G78_FeatureItemInfo _G78FeatureItemInfo =
                        new G78_FeatureItemInfo((G78_FeatureItemKind)Enum.ToObject(typeof(G78_FeatureItemKind), itemAry[j])
                        , argAry[j]);
                    _G78FeatureItemInfoAry.Add(_G78FeatureItemInfo);
                }
                // Invariant culture parses "2.5" as 2.5 on any locale. Two keys that parse to the
                // same value, or a key already in the table, make Add throw.
                m_ItemInfoDic.Add(double.Parse(_BetAry[i], System.Globalization.CultureInfo.InvariantCulture), _G78FeatureItemInfoAry.ToArray());
            }
            ResetCurrentBetFeatureItem();
        }
        //改變下注時更新特色欄
        public void ResetCurrentBetFeatureItem()
        {
            // The lookup needs the exact double of the current total bet; with no match the bar
            // keeps what it already shows.
            if (m_ItemInfoDic.ContainsKey(SlotGameDataEx.s_dTotalBetValue))
            {
                var _G78FeatureItemInfoAry = m_ItemInfoDic[SlotGameDataEx.s_dTotalBetValue];
                m_FeatureBar.Init(_G78FeatureItemInfoAry);
            }
        }

        //spin額外數值
        bool SetSpinExtraData(EventArgs _Args)
        {
            m_PrepareTriggerFeatureWheel = null;//spin完就將要特色的轉輪值清空，避免輪空時值得狀態不變舊的特色被觸發
            var _SpinResultArgs = _Args as SpinResultExArgs;
            if (_SpinResultArgs.ExtraInfo != null)
            {
                //有特色 
                SetStopWheelPrepareTriggerFeatureWheel(_SpinResultArgs.ExtraInfo.ToArray<int>("feature_wheel"));
            }
            //中特色外部couroutine依然照常跑連線和結算
            return false;
        }

        //設定要幾轉的時候要跑特色
        public void SetStopWheelPrepareTriggerFeatureWheel(int[] _ifeature_wheelAry)
        {
            // Must be set after OnPrepareSpin for the current spin, because that handler wipes it.
            m_PrepareTriggerFeatureWheel = _ifeature_wheelAry;
        }

        //老虎機加特色欄只能右邊加一個移除最左邊那個
        public void AddItemInfo(G78_FeatureItemInfo _FeatureItemInfo)
        {
            var _G78FeatureItemInfo = m_ItemInfoDic[SlotGameDataEx.s_dTotalBetValue];
            var newG78FeatureItemInfoAry = new G78_FeatureItemInfo[_G78FeatureItemInfo.Length];
            // Shifts left by one and drops the first item; for example, [A,B,C] plus D becomes
            // [B,C,D], and the length is unchanged.
            Array.Copy(_G78FeatureItemInfo, 1, newG78FeatureItemInfoAry, 0, _G78FeatureItemInfo.Length - 1);
            newG78FeatureItemInfoAry[newG78FeatureItemInfoAry.Length - 1] = _FeatureItemInfo;
            // The new array is stored under the current bet, so a later ResetCurrentBetFeatureItem
            // shows the shifted list.
            m_ItemInfoDic[SlotGameDataEx.s_dTotalBetValue] = newG78FeatureItemInfoAry;
            m_FeatureBar.AddItems(_FeatureItemInfo);
        }

        void OnPrepareSpin()
        {
            m_FeatureBar.RsetFeature();
            m_PrepareTriggerFeatureWheel = null;//轉的那刻將要特色的轉輪設為null
        }
        //當單輪停止的時候
        void OnSingleWheelStop(int _iWheelCtrlIndex, int _iWheelIndex, UGUI_SymbolEx[] _SortedSymbolAry)
        {
            if (m_PrepareTriggerFeatureWheel != null)
            {
                // Every matching entry triggers, so a wheel listed twice plays the animation
                // twice.
                for (int i = 0; i < m_PrepareTriggerFeatureWheel.Length; i++)
                {
                    if (m_PrepareTriggerFeatureWheel[i] == _iWheelIndex)
                    {
                        m_FeatureBar.PlayPrepareTriggerFeature(_iWheelIndex);
                    }
                }
            }
        }
    }
}
