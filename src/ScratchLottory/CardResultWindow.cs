/*
 * Builds and drives the result panels. CreateOtherWindow (multi-card) or CreateOtherSingleWindow
 * (single-card) instantiates panels by name. StartSet fixes the card total and the finish
 * callback. Each CreateResultItem call appends a row, scrolls the clipped list once past seven
 * rows and adds to the total; after the last card, a one-second coroutine hides the result button
 * and reports the total. SwitchOtherFinish and SwitchOtherNoGain show whichever panels exist, and
 * the button handlers forward to SLCardGameCtrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScratchLottory
{
    public class CardResultWindow : MonoBehaviour
    {
        #region 右上方視窗
        [Header("右上方視窗")]
        public MultLangBehaviour m_MultLanLabel;
        public UISprite m_BarCoverSprite;
        public UILabel m_BarLabel;
        #endregion
        #region 右下方視窗
        [Header("右下方視窗")]
        public UIScrollView m_ScrollView;
        public UIPanel m_ScrollPanel;
        public UIGrid m_Grid;
        public GameObject m_ResultItemGobj;
        public UIPanel m_SoftPanel;
        public GameObject m_LineGobj;
        public float m_fPanelOffset;

        /// <summary>
        /// Defaults to 100 until StartSet sets it; UpdateLabel refuses to run while it is zero
        /// because it divides by it.
        /// </summary>
        private int m_iCardTotalNum = 100;
        private int m_iCardNowNumber = 0;
        /// <summary>
        /// Number of rows the list shows before each new row starts scrolling it.
        /// </summary>
        private int m_iOffsetCardNum = 7;
        /// <summary>
        /// Extra clip height in each direction around a grand-prize row at either end of the list.
        /// </summary>
        private float m_fGrandOffset = 16.0f;
        /// <summary>
        /// One flag per card number from 0 to 100, so card numbers must stay in that range; a flag
        /// that is already set makes CreateResultItem ignore the card.
        /// </summary>
        private bool[] m_bCreateItemAry = new bool[101];
        private bool m_bItemSelect;
        public bool SelectItem { get { return m_bItemSelect; } }

        /// <summary>
        /// UpdateLabel(0, 0) shows "0/N" and an empty bar; it also updates m_OtherResult, so
        /// CreateOtherWindow must run before this. Scrolling stays off until the last row.
        /// </summary>
        public void StartSet(int iBuyNum, Action<double> ResultCallBack = null)
        {
            m_iCardTotalNum = iBuyNum;
            UpdateLabel(0, 0);
            if (ResultCallBack != null) { m_FinishResultCallBack = ResultCallBack; }
            if (m_ScrollView.enabled) { m_ScrollView.enabled = false; }
        }
        /// <summary>
        /// Starting y of the next row; it moves down by one cell height after each row is created.
        /// </summary>
        private float m_fPrizeInitYPos = -300.0f;
        /// <summary>
        /// The clip region is (center x, center y, width, height). For the first card, a grand
        /// prize raises the center by 16 and adds 32 to the height; for the last card, it lowers
        /// the center by 16 instead. Other positions change nothing.
        /// </summary>
        private void GrandPrizeOffset(int iNo)
        {
            if (iNo == 1)
            {
                m_ScrollPanel.baseClipRegion += new Vector4(0.0f, m_fGrandOffset, 0.0f, m_fGrandOffset * 2.0f);
            }
            else if (iNo == m_iCardTotalNum)
            {
                m_ScrollPanel.baseClipRegion += new Vector4(0.0f, m_fGrandOffset * -1.0f, 0.0f, m_fGrandOffset * 2.0f);
            }
        }
        #endregion


        #region 其他視窗
        [Header("其他視窗")]

        private CardOtherResult m_OtherResult;
        /// <summary>
        /// Each of the three panels loads independently; a failed load leaves only that field null.
        /// </summary>
        public void CreateOtherWindow(Transform OtherRoot , String strOtherResult , String strOtherFinish , String strOtherFinishNoGain , Action<Transform> CoinTransCallBack = null)
        {
            GameObject OtherPrefab = CreateGobj(OtherRoot, strOtherResult);
            if(OtherPrefab != null)
            {
                m_OtherResult = OtherPrefab.GetComponent<CardOtherResult>();
                m_OtherResult.StartSet(ResultBtn);
            }
            OtherPrefab = CreateGobj(OtherRoot, strOtherFinish);
            if(OtherPrefab != null)
            {
                m_OtherFinish = OtherPrefab.GetComponent<CardOtherFinish>();
                m_OtherFinish.StartSet(CollectBtn,CoinTransCallBack);
            }
            OtherPrefab = CreateGobj(OtherRoot, strOtherFinishNoGain);
            if(OtherPrefab != null)
            {
                m_OtherNoGain = OtherPrefab.GetComponent<CardOtherNoGain>();
                m_OtherNoGain.StartSet(CollectBtn);
            }
        }
        private double m_dTotalPrize;
        /// <summary>
        /// This requires CreateOtherWindow to have created the result panel, because the field is
        /// used without a check.
        /// </summary>
        public void SwitchOtherResult(bool bActive)
        {
            m_OtherResult.gameObject.SetActive(bActive);
        }
        Coroutine m_SwitchCo;
        /// <summary>
        /// Shows every finish panel that exists. The multi-card one also schedules hiding the
        /// running-total panel after m_fOpenDelay seconds.
        /// </summary>
        public void SwitchOtherFinish(bool bActive)
        {
            if(m_OtherFinish != null)
            {
                m_OtherFinish.gameObject.SetActive(bActive);
                FinishStartSet();
                m_OtherFinish.PlayTweenScale();
                m_SwitchCo = StartCoroutine(SwitchCo());
            }
            if(m_OtherSingleFinish != null)
            {
                m_OtherSingleFinish.gameObject.SetActive(bActive);
                SingleFinishStartSet();
                m_OtherSingleFinish.PlayTweenScale();
            }
        }
        private IEnumerator SwitchCo()
        {
            // Hides the running-total panel once the finish or no-gain panel has had m_fOpenDelay
            // seconds to open.
            yield return new WaitForSeconds(m_fOpenDelay);
            SwitchOtherResult(false);
        }
        
        public float m_fOpenDelay;
        #endregion
        #region 結算視窗
        private CardOtherFinish m_OtherFinish;
        /// <summary>
        /// Both setup methods write the same accumulated m_dTotalPrize into their panel.
        /// </summary>
        public void FinishStartSet()
        {
            m_OtherFinish.UpdateOtherFinish(m_dTotalPrize);
        }
        public void SingleFinishStartSet()
        {
            m_OtherSingleFinish.UpdateOtherFinish(m_dTotalPrize);
        }     
        #endregion



        #region 多卡
        #region 多卡結果視窗
        private CardOtherNoGain m_OtherNoGain;
        /// <summary>
        /// Like SwitchOtherFinish, the multi-card version also schedules hiding the running-total
        /// panel.
        /// </summary>
        public void SwitchOtherNoGain(bool bActive)
        {
            if(m_OtherNoGain != null)
            {
                m_OtherNoGain.gameObject.SetActive(bActive);
                m_OtherNoGain.PlayTweenScale();
                m_SwitchCo = StartCoroutine(SwitchCo());
            }
            if(m_OtherSingleNoGain != null)
            {
                m_OtherSingleNoGain.gameObject.SetActive(bActive);
                m_OtherSingleNoGain.PlayTweenScale();
            }
        }
        #endregion
        #region 完成視窗
        /// <summary>
        /// Moves the divider to y -17. For seven cards or fewer, it moves the soft panel down,
        /// lowers both clip centers by m_fPanelOffset and grows their heights by twice that amount;
        /// otherwise it raises the centers instead. For example, an offset of 20 moves the center
        /// by 20 and adds 40 to the height.
        /// </summary>
        public void ResultToFinish()
        {
            m_bItemSelect = true;
            m_LineGobj.transform.localPosition = new Vector3(m_LineGobj.transform.localPosition.x, -17.0f, m_LineGobj.transform.localPosition.z);
            if (m_iCardTotalNum <= m_iOffsetCardNum)
            {
                m_SoftPanel.transform.localPosition = new Vector3(0.0f, -67.0f, 0.0f);
                m_SoftPanel.baseClipRegion += new Vector4(0.0f, (m_fPanelOffset * -1.0f), 0.0f, m_fPanelOffset * 2.0f);
                m_ScrollPanel.baseClipRegion += new Vector4(0.0f, (m_fPanelOffset * -1.0f), 0.0f, m_fPanelOffset * 2.0f);
            }
            else
            {
                m_SoftPanel.baseClipRegion += new Vector4(0.0f, m_fPanelOffset, 0.0f, m_fPanelOffset * 2.0f);
                m_ScrollPanel.baseClipRegion += new Vector4(0.0f, m_fPanelOffset, 0.0f, m_fPanelOffset * 2.0f);
            }          
        }
        #endregion

        #region 結果處理
        /// <summary>
        /// With 10 cards, for example: card 7 nudges the list by 12, and cards 8, 9 and 10 each
        /// scroll it by one cell. Card 10 also enables scrolling and starts the finish coroutine.
        /// </summary>
        public void CreateResultItem(int iNo, double dPrize , WIN_TYPE eWinType)
        {
            if (!m_bCreateItemAry[iNo])
            {
                if(eWinType == WIN_TYPE.GRAND)
                {
                    GrandPrizeOffset(iNo);
                }
                m_bCreateItemAry[iNo] = true;
                m_iCardNowNumber = iNo;
                if (m_iCardNowNumber > m_iOffsetCardNum)
                {
                    // Raising the panel by one cell while lowering clipOffset by the same amount
                    // keeps the visible window in place and moves the rows up one cell.
                    m_ScrollPanel.clipOffset = new Vector2(m_ScrollPanel.clipOffset.x, m_ScrollPanel.clipOffset.y - m_Grid.cellHeight);
                    m_ScrollPanel.transform.localPosition += new Vector3(0.0f, m_Grid.cellHeight, 0.0f);
                    if (m_iCardNowNumber == m_iCardTotalNum)
                    {
                        m_ScrollView.enabled = true;
                    }
                }
                else if (m_iCardNowNumber == m_iOffsetCardNum && m_iCardTotalNum > m_iOffsetCardNum)
                {
                    m_ScrollPanel.clipOffset = new Vector2(m_ScrollPanel.clipOffset.x, m_ScrollPanel.clipOffset.y - 12.0f);
                    m_ScrollPanel.transform.localPosition += new Vector3(0.0f, 12.0f, 0.0f);
                }
                GameObject ResultItemObj = Instantiate<GameObject>(m_ResultItemGobj);
                ResultItemObj.transform.parent = m_Grid.transform;
                ResultItemObj.transform.localPosition = new Vector3(0.0f, m_fPrizeInitYPos, 0.0f);
                ResultItemObj.transform.localScale = Vector3.one;
                ResultItemObj.GetComponent<CardResultWindowItem>().StartSet(iNo, dPrize, this , eWinType);
                // The prize is added to the total here, before any finish coroutine reads it.
                UpdateLabel(iNo, dPrize);
                ResultItemObj.SetActive(true);
                m_Grid.Reposition();
                // The finish step starts when the card whose number equals the total arrives.
                if (m_iCardNowNumber == m_iCardTotalNum)
                {
                    m_OpenFinishCo = StartCoroutine(FinishCallBack());
                }
                m_fPrizeInitYPos -= m_Grid.cellHeight;
            }
        }

        Coroutine m_OpenFinishCo;
        /// <summary>
        /// Waits one second, hides the first UIButton under the result panel if it is active, then
        /// passes the accumulated total to the callback set in StartSet.
        /// </summary>
        private IEnumerator FinishCallBack()
        {          
            yield return new WaitForSeconds(1.0f);           
            UIButton ResultUIBtn = m_OtherResult.GetComponentInChildren<UIButton>();
            if (ResultUIBtn != null)
            {
                if (ResultUIBtn.gameObject.activeInHierarchy)
                {
                    ResultUIBtn.gameObject.SetActive(false);
                }
            }
            if (m_FinishResultCallBack != null) { m_FinishResultCallBack(m_dTotalPrize); }
        }

        private Action<double> m_FinishResultCallBack;
        #endregion
        #endregion




        
        #region 單卡
        private CardOtherFinish m_OtherSingleFinish;
        private CardOtherNoGain m_OtherSingleNoGain;
        /// <summary>
        /// Single-card counterpart of CreateOtherWindow; both panels send their click to
        /// CollectBtn.
        /// </summary>
        public void CreateOtherSingleWindow(Transform OtherRoot , String strOtherSingleFinish , String strOtherSingleFinishNoGain , Action<Transform> CoinTransCallBack = null)
        {
            GameObject OtherPrefab = CreateGobj(OtherRoot, strOtherSingleFinish);
            if(OtherPrefab != null)
            {
                m_OtherSingleFinish = OtherPrefab.GetComponent<CardOtherFinish>();
                m_OtherSingleFinish.StartSet(CollectBtn,CoinTransCallBack);
            }
            OtherPrefab = CreateGobj(OtherRoot, strOtherSingleFinishNoGain);
            if (OtherPrefab != null)
            {
                m_OtherSingleNoGain = OtherPrefab.GetComponent<CardOtherNoGain>();
                m_OtherSingleNoGain.StartSet(CollectBtn);
            }
        }
        #endregion













        #region 共用
        /// <summary>
        /// Looks in the bundle first and falls back to Resources. On a miss in both, it logs, shows
        /// an error popup and returns null, which each caller checks before use.
        /// </summary>
        private GameObject CreateGobj(Transform Root , String strPrefab)
        {
            GameObject OtherPrefab = null;
            OtherPrefab = BundleCtrl.Instance.GetResObject(strPrefab) as GameObject;
            if (OtherPrefab == null) { OtherPrefab = Resources.Load(strPrefab) as GameObject; }
            if (OtherPrefab != null)
            {
                OtherPrefab = Instantiate(OtherPrefab, Root);
                OtherPrefab.transform.localPosition = Vector3.zero;
                OtherPrefab.transform.localScale = Vector3.one;
                return OtherPrefab;
            }
            else
            {
                Debug.LogError("SL:Load CardInfo Fail!");
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 3, null, CMD.BUY_SL_CARD), true);
                return null;
            }
        }
        /// <summary>
        /// For example, card 3 of 10 with a prize of 50 shows "3/10", fills the bar to 0.3 and adds
        /// 50 to the total shown on the result panel.
        /// </summary>
        public void UpdateLabel(int iNo, double dPrize)
        {
            if (m_iCardTotalNum == 0)
            {
                Debug.LogError("CardResultWindow:Total Card Num is zero!!");
                return;
            }
            m_MultLanLabel.SetLabelString("now_number", iNo + "/" + m_iCardTotalNum);
            m_BarCoverSprite.fillAmount = iNo / (float)m_iCardTotalNum;
            m_dTotalPrize += dPrize;
            m_OtherResult.UpdateOtherResult(m_dTotalPrize);
        }
        /// <summary>
        /// Single mode has no count label or bar, so only the total changes.
        /// </summary>
        public void SingleUpdateLabel(double dPrize)
        {
            m_dTotalPrize += dPrize;
        }
        public Action m_SelectCallBack;
        #endregion

        #region 聲音
        private void PlayResultBtnMusicClip()
        {
            SLCtrl.Instance.AudioManager.PlaySound((int)Sound.Btn5, true);
        }
        
        private void PlayLobbyBGM()
        {
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm4, false, false);
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm3, true, true);
        }
        #endregion


        #region 按鍵
        /// <summary>
        /// Plays the button sound and asks SLCardGameCtrl to show the result.
        /// </summary>
        public void ResultBtn()
        {
            PlayResultBtnMusicClip();
            SLCardGameCtrl.MonoRef.ClickShowResult();
        }
        /// <summary>
        /// Shared by every finish and no-gain panel; it switches the music and then asks
        /// SLCardGameCtrl to collect.
        /// </summary>
        public void CollectBtn()
        {
            PlayLobbyBGM();
            SLCardGameCtrl.MonoRef.ClickCollect();
        }
        #endregion



        #region 釋放
        /// <summary>
        /// Stops a pending switch coroutine and drops the stored callbacks and flags.
        /// </summary>
        private void OnDestroy()
        {
            if (m_SwitchCo != null)
            {
                StopCoroutine(m_SwitchCo);
                m_SwitchCo = null;
            }
            m_bCreateItemAry = null;
            m_SelectCallBack = null;
            m_FinishResultCallBack = null;
        }
        #endregion


    }
}
