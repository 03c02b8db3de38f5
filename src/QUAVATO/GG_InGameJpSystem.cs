/*
 * Keeps the in-game jackpot pool displays in step with server data and drives the jackpot winner
 * lists. Init sizes its state from the serialized pool array, subscribes RecieveJackpotData to
 * GenericGDK and sends the first request. Each response updates every pool, and the first one also
 * seeds fake base values and loads the winner lists. A win marks its pool so later responses only
 * save the value, until AllPoolCounter clears the marks and restarts the counters. Custom pools
 * are passed to events instead of being updated here.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class GG_InGameJpSystem : MonoBehaviour
    {
        /// <summary>
        /// 取得獎金池數值時的Action
        /// </summary>
        public Action<JSON> Event_GetJackpotPoolValue;
        /// <summary>
        /// 玩家中獎時的Action - int:獎池Index;double:獎金數值 (無倒數動畫 - 直接顯示)
        /// </summary>
        public Action<int, double> Event_PlayerGetJPAward;
        /// <summary>
        /// 玩家中獎時的Action - int:獎池Index;double:獎金數值 (有倒數動畫 - 倒數至中獎金額)
        /// </summary>
        public Action<int, double, float> Event_PlayerGetJPAwardButNeedCountUp;
        /// <summary>
        /// 開啟自訂義JP獎池時的Action - int:獎池Index;InGameJackpotPoolItem:獎金池物件內容本體; double:獎金數值; float:倒數秒數
        /// </summary>
        public Action<int, InGameJackpotPoolItem, double, float> Event_CustomJackpotPool;
        /// <summary>
        /// 自訂義獎池的重新Counter - int:獎池Index; InGameJackpotPoolItem:獎金池物件內容本體
        /// </summary>
        public Action<int, InGameJackpotPoolItem> Event_CustomJackpotPoolRecounter;
        /// <summary>
        /// 獎池的可見物件啟動時的Action
        /// </summary>
        public Action Event_WhenJackpotPoolRecounter;
        /// <summary>
        /// 指定獎池的可見物件啟動時的Action - int:指定的獎池
        /// </summary>
        public Action<int> Event_EnableJPPoolObj;
        /// <summary>
        /// 指定獎池的可見物件關閉時的Action - int:指定的獎池
        /// </summary>
        public Action<int> Event_DisableJPPoolObj;

        [Header("GameObject Array"), SerializeField]
        protected InGameJackpotPoolItem[] m_JackpotPoolAry;
        [SerializeField]
        protected UGUI_InGameJackpotWinnerList[] m_UguiWinnerListObjAry;
        /// <summary>
        /// 上面得獎名單的參數
        /// </summary>
        [Header("Parameter"), SerializeField]
        private float m_WinnerListExistTime = 3f;
        /// <summary>
        /// 初始化後是否顯示得獎名單
        /// </summary>
        [SerializeField]
        protected bool m_WinnerListShowOnStart = true;
        /// <summary>
        /// 初始化後預設要顯示哪一個得獎名單
        /// </summary>
        [SerializeField]
        protected int m_ShowWinnerListIndexOnStart;

        /// <summary>
        /// One flag per pool, set on a win and cleared only by AllPoolCounter; while set, incoming
        /// data is saved without updating the shown counter. It is allocated in Init, so every
        /// method that indexes it needs Init to run first.
        /// </summary>
        protected bool[] m_GetJackpotAry;
        protected int m_PoolLength;
        /// <summary>
        /// Stays 0 when no winner lists are assigned, which makes every loop over lists and the
        /// click check do nothing.
        /// </summary>
        protected int m_ListLength;
        /// <summary>
        /// False until the first non-null response is handled; only that pass seeds bases and loads
        /// winner lists.
        /// </summary>
        protected bool m_FirstGetJackpotPoolFinished;
        /// <summary>
        /// Holds 10 until the first response replaces it with the server's counter time.
        /// </summary>
        protected float m_NowCounterTotalTime = 10;

        /// <summary>
        /// DOTween id of the delayed first ShowWinnerList call, so that Destroy and OnSpinClick can
        /// kill it.
        /// </summary>
        protected const string c_DelayToShowListOnStartTweenKey = "DelayToShowListOnStartTweenKey";

        #region Property and UnityEvent
        public bool GetIsFirstGetJackpotPoolFinished
        {
            get { return m_FirstGetJackpotPoolFinished; }
        }
        public float NowCounterTotalTime
        {
            get { return m_NowCounterTotalTime; }
        }

        /// <summary>
        /// Routes Unity's destroy message to the virtual Destroy so that subclasses can extend the
        /// cleanup.
        /// </summary>
        private void OnDestroy()
        {
            Destroy();
        }
        #endregion

        #region Init and Counter
        protected virtual void Destroy()
        {
            // CancelInvoke stops any pending Invoke on this component, and unsubscribing keeps
            // GenericGDK from calling into a destroyed object.
            CancelInvoke();
            GenericGDK.Instance.Event_InGameJpRecieve -= RecieveJackpotData;
            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey) == true)
            {
                DOTween.Kill(c_DelayToShowListOnStartTweenKey);
            }
        }

        public virtual void Init()
        {
            // Call this once before anything else: the pool count fixes the size of the win flags,
            // and a second call would subscribe RecieveJackpotData again.
            m_PoolLength = m_JackpotPoolAry.Length;
            m_GetJackpotAry = new bool[m_PoolLength];
            m_FirstGetJackpotPoolFinished = false;

            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                m_ListLength = m_UguiWinnerListObjAry.Length;
                for (int i = 0, i_Max = m_ListLength; i < i_Max; i++)
                {
                    m_UguiWinnerListObjAry[i].Init(i, m_WinnerListExistTime);
                    m_UguiWinnerListObjAry[i].gameObject.SetActive(true);
                }
            }

            // Subscribing before the request lets a reply that arrives during the request still
            // reach RecieveJackpotData.
            GenericGDK.Instance.Event_InGameJpRecieve += RecieveJackpotData;
            ResetGetJackpotAry();
            SendJackpotCommand();
        }

        private void ResetGetJackpotAry()
        {
            for (int i = 0; i < m_PoolLength; i++)
            {
                m_GetJackpotAry[i] = false;
            }
        }

        protected void SendJackpotCommand()
        {
            // Without a request handler nothing is sent and no jackpot data arrives.
            if (GenericGDK.Instance.Event_InGameJpRequest != null)
            {
                GenericGDK.Instance.Event_InGameJpRequest();
            }
        }

        protected virtual void RecieveJackpotData(JSON JsonData, float CounterTime)
        {
            // A null payload is ignored and does not mark the first pass as done.
            if (JsonData == null)
            {
                return;
            }
            JSON DataJson = JsonData.ToJSON("data");

            m_NowCounterTotalTime = CounterTime;
            if (Event_GetJackpotPoolValue != null)
            {
                Event_GetJackpotPoolValue(DataJson);
            }

            string Key = string.Empty;
            for (int i = 0; i < m_PoolLength; i++)
            {
                double InGameValue = 0;
                // Pool values are looked up under their index as a string key, "0", "1" and so on;
                // a pool without a key gets 0.
                Key = i.ToString();
                if (DataJson.fields.ContainsKey(Key))
                {
                    InGameValue = DataJson.ToDouble(Key);
                }

                // Custom pools are left entirely to Event_CustomJackpotPool; with no handler they
                // are not updated at all.
                if (m_JackpotPoolAry[i].CheckIsCustomJackpot)
                {
                    if (Event_CustomJackpotPool != null)
                    {
                        Event_CustomJackpotPool(i, m_JackpotPoolAry[i], InGameValue, CounterTime);
                    }
                }
                else
                {

                    m_JackpotPoolAry[i].SetCounterTime(CounterTime);

                    // On the first pass the base is set to 90–100% of the server value before the
                    // award is applied.
                    if (m_FirstGetJackpotPoolFinished == false)
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(InGameValue));
                    }

                    //還沒中獎則進行更新獎池倒數動畫
                    if (m_GetJackpotAry[i] == false)
                    {
                        // A value below the current target rebases under the new value. For
                        // example, with target 5000 and a new value of 1200, the base becomes
                        // 1080–1200 before 1200 is set as the award.
                        if (InGameValue < m_JackpotPoolAry[i].JackpotTargetPool)
                        {
                            m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(InGameValue));
                        }
                        m_JackpotPoolAry[i].SetAward(InGameValue, true);
                    }
                    //已經中獎,則只需要更新Save的值即可(等動畫結束再更新顯示文字)
                    else
                    {
                        m_JackpotPoolAry[i].SetAwardOnlySave(InGameValue);
                    }
                }
            }

            // Runs only once. It requests every winner list, then shows the starting list after
            // one frame's deltaTime if that is enabled.
            if (m_FirstGetJackpotPoolFinished == false)
            {
                for (int i = 0; i < m_ListLength; i++)
                {
                    SendGetJackpotWinnerList(i);
                }

                if (m_WinnerListShowOnStart == true)
                {
                    DOVirtual.DelayedCall(Time.deltaTime, () => ShowWinnerList(m_ShowWinnerListIndexOnStart))
                        .SetId(c_DelayToShowListOnStartTweenKey);
                }
            }

            m_FirstGetJackpotPoolFinished = true;
        }
        
        /// <summary>
        /// 中獎時呼叫的Function
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="Award"></param>
        public void PlayerGetJackpotAward(int Index, double Award)
        {
            // Index must be a valid pool index. The award is shown, the win effect plays, 0 is
            // saved, and data is requested again; because the flag is now set, that reply only
            // updates the saved value.
            m_GetJackpotAry[Index] = true;
            m_JackpotPoolAry[Index].SetAward(Award, false);
            m_JackpotPoolAry[Index].GetJackpotAwardEffect(Award);
            m_JackpotPoolAry[Index].SetAwardOnlySave(0f);

            if (Event_PlayerGetJPAward != null)
            {
                Event_PlayerGetJPAward(Index, Award);
            }

            SendJackpotCommand();
        }

        /// <summary>
        /// 中獎後續作特效,但在獎池上不停止倒數(不歸0)
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="Award"></param>
        public void PlayerGetJackpotAwardButNeedKeepCount(int Index, double Award, float CountTime = -1)
        {
            // Unlike PlayerGetJackpotAward, this plays no effect, saves no 0 and requests no new
            // data. A negative CountTime, such as the default -1, keeps the pool's current counter
            // time, and the event receives the same value.
            m_GetJackpotAry[Index] = true;
            if (CountTime >= 0)
            {
                m_JackpotPoolAry[Index].SetCounterTime(CountTime);
            }
            m_JackpotPoolAry[Index].SetAward(Award, true);
            
            if (Event_PlayerGetJPAwardButNeedCountUp != null)
            {
                Event_PlayerGetJPAwardButNeedCountUp(Index, Award, CountTime);
            }
        }
        
        /// <summary>
        /// 領完獎後要進行得獎金額歸0動畫與更新
        /// </summary>
        public void AllPoolCounter()
        {
            for (int i = 0; i < m_PoolLength; i++)
            {
                // Only pools won since the last call are touched, and each of their flags is
                // cleared afterwards.
                if (m_GetJackpotAry[i])
                {
                    // A custom pool with no recounter handler falls through to the target check
                    // like a normal pool.
                    if (m_JackpotPoolAry[i].CheckIsCustomJackpot && Event_CustomJackpotPoolRecounter != null)
                    {
                        Event_CustomJackpotPoolRecounter(i, m_JackpotPoolAry[i]);
                    }
                    else if (m_JackpotPoolAry[i].JackpotTargetPool > 0.001f)
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(m_JackpotPoolAry[i].JackpotTargetPool));
                        m_JackpotPoolAry[i].ReConuter();
                        m_JackpotPoolAry[i].HideJackpotAwardEffect();
                    }
                    else
                    {
                        m_JackpotPoolAry[i].HideJackpotAwardEffect();
                    }
                    m_GetJackpotAry[i] = false;
                }
            }

            // Raised on every call, even when no pool was won.
            if (Event_WhenJackpotPoolRecounter != null)
            {
                Event_WhenJackpotPoolRecounter();
            }
        }

        /// <summary>
        /// 將基礎獎金數額捏造一個數值
        /// </summary>
        /// <param name="JackpotPool"></param>
        /// <returns></returns>
        protected double SetFakeBaseAward(double JackpotPool)
        {
            // Scales by a random factor between 0.9 and 1; for example, 2000 gives a value from
            // 1800 to 2000.
            return JackpotPool * UnityEngine.Random.Range(1f, 0.9f);
        }
        #endregion

        #region 獎池外觀與倒數Counter設定以及起始階段防止接收到後端資料前Get到獎池數值的接口
        /// <summary>
        /// 隱藏指定Index的可視物件
        /// </summary>
        /// <param name="Index"></param>
        public void HideJackpotPoolBaord(int Index)
        {
            // Only the upper bound is checked: an index at or past the pool count skips the pool
            // but still raises the event.
            if (Index < m_PoolLength)
            {
                m_JackpotPoolAry[Index].SetDisable();
            }

            if (Event_DisableJPPoolObj != null)
            {
                Event_DisableJPPoolObj(Index);
            }
        }

        /// <summary>
        /// 開啟指定Index的可視物件
        /// </summary>
        /// <param name="Index"></param>
        public void ShowJackpotPoolBaord(int Index)
        {
            // Same index rule as HideJackpotPoolBaord.
            if (Index < m_PoolLength)
            {
                m_JackpotPoolAry[Index].SetEnable();
            }

            if (Event_EnableJPPoolObj != null)
            {
                Event_EnableJPPoolObj(Index);
            }
        }

        /// <summary>
        /// 取得目前獎池實體數值
        /// 此物件在初始化時就會自動向伺服器取得Jackpot資訊,為避免某特殊遊戲會遇到InGame資訊回傳遲緩,而無法取得正確的值
        /// 則需透過此function等待回傳第一階段的值後再執行需要此值的相關行為
        /// </summary>
        /// <returns></returns>
        public double[] GetJackpotPoolValueAry()
        {
            // Returns a new array of each pool's JackpotNowPool. Check
            // GetIsFirstGetJackpotPoolFinished first, because no server data has been applied
            // before that.
            double[] Ary = new double[m_PoolLength];
            for (int i = 0; i < m_PoolLength; i++)
            {
                Ary[i] = m_JackpotPoolAry[i].JackpotNowPool;
            }
            return Ary;
        }

        /// <summary>
        /// 取得目前獎池最終數值
        /// </summary>
        /// <returns></returns>
        public double[] GetJackpotPoolTargetValueAry()
        {
            // Same as GetJackpotPoolValueAry but with each pool's JackpotTargetPool.
            double[] Ary = new double[m_PoolLength];
            for (int i = 0; i < m_PoolLength; i++)
            {
                Ary[i] = m_JackpotPoolAry[i].JackpotTargetPool;
            }
            return Ary;
        }
        
        /// <summary>
        /// 取得指定獎池的得獎狀態
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public bool GetJPAwardStatus(int Index)
        {
            // There is no bounds check, so an index outside the pool count throws
            // IndexOutOfRangeException.
            return m_GetJackpotAry[Index];
        }
        #endregion

        #region 獎池上的得獎名單外觀設置
        /// <summary>
        /// 設定得獎名單是否會繼續顯示
        /// </summary>
        /// <param name="EnableValue"></param>
        public void SetWinnerListShowOnStart(bool EnableValue)
        {
            // Read only while the first response is handled, so setting it later no longer affects
            // the start list; OnSpinClick also clears it.
            m_WinnerListShowOnStart = EnableValue;
        }

        /// <summary>
        /// 發送需求更新得獎名單
        /// </summary>
        /// <param name="ShowListIndex"></param>
        protected GameObject SendGetJackpotWinnerList(int ShowListIndex)
        {
            GameObject OriObj = null;
            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                UGUI_InGameJackpotWinnerList ListTarget = m_UguiWinnerListObjAry[ShowListIndex];
                // GetWinnerListGobj is invoked without a null check, so it must be assigned before
                // the first response. The returned object becomes the list's content and is also
                // returned; the method returns null when no lists are assigned.
                OriObj = GenericGDK.Instance.GetWinnerListGobj.Invoke(ShowListIndex, false);
                ListTarget.SetContent(OriObj);
            }
            return OriObj;
        }

        /// <summary>
        /// 顯示得獎名單
        /// </summary>
        /// <param name="Index"></param>
        protected void ShowWinnerList(int Index)
        {
            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                // A list that is in the middle of a tween ignores the show request.
                if (m_UguiWinnerListObjAry[Index].CheckTweenListNow() == false)
                {
                    m_UguiWinnerListObjAry[Index].ShowList();
                }
            }
        }

        /// <summary>
        /// 關閉得獎名單
        /// </summary>
        /// <param name="Index"></param>
        protected void HideWinnerList(int Index)
        {
            if (Index < 0 || Index >= m_ListLength)
            {
                return;
            }
            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                // Hides only when the list is not tweening and CheckAndKillExistWating returns
                // true; because of the &&, the second call is skipped whenever the list is
                // tweening.
                if (!m_UguiWinnerListObjAry[Index].CheckTweenListNow() && m_UguiWinnerListObjAry[Index].CheckAndKillExistWating())
                {
                    m_UguiWinnerListObjAry[Index].HideList();
                }
            }
        }

        /// <summary>
        /// UI按下獎池進行判斷和顯示得獎名單
        /// </summary>
        /// <param name="Index"></param>
        public void OnJackpotClick(int Index)
        {
            // Toggles the list for this index; indexes at or beyond the list count are ignored.
            if (Index < m_ListLength) //對應到的獎池
            {
                if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
                {
                    if (m_UguiWinnerListObjAry[Index].CheckListIsHiding())
                    {
                        ShowWinnerList(Index);
                    }
                    else
                    {
                        HideWinnerList(Index);
                    }
                }
            }
        }

        /// <summary>
        /// UI按下Spin關閉中獎者名單
        /// </summary>
        public void OnSpinClick()
        {
            // Clearing the start flag and killing the delayed call keep the start list from
            // appearing after a spin.
            m_WinnerListShowOnStart = false;
            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey) == true)
            {
                DOTween.Kill(c_DelayToShowListOnStartTweenKey);
            }
            OnCloseClick();
        }

        /// <summary>
        /// UI按下關閉得獎名單
        /// </summary>
        public void OnCloseClick()
        {
            for (int i = 0; i < m_ListLength; i++)
            {
                HideWinnerList(i);
            }
        }

        /// <summary>
        /// UI Enter
        /// </summary>
        /// <param name="TouchIndex"></param>
        protected void OnTouchList(int TouchIndex)
        {
            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                // Pointer enter goes to the list's WaitForUseFinished; TouchIndex is not bounds
                // checked.
                m_UguiWinnerListObjAry[TouchIndex].WaitForUseFinished();
            }
        }

        /// <summary>
        /// UI Exit
        /// </summary>
        /// <param name="TouchIndex"></param>
        protected void OnTouchOutList(int TouchIndex)
        {
            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                // Pointer exit goes to the list's WaitForWinnerListExist; TouchIndex is not bounds
                // checked.
                m_UguiWinnerListObjAry[TouchIndex].WaitForWinnerListExist();
            }
        }
        #endregion
    }
}
