using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PKTournament;
using GoogleMobileAds.Api;

namespace TournamentCenter
{
    public class TournamentFreePass : MonoBehaviour
    {
        public GameObject m_SilverGobj;                    //Silver 玩家 UI Work
        public GameObject m_SilverTicketShowGobj;          //Silver 玩家 拿門票狀態
        public GameObject m_SilverNextTimeGobj;            //Silver 玩家 沒門票狀態
        public UILabel m_SilverNextTimeLabel;              //Silver 玩家 下次領取門票時間

        public GameObject m_CopperGobj;                        //Copper 玩家 UI Work
        public GameObject m_CopperCollectTipGobj;              //Copper 玩家 UI Work    
        public GameObject m_CopperTicketShowGobj;              //Copper 玩家 拿獎勵狀態
        public GameObject m_CopperNextTimeGobj;                //Copper 玩家 沒獎勵狀態    小綠鎖
        public GameObject m_CopperVipUpGobj;                   //Copper 玩家 升上Silver 狀態
        public GameObject m_CopperFinalTimeGobj;               //Copper 玩家 最終收取門票時間
        public MultLangBehaviour m_CopperFinalTimeMulti;       //Copper 玩家 最終收取門票時間
        public UILabel m_CopperNextTimeLabel;                  //Copper 玩家 下次領取獎勵時間
        public TweenScale m_CollectTipTween;
        private bool m_bJumpCollectTip = false;
        private bool m_bIsShowCollectTip = false;
        public MultLangBehaviour m_AdBoostTipMulti;

        private System.Action m_ReqFreePass;
        private Coroutine m_CountDownFreePassCo;
        private string m_strNextCollectTime_hr = "24";                //可收下一張票時間 後端沒給 則固定24小時
        
        [SerializeField]
        private GameObject m_AdForGetMoreBtn;
        [SerializeField]
        private GameObject m_AdForBoostBtn;
        private RewardAdCtrl m_RewardAdCtrl = RewardAdCtrl.Instance;
        
        private JSON m_FreePassData;
        private bool m_bIsRewardAdInfoBack = false;
        private bool m_bIsFreePassBoost = false;
        private bool m_bIsVideoRewardedCallback = false;
        private bool m_bIsVideoClosedCallback = false;
        private Coroutine m_WatchVideoCallback;



        public void Init(JSON FreePassData , System.Action ReqFreePass)
        {
            m_FreePassData = FreePassData;
            m_ReqFreePass = ReqFreePass;
            StartCoroutine(StartSet(FreePassData));
            SetAdBtnDisplay(false, false);
            m_RewardAdCtrl.SendGetRewardAdInfoCmd(AdBanner.UnitKind.FreePass);
        }

        void Start()
        {
            VipUpgradeMessageWindow.s_ShowCallback += VIPShow;
            m_RewardAdCtrl.m_GetRewardAdInfoEvent += GetRewardAdInfoCallback;
            m_RewardAdCtrl.m_GetRewardAdRewardEvent += GetRewardAdRewardCallback;
#if UNITY_ANDROID || UNITY_IOS
            RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
            RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;
#endif
        }

        void OnDestroy()
        {
            m_ReqFreePass = null;
            m_CountDownFreePassCo = null;
            VipUpgradeMessageWindow.s_ShowCallback -= VIPShow;
            if (m_RewardAdCtrl != null)
            {
                m_RewardAdCtrl.m_GetRewardAdRewardEvent -= GetRewardAdRewardCallback;
                m_RewardAdCtrl.m_GetRewardAdInfoEvent -= GetRewardAdInfoCallback;
            }
#if UNITY_ANDROID || UNITY_IOS
            RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            RewardBasedVideoAd.Instance.OnAdClosed -= HandleRewardBasedVideoClosed;
#endif
        }

