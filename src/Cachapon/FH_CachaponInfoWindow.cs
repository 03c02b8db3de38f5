/*
 * Shows a popup with a machine's how-to-play text and its list of reward chances, filled from one
 * server request. InitInfoData stores the machine id and callbacks, records both scroll panels'
 * heights and sends GET_GASHAPON_INFO. The callback writes the info text and spawns one reward row
 * per chance entry. Each row reports its height back through CalculateRewardHeight, and once every
 * row has reported, the reward list is laid out and the how-to-play tab is selected. The Show
 * coroutine sizes the how-to-play area and hides the loading block. Scrolling is turned on for
 * either list only when its content is taller than the panel height captured at init.
 */
using System;
using UnityEngine;
using Ark;
using Items;

namespace Cachapon
{
    public class FH_CachaponInfoWindow : PopUpMessageBase
    {
        // + Variable + Structure ++++++++++++++++++++++++++++++++
        #region +Public Structure

        [Serializable]
        public struct ListObj
        {
            private GameObject RootGobj;
            private UIScrollView ScrollView;
            private UIScrollView ScrollPanel;
            private float fScrollHeight;
        }

        /// <summary>
        /// 切頁用的Type
        /// </summary>
        private enum TagType
        {
            HOWTOPLAY,
            REWARDINFO,
        }

        #endregion

        #region +Serialize Field

        [SerializeField] private ListObj[] m_InfoListAry;

        [SerializeField] private UIScrollView m_InfoScrollView;
        [SerializeField] private UIScrollView m_RewardScrollView;
        /// <summary>
        /// The panel's height is read once in InitInfoData and used as the visible area that
        /// content height is compared against.
        /// </summary>
        [SerializeField] private UIPanel m_InfoScrollPanel;
        [SerializeField] private UIPanel m_RewardScrollPanel;
        [SerializeField] private GameObject m_InfoRootGobj;
        [SerializeField] private GameObject m_RewardRootGobj;
        [SerializeField] private TabButtonManager m_TapBtnMgr;

        [SerializeField] private UILabel m_HowToPlayLabel;
        [SerializeField] private BoxCollider m_HowToPlayCollider;
        [SerializeField] private UITable m_HowToPlayTable;

        [SerializeField] private UITable m_RewardInfoTable;
        [SerializeField] private GameObject m_RewardInfoRoot;
        [SerializeField] private GameObject m_RewardInfoPrefab;

        [SerializeField] private GameObject m_Loading;

        #endregion

        #region +Private Variable

        /// <summary>
        /// Info卷軸高度
        /// </summary>
        private float m_fInfoScrollHeight;

        /// <summary>
        /// Reward卷軸高度
        /// </summary>
        private float m_fRewardScrollHeight;

        /// <summary>
        /// 總獎勵數量
        /// </summary>
        private int m_iTotalRewardNum;

        /// <summary>
        /// 設定的獎項數量
        /// </summary>
        private int m_iSetRewardNum;

        /// <summary>
        /// 獎項Height、
        /// </summary>
        private float m_fRewardHeight;

        private System.Action<SoundIndex> m_SoundPlay;

        private Action m_CloseEvent;

        private string m_sID = string.Empty;
        #endregion

        /// <summary>
        /// Entry point; must run before the request. The panel heights are captured here because
        /// Show and CalculateRewardHeight compare against these stored values rather than reading
        /// the panels again. The "id" field of jsonData becomes the request's machine_id.
        /// </summary>
        public void InitInfoData(JSON jsonData, System.Action<SoundIndex> _SoundPlay, Action _CloseEvent)
        {
            m_sID = jsonData.ToString("id");
            SortPanelDepth();
            ShowLoadingScreenBlock(true);

            m_SoundPlay = _SoundPlay;
            m_CloseEvent = _CloseEvent;

            //先抓一下卷軸的實際高度
            //HowToPlay的卷軸高度
            m_fInfoScrollHeight = m_InfoScrollPanel.height;
            //Reward的卷軸高度
            m_fRewardScrollHeight = m_RewardScrollPanel.height;

            //準備送出CMD
            SendCachaponInfoCMD();
        }

        public void CloseInfoMessage()
        {
            if (m_CloseEvent != null)
            {
                m_CloseEvent();
            }
            ClickXButton();
        }

        #region +CMD

