/*
 * Slides a tournament notice panel onto and off the screen when the tournament status changes, and
 * opens the notice window on demand. onSetNotice keeps both the previous and the current status.
 * On a change into Game_Ready or Gaming, it slides in the VIP or normal panel, chosen by the lobby
 * game level read in OnInit, sets the headline and plays a sound. CloseNoticeObj slides the panel
 * back out eight seconds later. OnClickEnterBtn passes the VIP level and the status name to
 * NoticeInGameWindow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NoticeInGameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_NoramlNoticeObj; //非VIP搜尋遊戲中Notice
    [SerializeField]
    private GameObject m_VipNoticeObj; //VIP搜尋遊戲中Notice
    [SerializeField]
    private GameObject m_NotificationInGameWindow;

    [Header("Language Text")]
    [SerializeField]
    private Text m_VIPComeSoonText;
    [SerializeField]
    private Text m_VIPOceanKingText;

    [SerializeField]
    private Text m_NormalComingSoonText;
    [SerializeField]
    private Text m_NormalOceanKingText;

    [SerializeField]
    private Text m_EnterGameText;

    /// <summary>
    /// Set in OnInit to the player's vip_lv plus one, so vip_lv 0 becomes 1; it stays -1 until
    /// then. NoticeInGameWindow branches on this value.
    /// </summary>
    private int m_iViplevel = -1;

    private string m_contest_sn = string.Empty;

    private JallaNia.GameLogic_Lobby.GameLevel m_NowGameLevel;
    private JallaNia.TourStatus LastGameStatus;
    private JallaNia.TourStatus NowGameStatus;

    /// <summary>
    /// Direction of the next slide, where true means slide in. ShowAndCloseNoticeObj flips it after
    /// each move.
    /// </summary>
    private bool m_IsShowNoticeObj; //是否要出來的變數
    private const float m_ShowNoticeObjSpeed = 0.8f;
    /// <summary>
    /// Seconds the notice stays on screen before CloseNoticeObj slides it out.
    /// </summary>
    private const float m_NoticeStayTime = 8f;

    private bool m_IsMoveState = false;

    private void OnInit()
    {
        m_iViplevel = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().vip_lv+1;
        m_NowGameLevel = JallaNia.GameLogic_Lobby.Instance.gameLevel;
        SetNoticeText();
    }

    private void onSetNotice(JSON data)
    {
        // Keeping the previous status lets repeated messages with an unchanged status be ignored,
        // so the notice slides in only once per change.
        LastGameStatus = NowGameStatus;
        NowGameStatus = (JallaNia.TourStatus)data.ToInt("status"); //遊戲狀態

        m_contest_sn = data.ToString("contest_sn");

        switch (NowGameStatus)
        {
            case JallaNia.TourStatus.None:

                break;

            case JallaNia.TourStatus.Wait_Prize:
                break;

            case JallaNia.TourStatus.Game_Ready:
                if(LastGameStatus != NowGameStatus)
                {
                    // Forced to true so this call slides the panel in. The toggle then leaves it
                    // false, so the call eight seconds later slides the panel out.
                    m_IsShowNoticeObj = true;
                    ShowAndCloseNoticeObj();
                    StartCoroutine(CloseNoticeObj());
                    JallaNia.AudioManager.Instance.PlaySound("04_Tournament_start2");
                    m_VIPComeSoonText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_START");
                    m_NormalComingSoonText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_START");
                }
                break;

            case JallaNia.TourStatus.Gaming:
                if(LastGameStatus != NowGameStatus)
                {
                    m_IsShowNoticeObj = true;
                    ShowAndCloseNoticeObj();
                    StartCoroutine(CloseNoticeObj());
                    JallaNia.AudioManager.Instance.PlaySound("04_Tournament_start2");
                    m_VIPComeSoonText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_CONTEST_STARTED");
                    m_NormalComingSoonText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_CONTEST_STARTED");
                }
                break;

            case JallaNia.TourStatus.GameOver:
                break;
        }
    }

    /// <summary>
    /// 顯示動畫文字
    /// </summary>
    private void SetNoticeText()
    {
        //vipNotice
        m_VIPOceanKingText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_TITLE").Replace("\\n", "\n").ToString();
        m_NormalOceanKingText.text = JallaNia.LanguageManager.Instance.GetStaticString("TOUR_TITLE").Replace("\\n", "\n").ToString();
        m_EnterGameText.text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_ENTER_GAME");
    }

    /// <summary>
    /// 螢幕出現Notice 消失Notice
    /// </summary>
    private void ShowAndCloseNoticeObj()
    {
        m_IsMoveState = true;
        float MoveDis;
        if (m_IsShowNoticeObj)
        {
            // x -485 is the shown position and -656 the hidden one. The tween takes 0.8 s with a
            // cubic ease-out.
            MoveDis = -485;
        }
        else
        {
            MoveDis = -656;
        }
        // Only the VIP and normal game levels have a panel here. For any other level nothing
        // moves, though the direction still flips.
        if (m_NowGameLevel == JallaNia.GameLogic_Lobby.GameLevel.vip)
        {
            m_VipNoticeObj.transform.DOLocalMoveX(MoveDis, m_ShowNoticeObjSpeed).SetEase(Ease.OutCubic).OnComplete(()=>
            {
                m_IsMoveState = false;
            });
        }
        else if(m_NowGameLevel == JallaNia.GameLogic_Lobby.GameLevel.normal)
        {
            m_NoramlNoticeObj.transform.DOLocalMoveX(MoveDis, m_ShowNoticeObjSpeed).SetEase(Ease.OutCubic).OnComplete(()=>
            {
                m_IsMoveState = false;
            });
        }
        m_IsShowNoticeObj = !m_IsShowNoticeObj;
    }
    IEnumerator CloseNoticeObj()
    {
        yield return new WaitForSeconds(m_NoticeStayTime);
        ShowAndCloseNoticeObj();
    }

    public void OnClickEnterBtn()
    {
        JallaNia.AudioManager.Instance.PlaySound("lobbybutton_v01");
        m_NotificationInGameWindow.SetActive(true);
        // The status is passed by its enum name, which NoticeInGameWindow compares with Game_Ready
        // and Gaming.
        m_NotificationInGameWindow.GetComponent<NoticeInGameWindow>().OnInitText(m_iViplevel , NowGameStatus.ToString());
        // Sets the window's position each time it opens, since closing the window moves it away.
        m_NotificationInGameWindow.transform.localPosition = new Vector3(0,-23,0);
    }
}