        IEnumerator StartSet(JSON FreePassData)
        {
            //紅手戶 根據剩餘時間 OR 剩餘門票數 決定 顯示倒數時間 OR 敗給後端Issue
            if (UserData.Instance.m_iVIPLv <= 1)
            {
                m_CopperGobj.SetActive(true);
                m_SilverGobj.SetActive(false);
                m_CopperCollectTipGobj.SetActive(false);
                if (FreePassData.ToInt("pkpass_left_time") > 1)
                {
                    m_CopperTicketShowGobj.SetActive(false);
                    m_CopperFinalTimeGobj.SetActive(true);
                    m_CopperNextTimeGobj.SetActive(true);
                    m_CopperVipUpGobj.SetActive(false);
                    m_CopperCollectTipGobj.SetActive(true);
                    SetCopperFinalDate(FreePassData.ToDouble("pkpass_final_date"));
                    DateTime CopperCollectTicketTimeTmp = DateTime.Now.AddSeconds(FreePassData.ToInt("pkpass_left_time"));
                    m_CountDownFreePassCo = StartCoroutine(CountDownCopperFreePass(CopperCollectTicketTimeTmp));
                    m_bJumpCollectTip = true;
                }
                else if (FreePassData.ToBoolean("free_pass_run_out"))
                {
                    m_CopperTicketShowGobj.SetActive(false);
                    m_CopperFinalTimeGobj.SetActive(false);
                    m_CopperNextTimeGobj.SetActive(false);
                    m_CopperVipUpGobj.SetActive(true);
              }
                else
                {                 
                    m_CopperTicketShowGobj.SetActive(true);
                    m_CopperFinalTimeGobj.SetActive(true);
                    m_CopperNextTimeGobj.SetActive(false);
                    m_CopperVipUpGobj.SetActive(false);
                    m_CopperCollectTipGobj.SetActive(true);
                    SetCopperFinalDate(FreePassData.ToDouble("pkpass_final_date"));
                    m_bJumpCollectTip = true;
                }
            }
            else
            {
                m_CopperGobj.SetActive(false);
                m_SilverGobj.SetActive(true);
                m_CopperCollectTipGobj.SetActive(false);
                //判斷是否有收到門票
                if (FreePassData.ToInt("pkpass_left_time") > 1)
                {
                    SilverShowTicket(false);
                    DateTime SilverCollectTicketTimeTmp = DateTime.Now.AddSeconds(FreePassData.ToInt("pkpass_left_time"));
                    m_CountDownFreePassCo = StartCoroutine(CountDownSilverFreePass(SilverCollectTicketTimeTmp));
                }
                else
                {
                    //OONotify 更新，直接更新免費門票卡產生時間小時
                    string nextTicketHour = ArgsCtrl.Instance.m_iFreePassNextTime_Hour.ToString();
                    if (!string.IsNullOrEmpty(nextTicketHour))
                    {
                        m_strNextCollectTime_hr = nextTicketHour;
                    }

                    SilverShowTicket(true);
                }
            }
            yield return new WaitForEndOfFrame();
        }

        private void SetCopperFinalDate(double dFinalTime)
        {
            DateTime finalTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            finalTime = finalTime.AddSeconds(dFinalTime);
            m_CopperFinalTimeMulti.SetLabelStringFormat("final_date", new string[] { finalTime.ToString("MMM dd, yyyy") });
        }

        private void SilverShowTicket(bool bShowTicket)
        {
            m_SilverTicketShowGobj.SetActive(bShowTicket);
            //多語系下修改時間
            if (bShowTicket && m_SilverTicketShowGobj.GetComponent<MultLangBehaviour>() != null && !string.IsNullOrEmpty(m_strNextCollectTime_hr))
            {
                m_SilverTicketShowGobj.GetComponent<MultLangBehaviour>().SetLabelStringFormat("free_pass_next_time_hr", new string[] { m_strNextCollectTime_hr });
            }

            m_SilverNextTimeGobj.SetActive(!bShowTicket);
        }