        /// <summary>
        /// The request payload holds the machine id and the device language code in the server's
        /// format, so the returned info text is localized.
        /// </summary>
        private void SendCachaponInfoCMD()
        {
            JSON data = new JSON();
            data["machine_id"] = m_sID;
            data["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            NetCnct.Instance.SendCmd(CMD.GET_GASHAPON_INFO, data, GetCachaponInfoCMDCallBack);
        }

        /// <summary>
        /// Handles the request result. A transport failure and a server-side error both close the
        /// window. Only a status id of 0 goes on to build the contents.
        /// </summary>
        private void GetCachaponInfoCMDCallBack(
            string arkType,
            ArkClient.ResultStatus status,
            JSON arkData,
            string sn,
            ArkConnModule www,
            JSON extraLocalData)
        {
            // 回覆失敗
            if (status != ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                ArkDebug.LogError("GetCachapon Data Error : sArkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                ShowLoadingScreenBlock(false);
                CloseInfoMessage();
                return;
            }

            //否則分析資料
            JSON statusjs = arkData.ToJSON("status");
            // Any non-zero status id is treated as an error. The msg text is read but not shown.
            int waRet = statusjs.ToInt("id");
            string sMsg = statusjs.ToString("msg");

            if (waRet != 0)
            {
                //異常中斷
                string title = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);

                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, title);
                // Logs a CMD_ERROR with a fixed code and empty detail strings, after the generic
                // error popup is shown.
                LogCtrl.Instance.AddErrorLog(
                    ErrorType.CMD_ERROR,
                    189999,
                    "",
                    "");
                CloseInfoMessage();
                return;
            }

            //接收傳來的資料
            JSON data = arkData.ToJSON("data");

            //Info文字
            m_HowToPlayLabel.text = data.ToString("info");

            //獎項內容
            JSON[] jAllRewardList = data.ToArray<JSON>("chance_info");
            // The total is stored before any row is spawned, so CalculateRewardHeight can tell
            // when the last row has reported.
            m_iTotalRewardNum = jAllRewardList.Length;

            for (int i = 0; i < jAllRewardList.Length; i++)
            {
                ItemInfo sRewardInfo = new ItemInfo(jAllRewardList[i].ToString("named"), new ItemInfoDynamic(jAllRewardList[i]));

                FH_CachaponInfoRewardItem tRewardItem = UnityEngine.Object.Instantiate(m_RewardInfoPrefab).GetComponent<FH_CachaponInfoRewardItem>();
                tRewardItem.transform.parent = m_RewardInfoRoot.transform;
                tRewardItem.transform.localPosition = Vector3.zero;
                // Setting transform.parent keeps the world scale, so the local scale is copied
                // back from the prefab to match its authored size.
                tRewardItem.transform.localScale = m_RewardInfoPrefab.transform.localScale;
                tRewardItem.gameObject.SetActive(true);
                // CalculateRewardHeight is handed to each row. The window counts every invocation
                // as one finished row and adds the height it is given.
                tRewardItem.SetRewardItem(sRewardInfo, jAllRewardList[i].ToString("chance"), CalculateRewardHeight);
            }

            // With no rewards, CalculateRewardHeight would never reach the total, so the
            // how-to-play tab is selected here instead.
            if (m_iTotalRewardNum == 0)
            {
                TabButtonPress((int)TagType.HOWTOPLAY);
            }

            //然後打開內頁讀取畫面
            StartCoroutine(Show());
        }

        #endregion

        /// <summary>
        /// Runs once per successful response. The short wait lets the label and table settle before
        /// they are measured.
        /// </summary>
        private System.Collections.IEnumerator Show()
        {
            //稍微Delay一點再打開，不然會出現跳版感
            yield return new WaitForSeconds(0.2f);

            //計算是否要卷軸化
            //howtoplay
            m_HowToPlayCollider.size = new Vector3(m_HowToPlayLabel.width, m_HowToPlayLabel.height, 1);
            // The collider is resized to the label first, so the table repositions and the scroll
            // view resets against the new text size.
            m_HowToPlayTable.Reposition();
            m_InfoScrollView.ResetPosition();

            // For example, a label 900 high in a 600-high panel turns scrolling on. A 400-high
            // label turns it off, so the text stays fixed.
            if (m_HowToPlayLabel.height > m_fInfoScrollHeight)
            {
                m_InfoScrollView.enabled = true;
            }
            else
            {
                m_InfoScrollView.enabled = false;
            }

            ShowLoadingScreenBlock(false);
        }

        #region +TabClickEvent

        /// <summary>
        /// The index matches the TagType values: 0 shows how-to-play and 1 shows rewards. Any other
        /// value only plays the click sound.
        /// </summary>
        public void TabButtonPress(int _iSelectIndex)
        {
            if(m_SoundPlay != null)
            {
                m_SoundPlay.Invoke(SoundIndex.BTN_CLICK);
            }

            switch (_iSelectIndex)
            {
                //HowToPlay
                case (int)TagType.HOWTOPLAY: SwitchToHowPlay(true); break;
                //RewardInfo
                case (int)TagType.REWARDINFO: SwitchToHowPlay(false); break;
            }
        }
        #endregion

        /// <summary>
        /// Adds up row heights as rows report. On the last one it adds the table's top and bottom
        /// padding and decides on scrolling. For example, three rows of 100, 120 and 80 with
        /// padding.y of 10 give 300 + 20 = 320, which is compared with the reward panel height.
        /// </summary>
        private void CalculateRewardHeight(float _fHeight)
        {
            m_iSetRewardNum++;

            m_fRewardHeight += _fHeight;
            if (m_iSetRewardNum == m_iTotalRewardNum)
            {
                m_RewardInfoTable.Reposition();
                m_RewardScrollView.ResetPosition();

                m_fRewardHeight += m_RewardInfoTable.padding.y * 2;
                if(m_fRewardHeight > m_fRewardScrollHeight)
                {
                    m_RewardScrollView.enabled = true;
                }
                else
                {
                    m_RewardScrollView.enabled = false;
                }

                // This switch also runs through TabButtonPress, so the click sound plays as well.
                TabButtonPress((int)TagType.HOWTOPLAY);
            }
        }

        #region +Util


        /// <summary>
        /// 切換顯示文字內容
        /// </summary>
        private void SwitchToHowPlay(bool _bShowPlay)
        {
            // Exactly one of the two roots is active after this call.
            m_InfoRootGobj.SetActive(_bShowPlay);
            m_RewardRootGobj.SetActive(!_bShowPlay);
        }

        /// <summary>
        /// 開關Loading動畫
        /// </summary>
        private void ShowLoading(bool _bActive)
        {
            // SetActive is only called when the wanted state differs from activeInHierarchy.
            if(m_Loading.activeInHierarchy != _bActive)
            {
                m_Loading.SetActive(_bActive);
            }
        }
        #endregion
    }
}
