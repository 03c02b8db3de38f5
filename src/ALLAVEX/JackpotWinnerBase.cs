/*
 * Base for jackpot winner panels that polls jackpot status on a repeating coroutine, detects when
 * the last winner changes and rebuilds the winner list from the server reply. Initialize shows the
 * loading circle, reads the poll interval from GameData, sends the first status and winner
 * requests and starts the poll loop. SendGetStatus and SendGetWinner are empty here and are
 * overridden to issue the requests. CheckAndShowNewWinner compares parsed status against the
 * stored last winner. Winner replies arrive in GetWinnerCallBack, which parses each entry with
 * SetJackWinnerData and lays them out with SetWinnerList. A failed reply schedules a retry after a
 * random 20 to 40 second delay, and Exit stops the poll loop and any pending retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    public class JackpotWinnerBase : MonoBehaviour
    {
        /// <summary>
        /// Winner display state; SetWinnerList reloads pictures only while it is Show.
        /// </summary>
        public enum ShowStatus
        {
            Hide,
            Tweening,
            Show,
        }

        // RED UI
        public UILabel HighestLabel;
        // 紅字

        // NEW Winner List
        [Header("Winner List")]
        public GameObject WinnerList;

        [SerializeField]
        protected GameObject m_WinnerRedList;
        [SerializeField]
        protected GameObject m_WinnerBoxPrefabs;
        [SerializeField]
        protected JackpotWinnerItem m_GoldWinnerBox;
        [SerializeField]
        protected UILabelPlus m_NoWinnerLabel;

        public GameObject LoadingCircle;

        [NonSerialized]
        public bool IsCanShowWinner;
        /// <summary>
        /// While this is false, the poll loop waits frame by frame before sending the next status
        /// request.
        /// </summary>
        [NonSerialized]
        public bool IsCanSendGetState;

        /// <summary>
        /// Set by Exit; it ends the poll loop and makes ReSend and GetWinnerCallBack return early.
        /// </summary>
        protected bool IsExit;
        protected bool IsCanClickTopButton;
        protected bool IsUsingList;
        protected bool IsWinnerListScroller = false;
        protected bool IsFirstRecieveData;
        protected bool IsOpeningPlayerInfo;
        /// <summary>
        /// Set once ReSend schedules an Invoke, so Exit knows to cancel pending invokes.
        /// </summary>
        protected bool IsResend;

        protected ShowStatus WinnerShowStatus;
        /// <summary>
        /// Last winner seen in status data; CheckAndShowNewWinner compares each new status against
        /// it.
        /// </summary>
        protected JackpotWinnerData m_LastWinnerData;
        protected Timer m_Timer;

        /// <summary>
        /// Caps how many winner entries a reply keeps; zero or a negative value means no cap.
        /// </summary>
        public int RedWinnerCountMax = -1;

        [NonSerialized]
        public float ReloadWinnerListDataTime = 10f;

        protected const float WINNER_LIST_HIDE_TIME = 3f;

        #region MonoBehaviour

        void Start()
        {
            Initialize();
        }

        void OnDestroy()
        {
            Exit();
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        protected virtual void Initialize()
        {
            ShowLoadingCircle();

            IsCanClickTopButton = true;
            IsFirstRecieveData = true;
            IsCanShowWinner = true;
            IsCanSendGetState = true;

            IsUsingList = false;
            IsOpeningPlayerInfo = false;
            IsExit = false;
            IsResend = false;

            m_NoWinnerLabel.gameObject.SetActive(false);

            m_Timer = new Timer();

            if (GameData.Instance != null)
            {
                ReloadWinnerListDataTime = GameData.Instance.m_fJPStatusRequestGap;

                // A zero or negative interval deactivates the whole panel.
                if (ReloadWinnerListDataTime <= 0.0f)
                    gameObject.SetActive(false);
            }

            HighestLabel.gameObject.SetActive(false);

            // Momentum drag is applied only when the red list has a scroll view.
            IsWinnerListScroller = m_WinnerRedList.GetComponent<UIScrollView>() != null;

            if (IsWinnerListScroller)
            {
                UIScrollView targetSc = m_WinnerRedList.GetComponent<UIScrollView>();
                targetSc.dragEffect = UIScrollView.DragEffect.Momentum;
            }

            m_Timer.Reset();

            // Both requests go out at once, and after that the loop sends a status request every
            // interval.
            SendGetStatus();
            SendGetWinner();

            WaitReloadStatusData();
        }

        /// <summary>
        /// 退出時事件
        /// </summary>
        protected virtual void Exit()
        {
            IsExit = true;
            // Each child item was subscribed in SetWinnerList, so the handler is removed here.
            JackpotWinnerItem[] m_aWinnerButton = GetComponentsInChildren<JackpotWinnerItem>();
            for (int i = 0, iMax = m_aWinnerButton.Length; i < iMax; i++)
            {
                JackpotWinnerItem pWinnerButton = m_aWinnerButton[i];
                pWinnerButton.HeadBtnClickEvent -= ShowPlayerInfo;
            }

            StopAllCoroutines();
            // Pending retries are cancelled only after ReSend has run at least once.
            if (IsResend) CancelInvoke();
        }


        /// <summary>
        /// 檢查是否有新的最後贏家對資料並印出
        /// </summary>
        /// <param name="ReceiveData"></param>
        protected virtual void CheckAndShowNewWinner(NewJackpotStatusData ReceiveData)
        {
            if (ReceiveData.LastWinner == null) return;

            // The first status only records the baseline and fetches the list; no new-winner
            // display runs for it.
            if (m_LastWinnerData == null)
            {
                m_LastWinnerData = ReceiveData.LastWinner;
                SendGetWinner();
            }
            else
            {
                //最後贏家是否同一人
                bool bIsLastWinnerIDSame = ReceiveData.LastWinner.UserID == m_LastWinnerData.UserID;

                //最後贏家獎金是否一樣
                bool bIsLastWinnerRewardSame = ReceiveData.LastWinner.RewardAmount == m_LastWinnerData.RewardAmount;

                //是否為自己中獎
                bool bIsMyWin = ReceiveData.LastWinner.UserID == PlayerData.Instance.m_sAutoID;

                // A change in either the winner ID or the amount counts as a new win, so the same
                // player winning again with a different amount is caught.
                if (bIsLastWinnerIDSame == false || bIsLastWinnerRewardSame == false)
                {
                    // When the local player is the winner, the pool and winner display are skipped
                    // and the baseline is not replaced. The list is still refreshed.
                    if (bIsMyWin == false)
                    {
                        _ShowNewJackpotPool(ReceiveData.JackpotPool);
                        m_LastWinnerData = ReceiveData.LastWinner;
                        _ShowNewWinner(ReceiveData.JackpotType);
                    }
                    SendGetWinner();
                }
            }
        }

        public void SetAndPlayHighestAward(double Award, bool IsDoCounter = true)
        {
            if (HighestLabel == null || object.ReferenceEquals(HighestLabel, null))
                return;

            HighestLabel.gameObject.SetActive(true);

            var tmpNumCounter = HighestLabel.GetComponent<NumberCount>();

            if (tmpNumCounter == null)
            {
                HighestLabel.text = ParseNumberToStringWithComma.Parse(Award);
                return;
            }

            // Example: with the counter at 1,000, an Award of 1,500 animates upward. An Award of
            // 800, or IsDoCounter false, jumps straight to the value.
            if (IsDoCounter && tmpNumCounter.currentNumber < Award)
                tmpNumCounter.SetTargetNumberAnimation(Award);
            else
                tmpNumCounter.SetNumberNow(Award);
        }

        protected void SetWinnerList(List<JackpotWinnerData> JsonWinnerDataList)
        {
            var iTotalElements = JsonWinnerDataList.Count;

            for (int i = 0; i < iTotalElements; i++)
            {
                JackpotWinnerData ArrayItem = JsonWinnerDataList[i];

                GameObject boxObject = null;

                // In the main game the first entry fills the gold box and the rest go into the red
                // list shifted down by one. In other games every entry goes into the red list.
                if (GameManager.Instance.Status == GameManager.State.MainGame)
                {
                    if (i == 0)
                    {
                        m_GoldWinnerBox.gameObject.SetActive(true);
                        m_GoldWinnerBox.Init(ArrayItem);

                        if (WinnerShowStatus == ShowStatus.Show)
                            m_GoldWinnerBox.ReloadUserPic();

                        m_GoldWinnerBox.HeadBtnClickEvent += ShowPlayerInfo;

                        continue;//不产生红色对象
                    }

                    // Example in the main game: entry 1 uses child 0 and creates it when the list
                    // is empty. Entry 3 uses child 2 when at least three children exist.
                    if (m_WinnerRedList.transform.childCount < i)
                    {
                        boxObject = NGUITools.AddChild(m_WinnerRedList, m_WinnerBoxPrefabs);
                    }
                    else
                    {
                        boxObject = m_WinnerRedList.transform.GetChild(i - 1).gameObject;
                    }
                }
                else//小遊戲
                {
                    // Existing children are reused by index, and new ones are added only when the
                    // list runs short.
                    if (m_WinnerRedList.transform.childCount <= i)
                    {
                        boxObject = NGUITools.AddChild(m_WinnerRedList, m_WinnerBoxPrefabs);
                    }
                    else
                    {
                        boxObject = m_WinnerRedList.transform.GetChild(i).gameObject;
                    }
                }

                boxObject.SetActive(true);
                var JackpotWinnerBox = boxObject.GetComponent<JackpotWinnerItem>();
                JackpotWinnerBox.Init(ArrayItem);

                if (WinnerShowStatus == ShowStatus.Show)
                    JackpotWinnerBox.ReloadUserPic();

                JackpotWinnerBox.HeadBtnClickEvent += ShowPlayerInfo;
            }

            if (m_WinnerRedList != null)
            {
                // Repositioning after all boxes are filled lays out any newly added children.
                var grid = m_WinnerRedList.GetComponent<UIGrid>();
                if (grid != null)
                    grid.Reposition();
            }
        }

        public void WaitReloadStatusData()
        {
            StartCoroutine(_WaitReloadJpRunner());
        }

        public virtual void OnClickTop()
        {
            // The base version only checks IsCanClickTopButton and does nothing else.
            if (!IsCanClickTopButton)
                return;
        }

        /// <summary>
        /// 使用者正在使用列表
        /// </summary>
        public void UsingWinnerList()
        {
            IsUsingList = true;
        }

        /// <summary>
        /// 使用者已經不使用列表了
        /// </summary>
        public void UnUseWinnerList()
        {
            IsUsingList = false;
            m_Timer.Reset();
        }

        public void ShowPlayerInfo(string UserID)
        {
            // Blocks opening a second profile window while one is open; ExitPlayerInfo clears the
            // flag.
            if (IsOpeningPlayerInfo) return;

            IsOpeningPlayerInfo = true;
            UsingWinnerList();
            GameObject window = UIManagerTool.s_UIManageTool.OnOpenUI(UIManager.UIList.PlayerInfo);

            if (window != null)
            {
            }
            else
            {
                // If the window did not open, the flags are cleared right away so later clicks
                // still work.
                ExitPlayerInfo(UserID);
            }

            SystemMessageControl.IsMsgShow = true;
        }

        public void ExitPlayerInfo(string UserID)
        {
            IsOpeningPlayerInfo = false;
            UnUseWinnerList();
        }

        public void ResetTimer()
        {
            m_Timer.Reset();
        }

        #region Virtual Method
        protected virtual void _ShowNewWinner(string JpType)
        {
        }

        protected virtual void _ShowNewJackpotPool(double Pool)
        {
        }

        protected IEnumerator _WaitReloadJpRunner()
        {
            // Each pass waits the interval, then checks every frame until sending is allowed, so a
            // blocked request goes out on the first frame it is allowed.
            while (!IsExit)
            {
                yield return new WaitForSeconds(ReloadWinnerListDataTime);
                while (!IsCanSendGetState)
                    yield return new WaitForEndOfFrame();
                SendGetStatus();
            }
        }

        protected void ShowLoadingCircle()
        {
            LoadingCircle.SetActive(true);
            m_GoldWinnerBox.gameObject.SetActive(false);
        }

        protected void HideLoadingCircle()
        {
            LoadingCircle.SetActive(false);

            // The gold box stays hidden until it has been initialized, so an empty gold box is not
            // shown when loading ends.
            if (m_GoldWinnerBox.IsInited)
                m_GoldWinnerBox.gameObject.SetActive(true);
        }

        protected virtual void SendGetWinner()
        {
        }

        protected virtual void SendGetStatus()
        {
        }
        #endregion

        protected void ReSend(string MethodName)
        {
            if (IsExit)
                return;

            IsResend = true;
            // The global UnityEngine.Random seed is replaced from a new GUID before the delay is
            // drawn, which also affects every later use of UnityEngine.Random.
            UnityEngine.Random.seed = System.Guid.NewGuid().GetHashCode();
            float rTime = UnityEngine.Random.Range(20f, 40f);
            // The method is invoked by name, so MethodName must match a method on this component,
            // such as "SendGetWinner".
            Invoke(MethodName, rTime);
        }
        

        //獲取中獎者
        public void GetWinnerCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (IsExit)
                return;

            if (object.ReferenceEquals(this, null))
            {
                return;
            }

            // A failed check leads to a retry of the winner request after the random delay.
            if (!_CheckCallbackError("GetWinnerCallBack", sArkType, status, cmdData, sSN, www))
            {
                ReSend("SendGetWinner");
                return;
            }

            int iCount = 0;
            int iTempWinnerCount = RedWinnerCountMax;

            // Entries are taken in reply order, and the first one is marked as the latest winner.
            var arrData = cmdData.ToArray<JSON>("data");

            List<JackpotWinnerData> JackpotWinnerList = new List<JackpotWinnerData>();
            foreach (var _JsonData in arrData)
            {
                var _WinnerData = SetJackWinnerData(_JsonData);
                if (iCount == 0)
                {
                    _WinnerData.isLastWinner = true;
                }
                else
                {
                    _WinnerData.isLastWinner = false;
                }

                JackpotWinnerList.Add(_WinnerData);

                iCount++;

                // Example: with RedWinnerCountMax 5 and eight entries, the first five are kept;
                // with -1, all eight are kept.
                if (RedWinnerCountMax > 0 && iCount >= iTempWinnerCount)
                    break;
            }

            // An empty reply shows the no-winner label and leaves existing boxes as they are.
            if (iCount > 0)
            {
                SetWinnerList(JackpotWinnerList);
                m_NoWinnerLabel.gameObject.SetActive(false);
            }
            else
            {
                m_NoWinnerLabel.gameObject.SetActive(true);
            }

            // The loading circle is hidden in both the filled case and the empty case.
            HideLoadingCircle();
        }

        /// <summary>
        /// Returns true when the reply is usable: the transport status is ok, data is present and
        /// the status id is not above zero.
        /// </summary>
        protected bool _CheckCallbackError(string MethodName, string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www)
        {
            if (status != Ark.ArkClient.ResultStatus.ok)
            {
                Debug.LogError("[" + MethodName + "] sendCmd callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return false;
            }
            if (cmdData == null)
            {
                Debug.LogError("[" + MethodName + "] sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=null  sn=" + sSN);
                return false;
            }
            // check status
            JSON statusJson = cmdData.ToJSON("status");
            int iStatusId = statusJson.ToInt("id");

            // A server-side error returns false without a log line, unlike the two checks above.
            if (iStatusId > 0) //收取json後發現有錯誤
            {
                return false;
            }
            return true;
        }

        protected JackpotWinnerData SetJackWinnerData(JSON _JsonData)
        {
            JackpotWinnerData WinnerDataRow = new JackpotWinnerData();
            WinnerDataRow.UserID = _JsonData.ToString("user_id");
            WinnerDataRow.UserName = _JsonData.ToString("nickname");
            // The award is read as a double, so large or fractional amounts are kept.
            WinnerDataRow.RewardAmount = _JsonData.ToDouble("award");
            WinnerDataRow.JpType = _JsonData.ToString("jp_type");
            WinnerDataRow.Country = _JsonData.ToString("country");
            WinnerDataRow.Vip = _JsonData.ToInt("vip");
            WinnerDataRow.GameId = _JsonData.ToInt("game_id");
            WinnerDataRow.GameName = _JsonData.ToString("game_name");

            JSON _ThirdPartyInfo = _JsonData.ToJSON("third_party_info");
            string _Type = _ThirdPartyInfo.ToString("type");

            // The type is matched as a substring, and only Facebook entries get an FBID; all
            // others keep the field null.
            if (_Type.Contains("facebook"))
            {
                WinnerDataRow.FBID = _ThirdPartyInfo.ToString("id");
            }

            return WinnerDataRow;
        }
    }
}