        IEnumerator CountDownSilverFreePass(DateTime GetTicketTime)
        {
            TimeSpan GetTicketTimeNow = GetTicketTime.Subtract(DateTime.Now);
            while (GetTicketTimeNow.TotalSeconds > 0)
            {
                m_SilverNextTimeLabel.text = BaseFunc.getTimeString((int)GetTicketTimeNow.TotalSeconds);
                yield return new WaitForEndOfFrame();
                GetTicketTimeNow = GetTicketTime.Subtract(DateTime.Now);
            }
            m_SilverNextTimeLabel.text = BaseFunc.getTimeString(0);
            if (m_ReqFreePass != null)
            {
                m_ReqFreePass();
            }
        }

        IEnumerator CountDownCopperFreePass(DateTime GetTicketTime)
        {
            TimeSpan GetTicketTimeNow = GetTicketTime.Subtract(DateTime.Now);
            while (GetTicketTimeNow.TotalSeconds > 0)
            {
                m_CopperNextTimeLabel.text = BaseFunc.getTimeString((int)GetTicketTimeNow.TotalSeconds);
                GetTicketTimeNow = GetTicketTime.Subtract(DateTime.Now); 
                yield return new WaitForEndOfFrame();             
            }
            m_CopperNextTimeLabel.text = BaseFunc.getTimeString(0);

            PKTournament.PKTourCtrl.Instance.ReqGetFreePassReward();
            
            if (m_ReqFreePass != null)
            {
                m_ReqFreePass();
            }
        }

        public void OnClickCopperBtn() //紅手點擊收集
        {
            if (m_bJumpCollectTip)
            {
                if (!m_bIsShowCollectTip && m_CollectTipTween != null)
                {
                    m_bIsShowCollectTip = true;
                    m_CollectTipTween.PlayForward();
                }
                else if(m_bIsShowCollectTip && m_CollectTipTween != null)
                {
                    m_bIsShowCollectTip = false;
                    m_CollectTipTween.PlayReverse();
                }
            }
        }

        public void OnClickVipUpBtn()
        {
            JSON _json = new JSON();
            _json.fields.Add("isfrombuywindow", false);
            string[] serverIdsAry = new string[1] { PurchaseDiscountTabPage.TipIcon.DailyFreePass.ToString() };
            _json.fields.Add("tipicon", serverIdsAry);
            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, _json, true, false, false);
        }

        public void VIPShow(bool bIsShow)
        {
            if (bIsShow)
            {
                m_ReqFreePass();
            }
        }

        #region Reward Ad
        private void SetAdBtnDisplay(bool bEnable, bool bGetMore=false)
        {
            if (bEnable && !AdBanner.Instance.IsAdLoaded())//保護作用
            {
                StopCoroutine(CheckVideoReadyRepeat());
                StartCoroutine(CheckVideoReadyRepeat(bGetMore));
            }

            if (bEnable && m_RewardAdCtrl.m_bIsEnable 
                && AdBanner.Instance.IsAdLoaded())
            {
                m_AdForGetMoreBtn.SetActive(bGetMore);
                m_AdForBoostBtn.SetActive(!bGetMore);
            }
            else
            {
                m_AdForGetMoreBtn.SetActive(false);
                m_AdForBoostBtn.SetActive(false);
            }

        }

        private void GetRewardAdInfoCallback(JSON json)
        {
            m_bIsRewardAdInfoBack = true;

            JSON infoJson = json.ToJSON("freepass");
            if (infoJson != null)
            {
                int left_num = infoJson.ToInt("left_num");
                bool ad_enable = infoJson.ToBoolean("ad_enable");

                if (ad_enable)
                {
                    if (m_FreePassData.fields.ContainsKey("free_pass_run_out") &&
                        m_FreePassData.ToBoolean("free_pass_run_out"))
                    {
                        SetAdBtnDisplay(true, true);
                    }
                    else
                    {
                        SetAdBtnDisplay(true);
                    }
                }
            }
        }

