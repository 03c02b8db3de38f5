/*
 * Keeps, per bet amount, a snapshot of the main-game wheel result, the five feature-wheel flags
 * and whether the feature header shows, so switching bets can bring back the feature state last
 * seen at that bet. The start-request handler seeds the dictionary from the server's ft_result
 * block and builds a random fallback result. The spin-request and process-finished handlers raise
 * m_IsNewResult and then save at once through SaveBetData, which clears the flag again. The
 * bet-change handler saves the old bet and shows the new one through ShowTargetBetData. Keys are
 * bet values cast to long, so the fractional part is dropped: bets 2.3 and 2.9 share key 2.
 */
namespace QUAVATO
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using QUAVATO.SlotGameEx;

    public class G89_DataManager : MonoBehaviour
    {
        /// <summary>
        /// Set to true only just before SaveBetData runs from the spin-request and process-finished
        /// handlers. Both SaveBetData overloads and ShowTargetBetData reset it to false, so other
        /// callers store nothing through the flag-gated paths.
        /// </summary>
        private bool m_IsNewResult;

        /// <summary>
        /// Bet whose snapshot is on screen. OnChangeBet compares it with SlotGameDataEx.s_dBetValue
        /// to detect a bet switch.
        /// </summary>
        private double m_CurrentLineBet;

        /// <summary>
        /// Fallback result used when a bet has no snapshot: one five-symbol array per wheel, filled
        /// in OnGetStartRequest.
        /// </summary>
        public List<short[]> m_DefaultResultList;

        /// <summary>
        /// Created only in OnGetStartRequest, so every method that reads it needs a start request
        /// to have arrived first.
        /// </summary>
        private Dictionary<long, DataItem> m_DataDict;

        /// <summary>
        /// Subscribes five handlers to the host's static events and the GDK bet-change event.
        /// OnDestroy removes the same five, so a destroyed instance is not called back.
        /// </summary>
        private void Awake()
        {
            // Event
            MainGameHostEx.s_Event_AfterStartGameRequest += this.OnGetStartRequest;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += this.OnReStartGame;
            MainGameHostEx.s_Event_SpinRequest += this.OnGetSpinRequest;
            MainGameHostEx.s_Event_ProcessFinished += this.OnProcessFinished;
            SlotGDK.Instance.Event_ClickChangeBet += this.OnChangeBet;
        }

        private void OnDestroy()
        {
            // Event
            MainGameHostEx.s_Event_AfterStartGameRequest -= this.OnGetStartRequest;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= this.OnReStartGame;
            MainGameHostEx.s_Event_SpinRequest -= this.OnGetSpinRequest;
            MainGameHostEx.s_Event_ProcessFinished -= this.OnProcessFinished;
            SlotGDK.Instance.Event_ClickChangeBet -= this.OnChangeBet;

            this.m_DataDict.Clear();
        }

        /// <summary>
        /// Does nothing unless m_IsNewResult is set. With the feature active, it replaces or adds
        /// the entry for Bet, using the result now on the wheels. Without the feature, it removes
        /// any entry for that bet, so later that bet falls back to the default result.
        /// </summary>
        public void SaveBetData(double Bet)
        {
            var key = (long)Bet;

            if (this.m_IsNewResult)
            {
                if (G89_GameManager.Instance.WildManager.GetIsFeatureNow())
                {
                    var newData = new DataItem(G89_GameManager.Instance.WheelCtrl.GetResultAry(),
                        G89_GameManager.Instance.WildManager.GetFeatureWheelStatusAry(),
                        G89_GameManager.Instance.WildManager.GetIsShowFeatureHeaderNow());
                    if (this.m_DataDict.ContainsKey(key))
                    {
                        this.m_DataDict[key] = newData;
                    }
                    else
                    {
                        this.m_DataDict.Add(key, newData);
                    }
                }
                else if (this.m_DataDict.ContainsKey(key))
                {
                    this.m_DataDict.Remove(key);
                }
            }

            this.m_IsNewResult = false;
        }

        /// <summary>
        /// Like the overload above, but takes the result from the spin response rather than the
        /// wheels. It never removes an entry when the feature is inactive.
        /// </summary>
        public void SaveBetData(double Bet, List<short[]> ResultAry)
        {
            var key = (long)Bet;

            if (this.m_IsNewResult && G89_GameManager.Instance.WildManager.GetIsFeatureNow())
            {
                var newData = new DataItem(ResultAry,
                    G89_GameManager.Instance.WildManager.GetFeatureWheelStatusAry(),
                    G89_GameManager.Instance.WildManager.GetIsShowFeatureHeaderNow());
                if (this.m_DataDict.ContainsKey(key))
                {
                    this.m_DataDict[key] = newData;
                }
                else
                {
                    this.m_DataDict.Add(key, newData);
                }
            }

            this.m_IsNewResult = false;
        }

        /// <summary>
        /// Skips the m_IsNewResult check and keys by the live SlotGameDataEx bet, not
        /// m_CurrentLineBet. The entry is upserted only while the feature is active.
        /// </summary>
        public void SaveNowBetData()
        {
            if (G89_GameManager.Instance.WildManager.GetIsFeatureNow())
            {
                var key = (long)SlotGameDataEx.s_dBetValue;
                var newData = new DataItem(G89_GameManager.Instance.WheelCtrl.GetResultAry(),
                    G89_GameManager.Instance.WildManager.GetFeatureWheelStatusAry(),
                    G89_GameManager.Instance.WildManager.GetIsShowFeatureHeaderNow());
                if (this.m_DataDict.ContainsKey(key))
                {
                    this.m_DataDict[key] = newData;
                }
                else
                {
                    this.m_DataDict.Add(key, newData);
                }
            }
        }

        /// <summary>
        /// Puts the m_CurrentLineBet snapshot back on the wheels and into the wild manager, and
        /// does nothing if that bet has none. Unlike ShowTargetBetData, it leaves the header, light
        /// frames and scenery as they are.
        /// </summary>
        public void ShowCurrentBetDataWhenItemUsed()
        {
            var key = (long)this.m_CurrentLineBet;
            if (this.m_DataDict.ContainsKey(key))
            {
                var dataItem = this.m_DataDict[key];
                G89_GameManager.Instance.WheelCtrl.SetWheelData(null, dataItem.ResultList);

                G89_GameManager.Instance.WildManager.SetResultList(dataItem.ResultList, dataItem.WheelStatusAry);
                G89_GameManager.Instance.WheelCtrl.SetResultAry(dataItem.ResultList);
            }
        }

        public void ShowTargetBetData(double Bet)
        {
            var key = (long)Bet;
            // Header and light frames are cleared first, so a bet without a snapshot does not keep
            // the previous bet's feature visuals.
            G89_GameManager.Instance.WildManager.HideFeatureHeader(false);
            G89_GameManager.Instance.WildManager.HideLightFrames();
            if (this.m_DataDict.ContainsKey(key))
            {
                var dataItem = this.m_DataDict[key];
                G89_GameManager.Instance.WildManager.SetResultList(dataItem.ResultList, dataItem.WheelStatusAry);
                G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
                // Entries seeded from ft_result always have IsShowHeader true. Saved entries take
                // it from the wild manager at save time.
                if (dataItem.IsShowHeader)
                {
                    G89_GameManager.Instance.WildManager.ShowFeatureHeader(1);
                }
                else
                {
                    G89_GameManager.Instance.WildManager.ChangeLightFrames();
                    G89_GameManager.Instance.SceneryCtrl.ShowMainGameScenery();
                }
                G89_GameManager.Instance.WheelCtrl.SetWheelData(null, dataItem.ResultList);
            }
            else
            {
                // There is no snapshot for this bet. The wheels reset to the random default
                // result, with no feature-wheel flags, only if a feature is still shown from the
                // previous bet.
                if (G89_GameManager.Instance.WildManager.GetIsFeatureNow())
                {
                    G89_GameManager.Instance.SceneryCtrl.ShowMainGameScenery();

                    G89_GameManager.Instance.WildManager.SetResultList(this.m_DefaultResultList, null);
                    G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
                    G89_GameManager.Instance.WheelCtrl.SetWheelData(null, this.m_DefaultResultList);
                }
            }

            // Symbols are rebuilt after any of the wheel changes above, so the shown prefabs match
            // the new result.
            G89_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            G89_GameManager.Instance.SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();

            this.m_IsNewResult = false;
        }

        // G89
        private void OnGetStartRequest(EventArgs Args)
        {
            var args = Args as StartGameExArgs;

            // UnityEngine.Random.Range with int bounds excludes the maximum, so each symbol ID is
            // 10 to 16.
            this.m_DefaultResultList = new List<short[]>();
            for (int i = 0; i < G89_GameManager.Instance.WheelCtrl.WheelAmount; ++i)
            {
                var ary = new short[5];
                for (int j = 0; j < 5; j++)
                {
                    ary[j] = (short)UnityEngine.Random.Range(10, 17);
                }
                this.m_DefaultResultList.Add(ary);
            }

            // G89
            // init data dict
            this.m_DataDict = new Dictionary<long, DataItem>();
            // ft_result maps bet strings to objects holding r (arrays keyed "0" to "4") and f
            // (feature-wheel flags). For example, key "50" becomes dictionary key 50, and
            // long.Parse throws on a non-numeric key.
            var jsonData = args.ExtraInfo.ToJSON("ft_result");
            var keyList = new List<string>(jsonData.fields.Keys);
            for (int i = 0, imax = keyList.Count; i < imax; ++i)
            {
                var tmpJson = jsonData.ToJSON(keyList[i]);
                var jsonWheelData = tmpJson.ToJSON("r");

                var key = long.Parse(keyList[i]);
                // create dataitem
                this.m_DataDict.Add(key, new DataItem(new List<short[]>(), tmpJson.ToArray<bool>("f"), true));

                // Exactly five wheel arrays are read, whatever WheelAmount is.
                for (int j = 0; j < 5; j++)
                {
                    this.m_DataDict[key].ResultList.Add(jsonWheelData.ToArray<short>(j.ToString()));
                }
            }
            keyList.Clear();
            keyList = null;

            this.m_CurrentLineBet = SlotGameDataEx.s_dBetValue;

            // The current bet's snapshot, with header style 0, is restored only when no special
            // game is running (INIT) or when an item is in use.
            if (args.GameStatusData.SGState == SpecialGameState.INIT)
            {
                var key = (long)this.m_CurrentLineBet;
                if (this.m_DataDict.ContainsKey(key))
                {
                    var dataItem = this.m_DataDict[key];
                    G89_GameManager.Instance.WheelCtrl.SetWheelData(null, dataItem.ResultList);
                    G89_GameManager.Instance.WildManager.SetResultList(dataItem.ResultList, dataItem.WheelStatusAry);
                    G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
                    G89_GameManager.Instance.WildManager.ShowFeatureHeader(0);
                }
            }
            else if (SlotGDK.Instance.IsItemUsing)
            {
                // 使用道具時候
                var key = (long)this.m_CurrentLineBet;
                if (this.m_DataDict.ContainsKey(key))
                {
                    var dataItem = this.m_DataDict[key];
                    G89_GameManager.Instance.WheelCtrl.SetWheelData(null, dataItem.ResultList);
                    G89_GameManager.Instance.WildManager.SetResultList(dataItem.ResultList, dataItem.WheelStatusAry);
                    G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
                    G89_GameManager.Instance.WildManager.ShowFeatureHeader(0);
                }
            }
        }

        // G89
        private void OnReStartGame(EventArgs Args)
        {
            this.ShowCurrentBetDataWhenItemUsed();
        }

        private bool OnGetSpinRequest(EventArgs Args)
        {
            var args = Args as SpinResultExArgs;

            // The spin result and next_ft flags reach the wild manager before saving, so the
            // feature check in SaveBetData sees this spin's state.
            G89_GameManager.Instance.WildManager.SetResultList(args.WheelResultArgsList[0].ResultAry, args.ExtraInfo.ToArray<bool>("next_ft"));
            G89_GameManager.Instance.WildManager.CheckIsAllFeature(true);
            // Only plain main-game spins (state INIT, special game ID 0) are stored. The flag is
            // raised so the gated SaveBetData overload acts.
            if (args.GameStatusData.SGState == SpecialGameState.INIT && args.GameStatusData.SpecialGameID == 0)
            {
                this.m_IsNewResult = true;
                this.SaveBetData(this.m_CurrentLineBet, args.WheelResultArgsList[0].ResultAry);
            }

            return false; // 必須設成 false , 不然 wheel manager 不會轉動
        }

        private void OnProcessFinished()
        {
            // Saves again from the wheels once the whole process ends. This overwrites the
            // spin-time entry, or removes it if the feature has ended.
            this.m_IsNewResult = true;
            this.SaveBetData(this.m_CurrentLineBet);
        }

        private void OnChangeBet()
        {
            // G89
            if (MainGameHostEx.MonoRef != null)
            {
                // While special game 0 runs, a bet change is ignored, leaving m_CurrentLineBet and
                // the shown snapshot unchanged.
                if (MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExecuting(0))
                {
                    return;
                }
                MainGameHostEx.MonoRef.GetAwardController.StopBingoEffect();
            }
            
            // Order matters here: the old bet is saved while m_CurrentLineBet still holds it, and
            // the field moves to the new bet before its data is shown.
            if (this.m_CurrentLineBet != SlotGameDataEx.s_dBetValue)
            {
                this.SaveBetData(this.m_CurrentLineBet);
                this.m_CurrentLineBet = SlotGameDataEx.s_dBetValue;
                this.ShowTargetBetData(this.m_CurrentLineBet);
            }

            
        }

        /// <summary>
        /// The constructor copies the flag array and the outer result list, but the inner short
        /// arrays stay shared with the caller's list.
        /// </summary>
        private struct DataItem
        {
            public List<short[]> ResultList;
            public bool[] WheelStatusAry;
            public bool IsShowHeader;
            public DataItem(List<short[]> r, bool[] f, bool isHeader)
            {
                this.WheelStatusAry = new bool[5];
                // Buffer.BlockCopy counts bytes, and a bool is one byte, so 5 copies five flags.
                // It throws if f is null or shorter than five.
                Buffer.BlockCopy(f, 0, this.WheelStatusAry, 0, 5);
                this.IsShowHeader = isHeader;
                this.ResultList = new List<short[]>(r);
            }
        }

    }
}
