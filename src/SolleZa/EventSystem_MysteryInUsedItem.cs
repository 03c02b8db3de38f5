/*
 * Shows one owned mystery-store item as a card. Root stores the data, plays the entry tweens, and
 * fills the background, names, info text, picture, status buttons and detail button from it. The
 * picture downloads in a coroutine, and the loading circle stays up until it arrives. The status
 * string decides which of the collect, collected and expired buttons show; a collected card starts
 * a countdown to its next collect time and, when it ends, redraws itself as collectable through
 * SetBtnStatus. Clicks are only forwarded through the two public delegates.
 */
using UnityEngine;
using System.Collections;

namespace SolleZa
{
    public class EventSystem_MysteryInUsedItem : MonoBehaviour
    {
        /// <summary>
        /// 已收集道具項目
        /// </summary>
        public System.Action<string> OnCliekDetailInfoBtn;
        /// <summary>
        /// Receives the card's own data and the card itself when the collect button is clicked.
        /// </summary>
        public System.Action<MysteryItemInUsedData, EventSystem_MysteryInUsedItem> OnClickCollectBtn;

        /// <summary>
        /// Set by Root and read by the getter and the Set methods, so Root must run before them.
        /// GetFlashSaleID on a card with no data throws a null reference.
        /// </summary>
        private MysteryItemInUsedData m_Data;

        [SerializeField]
        private CountDownTimer m_CountDownTimer;
        [SerializeField]
        private EventSystem_MysteryStoreMainPage m_MainPage;
        [SerializeField]
        private UISprite m_BackgroundSprite;
        [SerializeField]
        private Transform m_SpecialLevelEffectTf;
        [SerializeField]
        private UILabel[] m_NameLabelAry;
        [SerializeField]
        private Transform m_PicLoadingcircle;
        [SerializeField]
        private UITexture m_DefaultPicTexture;
        [SerializeField]
        private UITexture m_PicTexture;
        [SerializeField]
        private UILabel[] m_InfoLabelAry;
        /// <summary>
        /// 已收集按鈕
        /// </summary>
        [SerializeField]
        private UIButton m_CollectBtn;

        [SerializeField]
        private Transform m_CollectedBtnTf;
        [SerializeField]
        private Transform m_ExpiredBtnTf;

        /// <summary>
        /// 更新時間
        /// </summary>
        [SerializeField]
        private UILabel[] m_RefrshTimeLabelAry;

        [SerializeField]
        private UILabel[] m_ExpiredTimeLabelAry;

        [SerializeField]
        private UITweener[] m_TweenerAry;

        [SerializeField]
        private Transform m_DetailBtnTf;

        /// <summary>
        /// Sprite names for panel types 0 to 3. GetBgSpriteName falls back to BG_0 for any other
        /// type.
        /// </summary>
        private readonly string BG_0 = "MysteryStore_CardBg_04";
        private readonly string BG_1 = "MysteryStore_CardBg_03";
        private readonly string BG_2 = "MysteryStore_CardBg_01";
        private readonly string BG_3 = "MysteryStore_CardBg_02";

