/*
 * Holds raw winner JSON and builds the rows only when the list is first shown. CreateJackpotList
 * parses the data, puts the first winner into the fixed top item and instantiates one row per
 * remaining winner, one per frame. Scrolling is turned on only for more than four winners.
 * m_isCreateRankItem stops later Show calls from rebuilding. Clean stops a build, destroys the
 * rows and clears that flag, and SetData must then supply data again because the JSON is dropped
 * once parsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseJackpotWinnerListWindow : MonoBehaviour {

    [SerializeField]
    private UIPanel[] m_PanelAry;

    [SerializeField]
    private Transform m_TempGoTf;

    [SerializeField]
    private Transform m_CreateRoot;

    [SerializeField]
    private UITweener[] m_TweenAry;

    [SerializeField]
    private UIGrid m_Grid;

    [SerializeField]
    private PurchaseJackpotWinnerItem m_No1Item;

    [SerializeField]
    private UIScrollView m_UIScrollView;

    private JSON m_JsData;

    private WinnerData[] m_WinnerDataAry;
    /// <summary>
    /// Set at the start of a build so a Show during the build does not start another.
    /// </summary>
    private bool m_isCreateRankItem = false;
    private Coroutine m_CreateCor;

    /// <summary>
    /// Holds instantiated rows only; the top item is a scene object and is never destroyed here.
    /// </summary>
    private List<PurchaseJackpotWinnerItem> m_PurchaseJackpotWinnerItemList = new List<PurchaseJackpotWinnerItem>();

    /// <summary>
    /// 清除名單用
    /// </summary>
    public void Clean() {
        if (m_CreateCor != null) {
            StopCoroutine(m_CreateCor);
            m_CreateCor = null;
        }
        m_isCreateRankItem = false;
        for (int i = 0; i < m_PurchaseJackpotWinnerItemList.Count; ++i) {
            if (m_PurchaseJackpotWinnerItemList[i] != null) {
                Destroy(m_PurchaseJackpotWinnerItemList[i].gameObject);
            }
        }
        m_PurchaseJackpotWinnerItemList.Clear();
    }

    /// <summary>
    /// 設定用
    /// </summary>
    public void SetData(JSON _JsData) {
        m_JsData = _JsData;
    }

    public void Show(bool _isEnable) {
        // Opening plays every tween forward and starts a build if none has run; closing only
        // reverses the tweens and keeps the rows.
        if(_isEnable) {
            for (int i=0; i< m_TweenAry.Length; ++i) {
                m_TweenAry[i].PlayForward();
            }

            if (m_isCreateRankItem == false) {
                if (m_CreateCor != null) {
                    StopCoroutine(m_CreateCor);
                    m_CreateCor = null;
                }
                m_CreateCor = StartCoroutine(CreateJackpotList());
            }
        } else {
            for (int i = 0; i < m_TweenAry.Length; ++i) {
                m_TweenAry[i].PlayReverse();
            }
        }
    }

    private void ParserData(JSON _JsData) {
        m_WinnerDataAry = null;
        // Missing or empty data, or a missing or empty jackpot_winner_list, leaves m_WinnerDataAry
        // null, so no rows are built.
        if (_JsData == null || _JsData.fields.Count==0 ) {
            return;
        }
        JSON[] _SoltRankAry = _JsData.ToArray<JSON>("jackpot_winner_list");
        if (_SoltRankAry == null || _SoltRankAry.Length == 0) {
            return;
        }
        WinnerData _InfoObj = null;
        m_WinnerDataAry = new WinnerData[_SoltRankAry.Length];
        for (int i = 0; i < _SoltRankAry.Length; i++) {
            _InfoObj = new WinnerData(_SoltRankAry[i]);
            m_WinnerDataAry[i] = _InfoObj;
        }
    }

    IEnumerator CreateJackpotList() {
        WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
        //只生成一次
        if (m_isCreateRankItem == false && m_JsData != null) {
            m_isCreateRankItem = true;
            m_PurchaseJackpotWinnerItemList.Clear();
            ParserData(m_JsData);
            // The JSON is dropped after parsing, so rows come only from data set before the first
            // open.
            m_JsData = null;
            if (m_WinnerDataAry != null && m_WinnerDataAry.Length > 0) {
                for (int i = 0; i < m_WinnerDataAry.Length; ++i) {
                    // The first entry fills the fixed top slot instead of a new row.
                    if (i == 0) {
                        m_No1Item.SetUI(m_WinnerDataAry[0]);
                        continue;
                    }

                    GameObject _Go = Instantiate(m_TempGoTf.gameObject, m_CreateRoot) as GameObject;
                    _Go.transform.localScale = Vector3.one;
                    PurchaseJackpotWinnerItem _Item = _Go.GetComponent<PurchaseJackpotWinnerItem>();
                    _Item.SetUI(m_WinnerDataAry[i]);
                    m_PurchaseJackpotWinnerItemList.Add(_Item);
                    // The grid is repositioned after every row, and the yield spreads
                    // instantiation over frames.
                    m_Grid.Reposition();
                    yield return _Wait;
                }

                // The count includes the top entry: five winners give the top item plus four rows
                // and turn scrolling on.
                if(m_WinnerDataAry.Length > 4) {
                    m_UIScrollView.enabled = true;
                } else {
                    m_UIScrollView.enabled = false;
                }

            }
        }
        yield return _Wait;
    }

    public class WinnerData {
        private string m_sUserID = string.Empty;
        private string m_sName = string.Empty;
        private string m_sCountryKey;
        private double m_dWinValue;
        UserFBPic.ThirdPartyPicInfo m_ThirdPartyPicInfo;

        /// <summary>
        /// A null JSON leaves the ID and name empty and the win value 0. Otherwise values come from
        /// user_id, nickname, win_coin and country, plus third_party_info's id, pic_url and
        /// lowercased type.
        /// </summary>
        public WinnerData(JSON _JsData) {
            if (_JsData == null) {
                return;
            }
            m_sUserID = _JsData.ToString("user_id");
            m_sName = _JsData.ToString("nickname");
            m_dWinValue = _JsData.ToDouble("win_coin");
            m_sCountryKey = _JsData.ToString("country");
            JSON _tpInfo = _JsData.ToJSON("third_party_info");
            m_ThirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo(_tpInfo.ToString("id"), _tpInfo.ToString("pic_url"), _tpInfo.ToString("type").ToLower());
        }
        public string sUserID {
            get {
                return m_sUserID;
            }
        }

        public string sName {
            get {
                // When the player's IP country is CN, the name goes through CnBanWords before it
                // is returned.
                if(UserData.Instance.m_sIPCountry == "CN") {
                    return CnBanWords.Instance.GetCNModifyWords(m_sName);
                } else {
                    return m_sName;
                }
            }
        }
        public string sCountryKey {
            get {
                return m_sCountryKey;
            }
        }
        public double dWinValue {
            get {
                return m_dWinValue;
            }
        }
        public UserFBPic.ThirdPartyPicInfo ThirdPartyPicInfo {
            get {
                return m_ThirdPartyPicInfo;
            }
        }
    }
}
