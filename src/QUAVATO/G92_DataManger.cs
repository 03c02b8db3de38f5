/*
 * Keeps the cloud and lantern state of each line bet, so that changing the bet restores the board
 * that was last shown for that bet. OnGetStartRequest builds m_DataDict from the "save" object of
 * the start response. After that, OnChangeBet stores the current bet's state from the cloud and
 * lantern controllers, reads the new bet and redraws it through ShowBetData. On each spin
 * response, fire positions are pushed to the wheels and lantern entries from feature "1" are kept
 * in m_LanternKindleList. OnSingleWheelStop uses that list as each wheel stops. Every handler
 * subscribed in Awake is removed again in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;
using System;

namespace QUAVATO
{
    public class G92_DataManager : MonoBehaviour
    {
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl = null;

        private bool m_IsNeedSaveLantern;
        private bool m_IsNeedSaveCloudEffect;

        private long m_CurrentLineBet;
        /// <summary>
        /// Stays null until the first start response arrives, so SaveBetData and ShowBetData depend
        /// on OnGetStartRequest having run.
        /// </summary>
        private Dictionary<long, DataItem> m_DataDict;

        /// <summary>
        /// Filled by CheckPrepareBurse on each spin and read wheel by wheel in OnSingleWheelStop,
        /// so it describes only the latest spin.
        /// </summary>
        private DynamicList<G92_LanternData> m_LanternKindleList;

        private struct DataItem
        {
            public short[] CloudsStatusAry;
            public DynamicList<G92_LanternData> LanternList;

            /// <summary>
            /// Always creates an empty lantern list, so an item that never gets lanterns still has
            /// a non-null LanternList with Count 0.
            /// </summary>
            public DataItem(short[] c)
            {
                CloudsStatusAry = c;
                LanternList = new DynamicList<G92_LanternData>();
            }
        }

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnGetStartRequest;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnReStartGameRequest;
            MainGameHostEx.s_Event_SpinRequest += OnSpinRequest;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
            SlotGDK.Instance.Event_Spin += OnSpin;

            AwardControllerEx.s_StartShowBingoEvent += OnWinEffectShowStart;

            m_WheelCtrl.Event_SingleWheelStopped += OnSingleWheelStop;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnGetStartRequest;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnReStartGameRequest;
            MainGameHostEx.s_Event_SpinRequest -= OnSpinRequest;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            SlotGDK.Instance.Event_Spin -= OnSpin;

            AwardControllerEx.s_StartShowBingoEvent -= OnWinEffectShowStart;

            m_WheelCtrl.Event_SingleWheelStopped -= OnSingleWheelStop;

            if (m_DataDict != null)
            {
                m_DataDict.Clear();
            }

            StopAllCoroutines();
        }

        public void SaveNowBetData()
        {
            SaveBetData(m_CurrentLineBet);
        }

        /// <summary>
        /// The entry that is written, replaced or removed is keyed by m_CurrentLineBet, and nothing
        /// is stored unless at least one of the two save flags is set.
        /// </summary>
        public void SaveBetData(long LineBet)
        {
            if (m_IsNeedSaveLantern || m_IsNeedSaveCloudEffect)
            {
                DataItem item = new DataItem(null);
                // The five cloud values are copied into a new array, so later changes to the
                // controller's source array do not alter the saved item.
                item.CloudsStatusAry = new short[5];

                Array.Copy(G92_GameManager.Instance.CloudsCtrl.GetCloudData(), 0,
                    item.CloudsStatusAry, 0, 5);

                if (m_IsNeedSaveLantern)
                {
                    // Without the lantern flag, LanternList keeps the empty list from the
                    // constructor.
                    item.LanternList = G92_GameManager.Instance.LanternsCtrl.GetLantersData();
                }

                if (m_DataDict.ContainsKey(m_CurrentLineBet))
                {

                    // Count stays 0 unless cloud saving is on, so with only the lantern flag set
                    // and no lanterns the existing entry is removed. For example, cloud values
                    // {0,2,0,1,0} give Count 3 and keep the entry.
                    int Count = 0;
                    if (m_IsNeedSaveCloudEffect)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            Debug.Log("Wheel " + i + " cloud open: " + item.CloudsStatusAry[i], Debug.PrintLevel.all);
                            Count += item.CloudsStatusAry[i];
                        }
                    }

                    if ((Count > 0) || (item.LanternList.Count > 0))
                    {
                        m_DataDict[m_CurrentLineBet] = item;
                    }
                    else
                    {
                        m_DataDict.Remove(m_CurrentLineBet);
                    }
                }
                else
                {
                    // A new bet is added even when it has no open clouds and no lanterns.
                    m_DataDict.Add(m_CurrentLineBet, item);
                }

            }
        }

        public void ShowNowBetData()
        {
            m_CurrentLineBet = (long)SlotGameDataEx.s_dBetValue;
            ShowBetData(m_CurrentLineBet);
        }

        /// <summary>
        /// Lanterns on the wheel are cleared first. Then either the saved clouds for wheels 0 to 4
        /// and the saved lanterns are replayed, or every cloud is reset to 0 and all lanterns are
        /// killed.
        /// </summary>
        public void ShowBetData(long LineBet)
        {
            G92_GameManager.Instance.LanternsCtrl.ClearLanternOnWheel();
            if (m_DataDict.ContainsKey(LineBet))
            {
                DataItem item = m_DataDict[LineBet];
                for (int i = 0; i < 5; i++)
                {
                    G92_GameManager.Instance.CloudsCtrl.ReShowByWheel(i, item.CloudsStatusAry[i]);
                }

                G92_GameManager.Instance.LanternsCtrl.ReShowLanterns(item.LanternList);
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    G92_GameManager.Instance.CloudsCtrl.ReShowByWheel(i, 0);
                }

                G92_GameManager.Instance.LanternsCtrl.KillAllLanterns();
            }

            // Fire markers are hidden on every path.
            SetFireAllHide();
        }

        public void SetNeedSaveLanternEffect(bool IsShow)
        {
            m_IsNeedSaveLantern = IsShow;
        }

        public void SetNeedSaveCloudEffect(bool IsShow)
        {
            m_IsNeedSaveCloudEffect = IsShow;
        }

        /// <summary>
        /// Entry i of firePos goes to wheel i + 1, so wheel 0 never receives fire status. Values
        /// pass through Convert.ToInt16, which throws OverflowException for numbers outside the
        /// short range.
        /// </summary>
        public void SetFire(IList firePos)
        {
            for (int i = 0; i < firePos.Count; ++i)
            {
                IList item = (IList)firePos[i];
                short[] value = new short[item.Count];
                for (int j = 0; j < item.Count; ++j)
                {
                    value[j] = Convert.ToInt16(item[j]);
                }

                G92_WheelEx Wheel = G92_GameManager.Instance.WheelCtrl.WheelAry[i + 1] as G92_WheelEx;
                Wheel.SetFireStatus(value);
            }
        }

        public void SetFireAllHide()
        {
            // Starts at 1 and covers wheels 1 to 4 and rows 0 to 8, which matches the wheels that
            // SetFire writes to.
            for (int i = 1; i < 5; i++)
            {
                G92_WheelEx Wheel = G92_GameManager.Instance.WheelCtrl.WheelAry[i] as G92_WheelEx;
                for (int j = 0; j < 9; j++)
                {
                    Wheel.HideFire(j);
                }
            }
        }

        /// <summary>
        /// Clears the kindle list before looking for feature key "1", so a spin without that
        /// feature leaves the list empty.
        /// </summary>
        public void CheckPrepareBurse(List<FeatureData> FeaturList)
        {
            if (m_LanternKindleList != null)
            {
                m_LanternKindleList.Clear();
            }

            if (FeaturList.Count > 0)
            {
                int index = FeaturList.FindIndex(d => d.FeatureKey == "1");
                if (index > -1)
                {
                    if (m_LanternKindleList == null)
                    {
                        m_LanternKindleList = new DynamicList<G92_LanternData>();
                    }

                    m_LanternKindleList.Clear();

                    int JackpotType = -1;
                    double JackpotValue = 0;

                    FeatureData data = FeaturList[index];
                    List<object> Ary = (List<object>)data.Value;
                    for (int i = 0; i < Ary.Count; i++)
                    {
                        JSON JsonObj = Ary[i] as JSON;
                        // Each entry holds its lantern under "l", unlike the save data and
                        // G92_FlyFeature, where the entry object is the lantern itself.
                        m_LanternKindleList.Add(new G92_LanternData(JsonObj.ToJSON("l")));

                        if (JsonObj.fields.ContainsKey("jp"))
                        {
                            // If several entries carry "jp", the last one wins, and only that one
                            // jackpot is reported after the loop.
                            JackpotType = JsonObj.ToInt("jp");
                            JackpotValue = JsonObj.ToDouble("jp_win");
                        }
                    }

                    if (JackpotType > -1)
                    {
                        G92_GameManager.Instance.InGameJPCtrl.PlayerGetJackpotAwardButNeedKeepCount(JackpotType, JackpotValue, 15f);
                    }
                }
            }
        }

        private void OnGetStartRequest(EventArgs Args)
        {
            StartGameExArgs szStartGame = Args as StartGameExArgs;
            m_DataDict = new Dictionary<long, DataItem>();
            JSON SaveJson = szStartGame.ExtraInfo.ToJSON("save");
            List<string> SaveKeys = new List<string>(SaveJson.fields.Keys);
            JSON ItemJson = null;
            JSON LanternJson = null;
            for (int i = 0, max = SaveKeys.Count; i < max; i++)//把bet為key的資料讀取出來
            {
                ItemJson = SaveJson.ToJSON(SaveKeys[i]);
                JSON[] Items = ItemJson.ToArray<JSON>("l");
                // Save keys are bet values written as strings. long.Parse throws on a key that is
                // not a number.
                long KeyValue = long.Parse(SaveKeys[i]);
                m_DataDict.Add(KeyValue, new DataItem(ItemJson.ToArray<short>("c")));
                for (int j = 0; j < Items.Length; j++)
                {
                    LanternJson = Items[j];
                    m_DataDict[KeyValue].LanternList.Add(new G92_LanternData(LanternJson));
                }
            }

            SaveKeys.Clear();
            SaveKeys = null;
            // In BASE state the saved board is shown only when this bet has data. In INIT state
            // ShowBetData always runs, so a bet with no data is reset to zero clouds.
            if (szStartGame.GameStatusData.SGState == SpecialGameState.BASE)
            {
                m_CurrentLineBet = (long)SlotGameDataEx.s_dBetValue;
                if (m_DataDict.ContainsKey(m_CurrentLineBet))
                {
                    ShowBetData(m_CurrentLineBet);
                }
            }
            else if (szStartGame.GameStatusData.SGState == SpecialGameState.INIT)
            {
                G92_GameManager.Instance.WheelCtrl.SetStopShowSpecialSymbolIDList(szStartGame.FakeWheelDataList[0].ScatterToWheelPosAry);
                m_CurrentLineBet = (long)SlotGameDataEx.s_dBetValue;
                ShowBetData(m_CurrentLineBet);
            }
        }

        private void OnReStartGameRequest(EventArgs Args)
        {
            StartGameExArgs szStartGame = Args as StartGameExArgs;
            G92_GameManager.Instance.WheelCtrl.SetStopShowSpecialSymbolIDList(szStartGame.FakeWheelDataList[0].ScatterToWheelPosAry);
        }

        private bool OnSpinRequest(EventArgs Args)
        {
            SpinResultExArgs szSpinResult = Args as SpinResultExArgs;
            SetFire((IList)szSpinResult.ExtraInfo["fire"]);

            CheckPrepareBurse(szSpinResult.WheelResultArgsList[0].FeaturList);
            return false;
        }

        private void OnChangeBet()
        {
            if (MainGameHostEx.MonoRef != null)
            {
                // If a special game is executing, the bet change is ignored and nothing is saved
                // or redrawn.
                if (MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExecuting(SpecialGameType.None))
                {
                    return;
                }
                else
                {
                    MainGameHostEx.MonoRef.GetAwardController.StopBingoEffect();
                }
            }

            G92_GameManager.Instance.LanternsCtrl.KillPrepareKillLantern();

            // Must run before m_CurrentLineBet is updated, because SaveBetData stores under
            // m_CurrentLineBet. Reversing the order would file the old board under the new bet.
            SaveBetData(m_CurrentLineBet);

            m_CurrentLineBet = (long)SlotGameDataEx.s_dBetValue;
            ShowBetData(m_CurrentLineBet);

            G92_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            G92_GameManager.Instance.SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();
        }

        private void OnSpin()
        {
            G92_GameManager.Instance.LanternsCtrl.KillPrepareKillLantern();
        }

        private void OnSingleWheelStop(int CtrlIndex, int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            // Wheel 0 gets no fire icons or kindling, in line with SetFire and SetFireAllHide.
            if (WheelIndex == 0)
            {
                return;
            }

            bool IsKindleWheel = false;

            if (m_LanternKindleList != null && m_LanternKindleList.Count > 0)
            {
                G92_LanternData[] DataAry = m_LanternKindleList.FindAll(d => d.WheelIndex == WheelIndex);

                if (DataAry.Length > 0)
                {
                    IsKindleWheel = true;
                    G92_GameManager.Instance.LanternsCtrl.PlayTriggerFireAudio();
                    G92_GameManager.Instance.LanternsCtrl.PlaySingleWheelStopAndCheckFireOn(DataAry);
                    // Passing the kindled entries makes ShowFireIcons skip those rows, while the
                    // lantern controller plays their fire.
                    G92_GameManager.Instance.FireIconCtrl.ShowFireIcons(WheelIndex, DataAry);
                }

                DataAry = null;
            }

            if (!IsKindleWheel)
            {
                G92_GameManager.Instance.FireIconCtrl.ShowFireIcons(WheelIndex, null);
            }

            // Wheel 4 is handled as the last wheel, and the whole kindle list is then handed to
            // the lantern controller's coroutine.
            if (WheelIndex == 4)
            {
                StartCoroutine(G92_GameManager.Instance.LanternsCtrl.DoAllWheelStopped(m_LanternKindleList));
            }
        }

        private void OnWinEffectShowStart()
        {
            G92_GameManager.Instance.LanternsCtrl.SetLanternsInSymbolShow();
        }
    }

    /// <summary>提燈資料為結構</summary>
    public struct G92_LanternData
    {
        public int SymbolID;
        public int WheelIndex;
        public int SymbolIndex;

        public G92_LanternData(int sID, int wIndex, int fIndex)
        {
            SymbolID = sID;
            WheelIndex = wIndex;
            SymbolIndex = fIndex;
        }

        /// <summary>
        /// Reads symbol "s", wheel "x" and row "y", shifting the row by one. For example, y = 0
        /// gives SymbolIndex 1, the row index that ShowFireIcons compares against.
        /// </summary>
        public G92_LanternData(JSON lanJson)
        {
            SymbolID = lanJson.ToInt("s");
            WheelIndex = lanJson.ToInt("x");
            SymbolIndex = lanJson.ToInt("y") + 1;
        }
    }
}
