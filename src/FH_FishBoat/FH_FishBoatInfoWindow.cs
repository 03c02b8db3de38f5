/*
 * Pop-up that lists what a fishing boat can give. InitSet stores the boat id and pay type, shows
 * the loading screen and sends GET_FISHING_BOAT_INFO. The reply is handled by
 * GetFishBoatInfoCMDCallBack, which fills the VIP text and builds guaranteed, choose-one and rare
 * groups of rows under m_Table through GenerateLabel. SetJson feeds a given JSON through that same
 * callback without a request. NormalContentInit instead shows a fixed content block such as the
 * multi-gift chance text. Both paths finish in show, and OnDestroy marks the window closed so a
 * late reply is dropped.
 */
using System;
using Ark;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FH_FishBoat
{
    public class FH_FishBoatInfoWindow : PopUpMessageBase
    {      
        /// <summary>
        /// Values index m_NormalInfo, so the enum order must match the array order.
        /// </summary>
        public enum ContentType
        {
            MULT_GIFT       
        }

        #region Local class

        private enum State
        {
            IDLE,
            CLOSE
        }

        /// <summary>
        /// Pairs a content block's root object with the localized label that is formatted for it.
        /// </summary>
        [Serializable]
        public class NormalInfo
        {
            public MultLangBehaviour m_MultLang;
            public GameObject m_InfoGObj;
        }
        #endregion


        [SerializeField]
        private UITable m_Table;
        [SerializeField]
        private UIScrollView m_ScrollView;   
        [SerializeField]
        private UILabel m_VipContent;
        [SerializeField]
        private BoxCollider m_VipContentCollider;

        [SerializeField]
        private GameObject m_TitlePrefab;
        [SerializeField]
        private GameObject m_ContentPrefab;
        [SerializeField]
        private GameObject m_MultItem;
        [SerializeField]
        private GameObject m_PrizeTitle;
        [SerializeField]
        private GameObject m_NormalTitle;
        [SerializeField]
        private GameObject m_LoadingScreen;


        [SerializeField]
        private NormalInfo[] m_NormalInfo;
        

        private State m_State = State.IDLE;
        /// <summary>
        /// Set by InitSet before the request is sent; both values go into the request body.
        /// </summary>
        private string m_sBoatID = string.Empty;
        private string m_sPayType = string.Empty;

        public void SetJson(JSON _Js)
        {
            // Passes Ok status and a null connection, so the given JSON is parsed exactly like a
            // server reply.
            GetFishBoatInfoCMDCallBack("FakeJsFishBoat info",ArkClient.ResultStatus.Ok , _Js, string.Empty, null , null);
        }

        public void InitSet(string _sBoatID , string _sPayType)
        {
            m_sBoatID   = _sBoatID;
            m_sPayType  = _sPayType;
            // The loading screen stays up until the show coroutine finishes.
            ShowLoading(true);
            SortPanelDepth();
            StartSound();
            ShowUIRoot(true);
            SendFishBoatInfoCMD();
        }

        public void NormalContentInit(ContentType Type, JSON Data)
        {
            ShowLoading(true);
            m_ScrollView.ResetPosition();
            SortPanelDepth();
            StartSound();
            ShowUIRoot(true);
            // Hides the prize-list parts and shows the plain title for this mode.
            m_MultItem.SetActive(false);
            m_PrizeTitle.SetActive(false);
            m_NormalTitle.SetActive(true);

            // A type without a matching entry only gets the loading-and-layout pass.
            if ((int)Type < m_NormalInfo.Length)
            {
                m_NormalInfo[(int)Type].m_InfoGObj.SetActive(true);
                if (Type == ContentType.MULT_GIFT)
                {
                    if (Data != null && Data.fields.Count > 0)
                    {                     
                        int _iRank = Data.ToInt("top_n");
                        // For example, top_n 3 and top_n_chance 0.25 give 25 and 75, so the label
                        // is formatted with "3", "25" and "75".
                        float _fChance = Data.ToFloat("top_n_chance") * 100;
                        float _fOtherChance = 100 - _fChance;

                        m_NormalInfo[(int)Type].m_MultLang.SetLabelStringFormat("rate", new string[]{ _iRank.ToString(), _fChance.ToString(),_fOtherChance.ToString() });
                    }                    
                }
            }
            
            // show also hides the loading screen opened at the start of this method.
            StartCoroutine(show());
        }

        private void SendFishBoatInfoCMD()
        {
            JSON Json                   = new JSON();
            Json["lang"]                = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            Json["boat_id"]             = m_sBoatID;
            Json["pay_type"]            = m_sPayType;

            NetCnct.Instance.SendCmd(CMD.GET_FISHING_BOAT_INFO, Json, GetFishBoatInfoCMDCallBack);
        }

        private void GetFishBoatInfoCMDCallBack(string arkType,ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            // A reply that arrives after OnDestroy is ignored.
            if (m_State== State.CLOSE)
                return;

            // On a transport failure the error is only logged; the loading screen is left showing.
            if (status != ArkClient.ResultStatus.Ok || arkData == null)
            {
                ArkDebug.LogError("FishBoat Info Data Error : sArkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                return;
            }
            
            JSON Status = arkData.ToJSON("status");
            int id = Status.ToInt("id");            
            string _sMsg = Status.ToString("msg");

            // A nonzero server status id shows a popup with that id and closes the window.
            if (id != 0)
            {
                ShowErrorMsg(id.ToString());
                ClickXButton();
                return;                
            }
            
            // The multi-item block becomes visible only after a successful reply.
            m_MultItem.SetActive(true);

            JSON _JsData = arkData.ToJSON("data");
            string _sInfo = _JsData.ToString("info");
            if (string.IsNullOrEmpty(_sInfo))
            {
                //暫時處理，由於日版沒有這個info，但是介面會等他關閉才讀取到下個protocol，
                // 這會導致介面顯示問題
                if (m_VipContent.gameObject.activeSelf)
                    m_VipContent.gameObject.SetActive(false);
                m_VipContent.text = string.Empty;
            }
            else
            {                
                if (!m_VipContent.gameObject.activeSelf)
                    m_VipContent.gameObject.SetActive(true);
                m_VipContent.text = _sInfo;
            }

            // Keeps the collider's x size and takes the label's pixel height as its y size, so the
            // touch area follows the text length.
            m_VipContentCollider.size = new Vector3(m_VipContentCollider.size.x, m_VipContent.height, m_VipContentCollider.size.y);

            // The three groups are instantiated one after another under the table, which fixes
            // their display order; an empty list adds nothing.
            JSON[] gJsDataAry = _JsData.ToArray<JSON>("guaranteed_win_list");
            JSON[] rJsDataAry = _JsData.ToArray<JSON>("choose_one_win_list");
            JSON[] rarJsDataAry = _JsData.ToArray<JSON>("rare_win_list");
            // 保證獲得
            GenerateLabel(gJsDataAry, LabelType.ENUSRE);
            // 隨機選出一種
            GenerateLabel(rJsDataAry, LabelType.RANDOM);
            // 稀有
            GenerateLabel(rarJsDataAry, LabelType.RARE);

            StartCoroutine(show());
        }

        private void GenerateLabel(JSON[] _JsDataAry, LabelType _Type)
        {
            // A group's title row is created only when the list has entries; its title and icon
            // use the same type.
            if (_JsDataAry.Length > 0)
            {
                GameObject _Title = Instantiate(m_TitlePrefab, m_Table.transform);
                FH_FishBoatInfoItem _titleCtrl = _Title.GetComponent<FH_FishBoatInfoItem>();
                // Resets position and scale after parenting; the table lays the rows out later in
                // show.
                _titleCtrl.transform.localPosition = Vector3.zero;
                _titleCtrl.transform.localScale = Vector3.one;
                _titleCtrl.gameObject.SetActive(true);
                _titleCtrl.SetTitle(_Type);
                _titleCtrl.SetSprite(_Type);

                // 抓取data陣列中的資訊
                for (int j = 0; j < _JsDataAry.Length; j++)
                {
                    // 如果是武器外觀直接做特別處理(道具的title是動態加的，外型自定義一個簡單的title)
                    if (_JsDataAry[j].ToString("named") != "random_weapon_skin")
                    {
                        GameObject _Content = Instantiate(m_ContentPrefab, m_Table.transform);
                        FH_FishBoatInfoItem _ContentCtrl = _Content.GetComponent<FH_FishBoatInfoItem>();
                        _ContentCtrl.transform.localPosition = Vector3.zero;
                        _ContentCtrl.transform.localScale = Vector3.one;
                        _ContentCtrl.gameObject.SetActive(true);
                        // Both amounts are passed so the row can show a range.
                        _ContentCtrl.SetContentText(_JsDataAry[j], _JsDataAry[j].ToDouble("amount_min"), _JsDataAry[j].ToDouble("amount_max"));
                        _ContentCtrl.SetSprite(_Type);
                    }
                    else
                    {
                        GameObject _Content = Instantiate(m_ContentPrefab, m_Table.transform);
                        FH_FishBoatInfoItem _ContentCtrl = _Content.GetComponent<FH_FishBoatInfoItem>();
                        _ContentCtrl.transform.localPosition = Vector3.zero;
                        _ContentCtrl.transform.localScale = Vector3.one;
                        _ContentCtrl.gameObject.SetActive(true);
                        // 這裡和一般有不一樣，武器會直接傳入天數
                        _ContentCtrl.SetWeaponContent(_JsDataAry[j].ToDouble("amount_min"), _JsDataAry[j].ToDouble("amount_max"));
                        _ContentCtrl.SetSprite(_Type);
                    }                    
                }
            }
        }

        /// <summary>
        /// Changes the active state only when it differs.
        /// </summary>
        private void ShowLoading(bool _bActive)
        {
            if (m_LoadingScreen.activeSelf != _bActive)
            {                
                m_LoadingScreen.SetActive(_bActive);
            }
        }
        private void ShowErrorMsg(string _sErrorID = "")
        {            
            // Appends the id to the localized unexpected-error text; for example, id 5 gives that
            // text followed by " 5".
            string _sErrorMsg = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + _sErrorID;           
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sErrorMsg);

        }

        /// <summary>
        /// Waits 0.2 seconds, then repositions the table, scrolls the view back to its start and
        /// hides the loading screen. Every fill path ends here.
        /// </summary>
        IEnumerator show()
        {
            yield return new WaitForSeconds(0.2f);
            m_Table.Reposition();
            m_ScrollView.ResetPosition();
            ShowLoading(false);
        }

        /// <summary>
        /// Marks the window closed for pending replies and stops a running show.
        /// </summary>
        void OnDestroy()
        {
            m_State = State.CLOSE;
            StopAllCoroutines();
        }
    }
}