        public void OnWatchBtnClick()
        {
            SetAdBtnDisplay(false,false);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_ICON_CLICK_FP);

#if UNITY_ANDROID || UNITY_IOS
            if (RewardBasedVideoAd.Instance.IsLoaded())
            {
                m_bIsVideoRewardedCallback = false;
                m_bIsVideoClosedCallback = false;
                RewardBasedVideoAd.Instance.Show();
            }
            else
            {
                Debug.Log("[RewardAdMsgCtrl] OnOKBtnClick --> Reward video not loaded");
            }
#endif
            if (m_WatchVideoCallback != null)
            {
                StopCoroutine(m_WatchVideoCallback);
            }
            m_WatchVideoCallback = StartCoroutine(WatchVideoCallback());
        }

        private IEnumerator WatchVideoCallback()
        {
            WaitForSeconds _Wait = new WaitForSeconds(1.0f);
            bool bIsVideoClosed = false;

            while (true)
            {
                if (m_bIsVideoRewardedCallback)
                {
                    m_bIsVideoRewardedCallback = false;
                    m_bIsRewardAdInfoBack = false;
                    m_bIsFreePassBoost = false;
                    SendGetRewardAdRewardCmd();
                }

                if (m_bIsVideoClosedCallback)
                {
                    m_bIsVideoClosedCallback = false;
                    bIsVideoClosed = true;
                    StartCoroutine(CheckVideoReadyRepeat());
                }

                if (m_bIsFreePassBoost && bIsVideoClosed)
                {
                    m_bIsFreePassBoost = false;
                    m_AdBoostTipMulti.gameObject.SetActive(true);
                    CancelInvoke("DelayCloseTip");
                    Invoke("DelayCloseTip", 5.0f);
                }

                yield return _Wait;
            }
        }

        private void SendGetRewardAdRewardCmd()
        {
            m_RewardAdCtrl.SendGetRewardAdRewardCmd(AdBanner.UnitKind.FreePass);          
        }

        private void GetRewardAdRewardCallback(JSON cmdData)
        {
            JSON freePassJson = cmdData.ToJSON("freepass");
            if (freePassJson != null)
            {
                int left_num = freePassJson.ToInt("left_num");
                bool ad_enable = freePassJson.ToBoolean("ad_enable");
                int ad_boost_time_sec = freePassJson.ToInt("boost_time");

                bool isBoostTime = ad_boost_time_sec > 0 ? true : false;

                if (isBoostTime)
                {
                    m_bIsFreePassBoost = true;
                    float ad_boost_time_hour = ad_boost_time_sec / 3600f;
                    m_AdBoostTipMulti.SetLabelStringFormat("boost_time_hr", new string[] { ad_boost_time_hour.ToString() });
                    m_AdBoostTipMulti.gameObject.GetComponent<TweenScale>().PlayForward();

                    m_ReqFreePass();
                }
            }

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GOOGLE_REWARD_VIDEO_REWARDED_FP);
        }

        private void DelayCloseTip()
        {
            m_AdBoostTipMulti.gameObject.SetActive(false);
        }

        private IEnumerator CheckVideoReadyRepeat(bool bMoreBtnOpen = false)
        {
            WaitForSeconds _Wait = new WaitForSeconds(1.0f);

            yield return _Wait;

            bool _isRepeat = true;

            //重新刷新影片Button顯示
            while (_isRepeat)
            {
                if (!m_bIsRewardAdInfoBack || !RewardBasedVideoAd.Instance.IsLoaded())
                {
                    SetAdBtnDisplay(false);
                }
                else
                {
                    _isRepeat = false;
                    SetAdBtnDisplay(true, bMoreBtnOpen);
                }
                yield return _Wait;
            }
        }

        public void OnTipShowFinished()
        {

        }
        #endregion

        #region GoogleAds
        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            string type = args.Type;
            double amount = args.Amount;
            m_bIsVideoRewardedCallback = true;
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            m_bIsVideoClosedCallback = true;
        }
        #endregion

    }
}