        /// <summary>
        /// 使用中道具鍵
        /// </summary>
        public string GetFlashSaleID
        {
            get
            {
                // The menu compares this value to find the card that a reply belongs to.
                return m_Data.sFlashSaleId;
            }
        }
        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="_Data"></param>
        public void Root(MysteryItemInUsedData _Data)
        {
            // The data is stored before InAnimation because InAnimation ends in SetUI, which reads
            // m_Data.
            m_Data = _Data;
            InAnimation();
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clean()
        {
            // Only the downloaded texture is destroyed here. The card's GameObject is left for the
            // owner to destroy.
            if (m_PicTexture != null && m_PicTexture.mainTexture != null)
                Destroy(m_PicTexture.mainTexture);
        }

        /// <summary>
        /// 設定按鈕狀態
        /// </summary>
        public void SetBtnStatus(MysteryItemInUsedData _Data)
        {
            // Redraws only the buttons and times from the passed data. Title, picture and
            // background keep what Root drew, and m_Data is not replaced.
            SetStatus(_Data);
        }

        /// <summary>
        /// 進場動畫
        /// </summary>
        private void InAnimation()
        {
            for (int i = 0; i < m_TweenerAry.Length; i++)
            {
                m_TweenerAry[i].PlayForward();
            }
            SetUI();
        }

        /// <summary>
        /// 設定UI
        /// </summary>
        private void SetUI()
        {
            SetBg();
            SetName();
            SetInfo();
            SetTexture();
            SetStatus();
            SetDetailBtnTf();
        }

        private void SetDetailBtnTf()
        {
            // The detail button shows only when there is a detail URL; an empty string hides it
            // just as null does.
            m_DetailBtnTf.gameObject.SetActive(!string.IsNullOrEmpty(m_Data.sDetailInfoUrl));
        }

        private void SetStatus(MysteryItemInUsedData _Data = null)
        {
            // A passed data object wins over the stored one. This lets a reply or the countdown
            // callback redraw the buttons without replacing m_Data.
            MysteryItemInUsedData iMysteryItemInUsedData = null;
            if (_Data != null)
                iMysteryItemInUsedData = _Data;
            else
                iMysteryItemInUsedData = m_Data;
            // Status strings are matched exactly. "using", any unknown value and null all fall to
            // the last case, which hides every button.
            switch (iMysteryItemInUsedData.sStatus)
            {
                case "collect":
                        // The expiry label is filled from the passed data's expiration time; only
                        // a negative value falls back to m_Data's time.
                        SetExpiredTime(iMysteryItemInUsedData.dExpirationTime);
                        m_CollectBtn.gameObject.SetActive(true);
                        m_CollectedBtnTf.gameObject.SetActive(false);
                    break;

                case "collected":
                        // The countdown runs to the passed data's next collect time, and its end
                        // calls OnCountDownOverCallback.
                        SetRefreshTime(iMysteryItemInUsedData.dNextCollectTime);
                        m_CollectBtn.gameObject.SetActive(false);
                        m_CollectedBtnTf.gameObject.SetActive(true);
                    break;

                case "expire":
                        m_CollectBtn.gameObject.SetActive(false);
                        m_CollectedBtnTf.gameObject.SetActive(false);
                        m_ExpiredBtnTf.gameObject.SetActive(true);
                    break;

                case "using":
                default:
                        m_CollectBtn.gameObject.SetActive(false);
                        m_CollectedBtnTf.gameObject.SetActive(false);
                        m_ExpiredBtnTf.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// 設定Refresh時間
        /// </summary>
        private void SetRefreshTime(double _dTime = -1)
        {
            // A negative argument, including the default -1, falls back to m_Data's next collect
            // time. Zero and above are used as given.
            double iTime = _dTime >= 0 ? _dTime : m_Data.dNextCollectTime;
            m_CountDownTimer.SetCountDownTime(iTime, OnCountDownOverCallback);
            m_CountDownTimer.StartCounting();  
        }

        private void OnCountDownOverCallback()
        {
            MysteryItemInUsedData iMysteryItemInUsedData = new MysteryItemInUsedData();
            iMysteryItemInUsedData.sStatus = "collect";
            // Going through SetBtnStatus with a new object leaves m_Data holding the card's
            // original data.
            SetBtnStatus(iMysteryItemInUsedData);
        }
        /// <summary>
        /// 設定過期時間
        /// </summary>
        private void SetExpiredTime(double _dTime = -1)
        {
            double iTime = _dTime >= 0 ? _dTime : m_Data.dExpirationTime;
            // The time is read as a Unix timestamp and converted to a DateTime by BaseFunc.
            System.DateTime iExpiredDateTime = BaseFunc.ConvertFromUnixTimestamp(iTime);
            for (int i = 0; i < m_ExpiredTimeLabelAry.Length; i++)
            {
                // Each label's current text serves as the format pattern, with the date filling
                // its {0} placeholder. The date shows as a two-digit month, a dot, the day without
                // padding, a comma and a four-digit year.
                string iExpiredTime = iExpiredDateTime.ToString("MM. d, yyyy");
                m_ExpiredTimeLabelAry[i].text = string.Format(m_ExpiredTimeLabelAry[i].text, iExpiredTime);
            }
        }

        /// <summary>
        /// 設定圖片
        /// </summary>
        private void SetTexture()
        {
            m_PicLoadingcircle.gameObject.SetActive(true);
            // The download runs as a coroutine on this card, so Unity stops it if the card is
            // destroyed before the response arrives.
            StartCoroutine(GetTexture(m_Data.sPicUrl));
        }

        private IEnumerator GetTexture(string _sUrl)
        {

            WWW _www = new WWW(_sUrl);

            yield return _www;
            // On an error, only a log line is written. The loading circle stays visible and the
            // default picture stays shown.
            if (_www.error != null)
            {
                Debug.Log("[event] mystery store " + _www.error, Debug.PrintLevel.all);
                yield break;
            }
            // The downloaded texture now belongs to this card and is destroyed in Clean.
            m_PicTexture.mainTexture = _www.texture;
            m_PicLoadingcircle.gameObject.SetActive(false);
            m_DefaultPicTexture.enabled = false;
            m_PicTexture.enabled = true;
        }

        /// <summary>
        /// 設定次標簡述
        /// </summary>
        private void SetInfo()
        {
            for (int i = 0; i < m_InfoLabelAry.Length; i++)
            {
                m_InfoLabelAry[i].text = m_Data.sInfo;
            }
        }

        /// <summary>
        /// 設定名稱
        /// </summary>
        private void SetName()
        {
            for (int i = 0; i < m_NameLabelAry.Length; i++)
            {
                m_NameLabelAry[i].text = m_Data.sTitle;
            }
        }

        /// <summary>
        /// 設定背景
        /// </summary>
        private void SetBg()
        {
            m_BackgroundSprite.spriteName = GetBgSpriteName(m_Data.iPanelType);
            // Only panel type 3 shows the special effect; every other type, unknown ones included,
            // hides it.
            if (m_Data.iPanelType == 3)
            {
                m_SpecialLevelEffectTf.gameObject.SetActive(true);
            }
            else
            {
                m_SpecialLevelEffectTf.gameObject.SetActive(false);
            }
        }

        private string GetBgSpriteName(int _iType)
        {
            switch (_iType)
            {
                case 0:
                    return BG_0;
                case 1:
                    return BG_1;
                case 2:
                    return BG_2;
                case 3:
                    return BG_3;
                default:
                    return BG_0;
            }
        }

        /// <summary>
        /// 點擊詳細按鈕
        /// </summary>
        public void ClickDetailInfoBtn()
        {
            // A click does nothing until a listener is attached. The menu sets both delegates when
            // it creates the card.
            if (OnCliekDetailInfoBtn != null)
                OnCliekDetailInfoBtn(m_Data.sDetailInfoUrl);
        }

        public void ClickCollectBtn()
        {
            // The card is passed along with its data, so a listener can tell which card was
            // clicked.
            if (OnClickCollectBtn != null)
                OnClickCollectBtn(m_Data, this);
        }
    }
}
