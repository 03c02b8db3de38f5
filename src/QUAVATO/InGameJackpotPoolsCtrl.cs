/*
 * Fetches jackpot pool values from the slot SDK and shows them on pool items and winner lists.
 * MainGameHostEx.s_Init triggers GetStartGameRequest, which sizes the per-pool award flags,
 * initialises the winner lists, subscribes to spin and list-touch events and requests pool data.
 * RecieveJackpotData then feeds each item or, for custom pools, raises an event for another
 * controller. A win sets a pool's flag so later server values are only stored; AllPoolCounter
 * clears the flags and recounts from a lowered base to the stored target. Winner lists show once
 * on the first data and close on spin or background click.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace QUAVATO
{
    public class InGameJackpotPoolsCtrl : MonoBehaviour
    {
		#region EVENT
		public Action<JSON> Event_GetJackpotPoolValue;
		public Action<int, double> Event_PlayerGetJPAward;
		public Action<int, double,float> Event_PlayerGetJPAwardButNeedCountUp;
		/// <summary>
		/// Raised for pools marked custom with index, item, server value and counter time; this
		/// class does not update those items itself.
		/// </summary>
		public Action<int,InGameJackpotPoolItem, double , float > Event_CustomJackpotPool;
		public Action<int,InGameJackpotPoolItem> Event_CustomJackpotPoolRecounter;
		public Action Event_WhenJackpotPoolRecounter;
		public Action<int> Event_EnableJPPoolObj;
		public Action<int> Event_DisableJPPoolObj;
		#endregion
		#region FIELD
        [SerializeField]
        protected int m_ShowWinnerListIndexOnStart;

        [SerializeField]
        private float m_WinnerListExistTime = 3f;
		[Header("GameObject Array")]
		[SerializeField]
		protected InGameJackpotPoolItem[] m_JackpotPoolAry;
		[SerializeField]
		protected InGameJackpotWinnerList[] m_WinnerListObjAry;
        [SerializeField]
        protected UGUI_InGameJackpotWinnerList[] m_UguiWinnerListObjAry;
        [SerializeField]
		protected bool m_WinnerListShowOnStart = true;

		/// <summary>
		/// One flag per pool, true from a win until AllPoolCounter; while it is set, new server
		/// values are only stored.
		/// </summary>
		protected bool[] m_GetJackpotAry;
		protected int m_PoolLength;
		/// <summary>
		/// Number of winner lists; when both list arrays are filled, the UGUI array's length is the
		/// one kept.
		/// </summary>
		protected int m_ListLength;
        protected bool m_FirstGetJackpotPoolFinished;
        protected const string c_DelayToShowListOnStartTweenKey = "DelayToShowListOnStartTweenKey";
        /// <summary>
        /// Counter time from the last data response; it stays 10 until the first response arrives.
        /// </summary>
        protected float m_NowCounterTotalTime = 10f;
		#endregion
		#region PROPERTY
		public bool GetIsFirstGetJackpotPoolFinished
		{
			get
			{
				return m_FirstGetJackpotPoolFinished;
			}
		}
		/// <summary>
		/// 在獎池歸零動畫播放狀態可能會剩下多少時間
		/// </summary>
		public float NowCounterTotalTime
        {
            get
            {
                return m_NowCounterTotalTime;
            }
        }
		#endregion
		#region UNITY_EVENT
		void Awake()
        {
			Init();
		}

		void OnDestroy()
		{
			Destroy();
		}
		#endregion
		#region METHOD
		protected virtual  void Init()
		{
            MainGameHostEx.s_Init += GetStartGameRequest;
        }

		protected virtual void Destroy()
        {
			CancelInvoke();

			MainGameHostEx.s_Init -= GetStartGameRequest;
            SlotGDK.Instance.Event_Spin -= OnSpinClick;
            SlotGDK.Instance.Event_ClickJPWinnerListContent -= OnTouchList;
			SlotGDK.Instance.Event_ReleaseJPWinnerListContent -= OnTouchOutList;
            //Kill掉延遲動畫 , 里有Show的話 , 可能出遊戲關閉時 , 動畫還未完成 , 但是第二款遊戲打開又開始動畫 , 出找不到物件例外
            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey))
            {
                DOTween.Kill(c_DelayToShowListOnStartTweenKey);
            }
        }

		protected void GetStartGameRequest()
		{
			// Runs on each s_Init, so the award flags and the first-data flag are reset for every
			// game start.
			m_PoolLength = m_JackpotPoolAry.Length;
			m_GetJackpotAry = new bool[m_PoolLength];
			m_FirstGetJackpotPoolFinished = false;

			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0 )
			{
				m_ListLength = m_WinnerListObjAry.Length;
				for (int i = 0, m = m_ListLength; i < m; i++)
				{
                    m_WinnerListObjAry[i].Init(i, m_WinnerListExistTime);
					m_WinnerListObjAry[i].gameObject.SetActive(true);
                }
			}

            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0) {
                m_ListLength = m_UguiWinnerListObjAry.Length;
                for (int i = 0, m = m_ListLength; i < m; i++)
                {
                    m_UguiWinnerListObjAry[i].Init(i, m_WinnerListExistTime);
                    m_UguiWinnerListObjAry[i].gameObject.SetActive(true);
                }
            }

			SlotGDK.Instance.Event_Spin += OnSpinClick;
			SlotGDK.Instance.Event_ClickJPWinnerListContent += OnTouchList;
			SlotGDK.Instance.Event_ReleaseJPWinnerListContent += OnTouchOutList;
			ResetGetJackpotAry();
			// The response comes back through RecieveJackpotData together with a counter time.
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
            SlotGDK.Instance.SendInGameJackpotData(RecieveJackpotData);
		}

		protected virtual void RecieveJackpotData( JSON JsonData , float CounterTime )
		{
            // A null response leaves all items and flags unchanged, including the first-data flag.
            if ( JsonData == null )
            {
                return;
            }

			m_NowCounterTotalTime = CounterTime;
			if (Event_GetJackpotPoolValue != null)
			{
				Event_GetJackpotPoolValue(JsonData);
			}

			//JSON索引轉字串
			string JsonField = string.Empty;

            for (int i = 0; i < m_PoolLength; i++)
            {
                double Pool = 0;
                //自訂獎池
                JsonField = i.ToString();
                if (JsonData.fields.ContainsKey(JsonField))
                {
                    Pool = JsonData.ToDouble(JsonField);
				}

				//自訂獎池都直接呼叫
				if (m_JackpotPoolAry[i].CheckIsCustomJackpot)
				{
					if (Event_CustomJackpotPool != null)
					{
						Event_CustomJackpotPool( i , m_JackpotPoolAry[i] ,Pool, CounterTime);
					}
				}
				else
				{
					m_JackpotPoolAry[i].SetCounterTime(CounterTime);

					//第一次直接顯示數值,無第一次再做動畫
					if (!m_FirstGetJackpotPoolFinished)
					{
						// Example: a first pool of 100000 starts the counter at a random value
						// from 92000 to 97000 before counting up.
						m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(Pool));
					}

					//未得獎中
					if (!m_GetJackpotAry[i])
					{
						//獎金有減少時，將數字直接做重數計動畫
						if (Pool < m_JackpotPoolAry[i].JackpotTargetPool)
						{
							m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(Pool));
						}
						m_JackpotPoolAry[i].SetAward(Pool, true);
					}
					else
					{
						// Still flagged as won: the new value waits for AllPoolCounter.
						m_JackpotPoolAry[i].SetAwardOnlySave(Pool);
					}
				}
			}

			//第一次取得獎池時，顯示得獎名單
			if (!m_FirstGetJackpotPoolFinished)
			{
				for (int i = 0; i < m_ListLength; i++)
				{
					SendGetJackpotWinnerList(i);
				}

                if (m_WinnerListShowOnStart)
                {
                    // Delayed by the last frame's duration and tagged with an id, so Destroy and
                    // OnSpinClick can cancel a show that has not run yet.
                    Tween DelayShowOnStart = DOVirtual.DelayedCall(Time.deltaTime, () =>
                    {
                        ShowWinnerList(m_ShowWinnerListIndexOnStart);
                    }).SetId(c_DelayToShowListOnStartTweenKey);
                }
			}
			// Set after the loop, so every item gets the first-time base within the same response.
			m_FirstGetJackpotPoolFinished = true;
		}

		//玩家獲得獎池時
		public void PlayerGetJackpotAward( int Index , double Award)
		{
			// Marks the pool, jumps the display to the award and shows the effect. It then zeros
			// the stored target, so a recount without fresh data only hides the effect. The data
			// request at the end can store a new target while the flag is set.
			m_GetJackpotAry[Index] = true;
			m_JackpotPoolAry[Index].SetAward(Award,false);
			m_JackpotPoolAry[Index].GetJackpotAwardEffect( Award);
			m_JackpotPoolAry[Index].SetAwardOnlySave(0d);
			
			if (Event_PlayerGetJPAward != null)
			{
				Event_PlayerGetJPAward( Index , Award);
			}
			SendJackpotCommand();
		}

		//顯示中獎畫面時間很短但JP數字必須要繼續跳
		public void PlayerGetJackpotAwardButNeedKeepCount( int Index , double Award , float CountTime = -1f)
		{
			// Unlike PlayerGetJackpotAward, the display keeps counting toward Award and no new
			// data is requested; a negative CountTime keeps the current counter time.
			m_GetJackpotAry[Index] = true;

			//假如給予更新動畫時間
			if (CountTime >= 0)
			{
				m_JackpotPoolAry[Index].SetCounterTime(CountTime);
			}

			m_JackpotPoolAry[Index].SetAward(Award, true);

			if (Event_PlayerGetJPAwardButNeedCountUp != null)
			{
				Event_PlayerGetJPAwardButNeedCountUp( Index , Award,CountTime);
			}
		}

		//全部獎池重數
		public void AllPoolCounter()
		{
			// Only pools flagged as won are touched, and a custom pool goes to its listener, or
			// takes the default path when none is attached. Example: a stored target of 80000
			// restarts from 73600 to 77600 and counts up to 80000.
			for (int i = 0; i < m_PoolLength; i++)
			{
				if (m_GetJackpotAry[i])
				{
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

					// Cleared in every branch, so RecieveJackpotData animates this pool again.
					m_GetJackpotAry[i] = false;
				}
			}

			if (Event_WhenJackpotPoolRecounter != null)
			{
				Event_WhenJackpotPoolRecounter();
			}
		}

		//隱藏
		public void HideJackpotPoolBaord( int Index )
		{
			// The event fires even when Index is not below the pool count and no item is changed.
			if(Index < m_PoolLength)
				m_JackpotPoolAry[Index].SetDisable();
			if (Event_DisableJPPoolObj != null)
			{
				Event_DisableJPPoolObj(Index);
			}
		}

		public void ShowJackpotPoolBaord(int Index)
		{
			if (Index < m_PoolLength)
				m_JackpotPoolAry[Index].SetEnable();
			if (Event_EnableJPPoolObj != null)
			{
				Event_EnableJPPoolObj(Index);
			}
		}

		//回傳jackpotPoolAry[]當下獎池數字
		public double[] GetJackpotPoolValueAry()
		{
			// These are the displayed numbers mid-animation; GetJackpotPoolTargetValueAry returns
			// the targets instead.
			double[] JPAry = new double[m_PoolLength];
			for (int i = 0; i < m_PoolLength; i++)
			{
				JPAry[i] = m_JackpotPoolAry[i].JackpotNowPool;
			}
			return JPAry;
		}

		//回傳jackpotPoolAry[]當下獎池的目標數字
		public double[] GetJackpotPoolTargetValueAry()
		{
			double[] JPAry = new double[m_PoolLength];
			for (int i = 0; i < m_PoolLength; i++)
			{
				JPAry[i] = m_JackpotPoolAry[i].JackpotTargetPool;
			}
			return JPAry;
		}
		/// <summary>
		/// 隨機生成一個從伺服器上取得的值的假基底值
		/// </summary>
		protected double SetFakeBaseAward(double JackpotPool )
		{
            // Example: 100000 gives a base from 92000 to 97000; Random.Range with floats includes
            // both ends.
            return JackpotPool * UnityEngine.Random.Range(0.92f, 0.97f);
        }

		//返回目標獎池項目當下是否有得獎狀態
		public bool GetJPAwardStatus( int Index )
		{
			return m_GetJackpotAry[Index];
		}

		//設置取得獎池時顯示中獎名單與否
		public void SetWinnerListShowOnStart( bool EnableValue )
		{
			m_WinnerListShowOnStart = EnableValue;
		}

		//傳送遊戲中獎名單資料給InGameJackpotWinnerList
		protected GameObject SendGetJackpotWinnerList( int ShowListIndex )
		{
			// When both list arrays are filled, the UGUI content is the one returned.
			GameObject SendMsgObj = null;
			
			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
			{
				InGameJackpotWinnerList WinnerList = m_WinnerListObjAry[ShowListIndex];
				SendMsgObj = SlotGDK.Instance.GetWinnerListGobj(ShowListIndex , true);
				WinnerList.SetContent(SendMsgObj);
			}

            if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
            {
                UGUI_InGameJackpotWinnerList WinnerList = m_UguiWinnerListObjAry[ShowListIndex];
                SendMsgObj = SlotGDK.Instance.GetWinnerListGobj(ShowListIndex, false);
                WinnerList.SetContent(SendMsgObj);
            }
			return SendMsgObj;
		}

		protected void ShowWinnerList( int Index )
		{
			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
			{
				// A list that is mid-tween is left as it is.
				if (!m_WinnerListObjAry[Index].CheckTweenListNow())
					m_WinnerListObjAry[Index].ShowList();
			}
			if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
			{
				if (!m_UguiWinnerListObjAry[Index].CheckTweenListNow())
					m_UguiWinnerListObjAry[Index].ShowList();
			}
		}

		//隱藏中獎名單前需要
		protected void HideWinnerList( int Index )
		{
			if ( Index < 0 || Index >= m_ListLength)
			{
				return;
			}
			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
			{
				// Short-circuit evaluation means CheckAndKillExistWating runs only when the list
				// is not tweening, and the list hides only if that call also returns true.
				if (!m_WinnerListObjAry[Index].CheckTweenListNow() && m_WinnerListObjAry[Index].CheckAndKillExistWating())
					m_WinnerListObjAry[Index].HideList();
			}
			if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
			{
				if (!m_UguiWinnerListObjAry[Index].CheckTweenListNow()&& m_UguiWinnerListObjAry[Index].CheckAndKillExistWating())
					m_UguiWinnerListObjAry[Index].HideList();
			}
		}
		public void OnJackpotClick( int Index )
		{
			// Toggles the list at Index, showing it when it reports hiding and hiding it
			// otherwise; indices at or past m_ListLength are ignored.
			if (Index < m_ListLength)
			{
                if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
                {
                    if (m_WinnerListObjAry[Index].CheckListIsHiding())
                        ShowWinnerList(Index);
                    else
                        HideWinnerList(Index);
                }
                
                if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
                {
                    if (m_UguiWinnerListObjAry[Index].CheckListIsHiding())
                        ShowWinnerList(Index);
                    else
                        HideWinnerList(Index);
                }
                
			}
		}

		//隱藏旋轉按鈕前需要
		public void OnSpinClick()
		{
			// Stops the start-up list from showing after the first spin, and kills the delayed
			// show in case it has not run yet.
			m_WinnerListShowOnStart = false;
			//Kill掉延遲動畫 , 里有Show的話 , 可能出遊戲關閉時 , 動畫還未完成 , 但是第二款遊戲打開又開始動畫 , 出找不到物件例外
			if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey))
			{
				DOTween.Kill(c_DelayToShowListOnStartTweenKey);
			}
			OnCloseClick();
		}

		//按下背景
		public void OnCloseClick()
		{
			for (int i = 0; i < m_ListLength; i++)
			{
				HideWinnerList(i);
			}
		}
		//當有點進InGameWinnerList內容物 , 要求停止隱藏動畫，讓點選內容物有讀取時間 , 暫定Tag 這樣
		protected void OnTouchList( int TouchIndex )
		{
			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
			{
				m_WinnerListObjAry[TouchIndex].WaitForUseFinished();
			}
			if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
			{
				m_UguiWinnerListObjAry[TouchIndex].WaitForUseFinished();
			}
		}

		protected void OnTouchOutList( int TouchIndex )
		{
			// Forwards the release to the list at TouchIndex in each filled array.
			if (m_WinnerListObjAry != null && m_WinnerListObjAry.Length > 0)
			{
				m_WinnerListObjAry[TouchIndex].WaitForWinnerListExist();
			}
			if (m_UguiWinnerListObjAry != null && m_UguiWinnerListObjAry.Length > 0)
			{
				m_UguiWinnerListObjAry[TouchIndex].WaitForWinnerListExist();
			}
		}

		#endregion
	}
}
