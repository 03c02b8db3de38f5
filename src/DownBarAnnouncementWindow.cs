/*
 * Shows the bottom-bar banner carousel. On Start it creates a DownBarAnnouncementCtrl and sends
 * the request, and when OnGetData fires it starts one download coroutine per page. When page 0's
 * image arrives, ShowUI displays it, builds the dot indicator and starts a repeating ShowNext
 * timer. Two UITextures take turns: each step loads the new image into the idle one and tweens it
 * in while the other tweens out. Swipes from SliceControl step the same way, are throttled for 0.2
 * seconds and restart the timer, and pages whose image has not arrived are skipped by stepping
 * back.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// 底下公告
/// </summary>
public class DownBarAnnouncementWindow : MonoBehaviour
{
    /// <summary>
    /// One banner page; m_Texture stays null until it is downloaded or set from a bundle, and
    /// m_sWebURL opens on click when it is not empty.
    /// </summary>
    public class PageData
    {
        public Texture m_Texture;

        public string m_sWebURL = string.Empty;

        public string m_sPicUrl = string.Empty;
    }

    /// <summary>
    /// These names are passed as strings to Invoke, InvokeRepeating and CancelInvoke, so the member
    /// must match the ShowNext method name or the timer calls nothing.
    /// </summary>
    private enum InvokeRepeatFunction
    {
        ShowNext
    }

    /// <summary>
    /// 顯示的容器，用兩個來輪播
    /// </summary>
    [Header("顯示的容器，用兩個來輪播")]
    public UITexture[] m_UITextureAry = new UITexture[2];

    public SliceControl m_SliceCtrl;

    /// <summary>
    /// 輪播橫幅的寬度
    /// </summary>
    [Header("輪播橫幅的寬度")]
    public float m_fWidth = 610f;

    public AnnouncementDotCtrl m_DotCtrl;

    public PageData[] m_PageDataAry;

    public BoxCollider2D m_Collider2D;

    /// <summary>
    /// Start replaces these three with ±m_fWidth, e.g. a width of 610 gives (610,0,0) and
    /// (-610,0,0).
    /// </summary>
    private Vector3 m_RightV3 = new Vector3(370, 0, 0);

    private Vector3 m_ShowV3 = new Vector3(0, 0, 0);

    private Vector3 m_LeftV3 = new Vector3(-370, 0, 0);

    /// <summary>
    /// 滑動後可再滑動的間隔時間
    /// </summary>
    private float m_fSliceEventDelayTime = 0.2f;

    private bool m_isCanSlice = true;

    /// <summary>
    /// Slot in m_UITextureAry that holds the page on screen; it starts at 1 because ShowUI loads
    /// the first page into slot 1.
    /// </summary>
    private int m_iNowUsingUITextureBox = 1;

    private int m_iNowIndex;

    private DownBarAnnouncementCtrl m_Ctrl;

    private void Start()
    {
        m_RightV3 = new Vector3(m_fWidth, 0, 0);
        m_ShowV3 = new Vector3(0, 0, 0);
        m_LeftV3 = new Vector3(-m_fWidth, 0, 0);

        m_Ctrl = new DownBarAnnouncementCtrl();
        // Root is hooked up before the request is sent, so the reply cannot arrive before anything
        // is listening.
        m_Ctrl.OnGetData = Root;
        m_Ctrl.SendGetDownBarAnnounceData();

        m_SliceCtrl.OnEventHappening = OnSlice;
    }

    private void OnDestroy()
    {
        if (m_SliceCtrl != null)
        {
            m_SliceCtrl.OnEventHappening = null;
        }

        if (m_Ctrl != null)
        {
            m_Ctrl.OnGetData = null;
            m_Ctrl = null;
        }
    }

    /// <summary>
    /// 滑動事件
    /// </summary>
    public void OnSlice(SliceControl.SliceType _type, float _fWeight)
    {
        // With fewer than two pages there is nothing to slide to, and a swipe during the delay
        // after the previous one is ignored.
        if (!m_isCanSlice || m_PageDataAry == null || m_PageDataAry.Length < 2) return;

        if (_type == SliceControl.SliceType.RIGHT)
        {
            ShowPrevious();
        }
        else if (_type == SliceControl.SliceType.LEFT)
        {
            ShowNext();
        }

        m_isCanSlice = false;
        // ResetInvoke restarts the auto-advance, so the next automatic step comes a full carousel
        // period after the swipe.
        Invoke("ResetSliceFlag", m_fSliceEventDelayTime);
        ResetInvoke();
    }

    private void ResetSliceFlag()
    {
        m_isCanSlice = true;
    }

    /// <summary>
    /// 重新計時輪播
    /// </summary>
    private void ResetInvoke()
    {
        CancelInvoke(InvokeRepeatFunction.ShowNext.ToString());
        if (m_PageDataAry != null && m_PageDataAry.Length > 1)
        {
            InvokeRepeating(InvokeRepeatFunction.ShowNext.ToString(), m_Ctrl.CarouseTime, m_Ctrl.CarouseTime);
        }
    }

    /// <summary>
    /// 取得資料後下載圖片
    /// </summary>
    private void Root()
    {
        // These are the same PageData objects as in the controller's array, so textures stored by
        // DownloadTexture show through both.
        m_PageDataAry = m_Ctrl.DataAry;
        if (m_PageDataAry == null || m_PageDataAry.Length == 0) return;

        for (int i = 0; i < m_PageDataAry.Length; i++)
        {
            StartCoroutine(DownloadTexture(m_PageDataAry[i]));
        }
    }

    private void NoDownloadRoot()
    {
        m_PageDataAry = m_Ctrl.DataAry;
        ShowUI();
    }

    /// <summary>
    /// 點擊公告
    /// </summary>
    public void ClickAnnouncement()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_DOWNBAR_ACT_BOARD, string.Empty, string.Empty, false);

        // If no data has arrived yet, a click calls the top bar's coin button instead.
        if (m_PageDataAry == null)
        {
            TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
            return;
        }

        if (m_iNowIndex < m_PageDataAry.Length && m_PageDataAry[m_iNowIndex] != null)
        {
            string sWebURL = m_PageDataAry[m_iNowIndex].m_sWebURL;
            if (string.IsNullOrEmpty(sWebURL)) return;

            GameObject popUpObj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
            popUpObj.GetComponentInChildren<NewsWeb>().OpenWebView(sWebURL, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
        }
    }

    private void ShowUI()
    {
        // Shows page m_iNowIndex (0 on the first call) in slot 1, then slides slot 1 in from the
        // right and slot 0 out to the left.
        m_UITextureAry[1].mainTexture = m_PageDataAry[m_iNowIndex].m_Texture;

        if (m_PageDataAry.Length > 1)
        {
            m_DotCtrl.CreatDot(m_PageDataAry.Length);
            SetDotIndex(0);
        }

        int iOutIndex = (m_iNowUsingUITextureBox == 0) ? 1 : 0;
        DoNextAnimation(m_iNowUsingUITextureBox, iOutIndex);

        if (m_PageDataAry.Length > 1)
        {
            InvokeRepeating(InvokeRepeatFunction.ShowNext.ToString(), m_Ctrl.CarouseTime, m_Ctrl.CarouseTime);
        }
    }

    private void SetDotIndex(int _iIndex)
    {
        m_DotCtrl.SetPage(_iIndex);
    }

    /// <summary>
    /// 顯示上一張
    /// </summary>
    private void ShowPrevious()
    {
        // E.g. with 3 pages, index 0 goes to 2; if page 2 has no texture, (2 + 1) % 3 restores 0
        // and nothing moves.
        if (m_iNowIndex == 0)
        {
            m_iNowIndex = m_PageDataAry.Length - 1;
        }
        else
        {
            m_iNowIndex--;
        }

        if (!IsIndexAnnouncementReady(m_iNowIndex))
        {
            m_iNowIndex = (m_iNowIndex + 1) % m_PageDataAry.Length;
            return;
        }

        m_iNowUsingUITextureBox = (m_iNowUsingUITextureBox == 0) ? 1 : 0;
        SetTexture(m_PageDataAry[m_iNowIndex].m_Texture);
        int iOutIndex = (m_iNowUsingUITextureBox == 0) ? 1 : 0;
        DoPreviousanimation(m_iNowUsingUITextureBox, iOutIndex);
        SetDotIndex(m_iNowIndex);
    }

    /// <summary>
    /// 顯示下一張
    /// </summary>
    private void ShowNext()
    {
        if (m_PageDataAry == null || m_PageDataAry.Length <= 0) return;

        // E.g. with 3 pages, index 2 wraps to 0; if page 0 has no texture, (0 - 1 + 3) % 3
        // restores 2 and nothing moves.
        if (m_iNowIndex == m_PageDataAry.Length - 1)
        {
            m_iNowIndex = 0;
        }
        else
        {
            m_iNowIndex++;
        }

        if (!IsIndexAnnouncementReady(m_iNowIndex))
        {
            m_iNowIndex = (m_iNowIndex - 1 + m_PageDataAry.Length) % m_PageDataAry.Length;
            return;
        }

        // The idle slot becomes the current one and receives the new texture before the tweens
        // run.
        m_iNowUsingUITextureBox = (m_iNowUsingUITextureBox == 0) ? 1 : 0;
        SetTexture(m_PageDataAry[m_iNowIndex].m_Texture);
        int iOutIndex = (m_iNowUsingUITextureBox == 0) ? 1 : 0;
        DoNextAnimation(m_iNowUsingUITextureBox, iOutIndex);
        SetDotIndex(m_iNowIndex);
    }

    private void SetTexture(Texture _Texture)
    {
        m_UITextureAry[m_iNowUsingUITextureBox].mainTexture = _Texture;
    }

    /// <summary>
    /// 該張公告的圖片是否已下載完成
    /// </summary>
    private bool IsIndexAnnouncementReady(int _iIndex)
    {
        // Reads the page at m_iNowIndex, which is also the value both callers pass.
        return m_PageDataAry[m_iNowIndex].m_Texture != null;
    }

    private void DoNextAnimation(int _iIn, int _iOut)
    {
        // Going forward, the incoming texture slides from the right edge to the centre and the
        // outgoing one from the centre to the left edge.
        TweenPosition inTP = m_UITextureAry[_iIn].GetComponent<TweenPosition>();
        inTP.from = m_RightV3;
        inTP.to = m_ShowV3;
        inTP.ResetToBeginning();
        inTP.Play();

        TweenPosition outTP = m_UITextureAry[_iOut].GetComponent<TweenPosition>();
        outTP.from = m_ShowV3;
        outTP.to = m_LeftV3;
        outTP.ResetToBeginning();
        outTP.Play();
    }

    private void DoPreviousanimation(int _iIn, int _iOut)
    {
        // The mirror of DoNextAnimation: the incoming texture comes from the left and the outgoing
        // one leaves to the right.
        TweenPosition inTP = m_UITextureAry[_iIn].GetComponent<TweenPosition>();
        inTP.from = m_LeftV3;
        inTP.to = m_ShowV3;
        inTP.ResetToBeginning();
        inTP.Play();

        TweenPosition outTP = m_UITextureAry[_iOut].GetComponent<TweenPosition>();
        outTP.from = m_ShowV3;
        outTP.to = m_RightV3;
        outTP.ResetToBeginning();
        outTP.Play();
    }

    /// <summary>
    /// 下載公告圖片，第一張下載完成後開始顯示
    /// </summary>
    private IEnumerator DownloadTexture(PageData _Data)
    {
        WWW downloadPicer = new WWW(_Data.m_sPicUrl);
        yield return downloadPicer;

        if (downloadPicer.error == null)
        {
            _Data.m_Texture = downloadPicer.texture;
            // PageData does not override Equals, so this compares references with page 0. Only
            // page 0's arrival starts the display, and a page whose download fails keeps a null
            // texture and is skipped.
            if (m_PageDataAry[0].Equals(_Data))
            {
                ShowUI();
            }
        }
    }
}
