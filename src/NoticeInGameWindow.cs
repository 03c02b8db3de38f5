/*
 * Fills the tournament notice window's texts from localization keys, according to the VIP level
 * and tournament status it is given. It also routes the enter button to the VIP lobby. OnInitText
 * must run before OnClickEnterBtn; until then the level is -1 and entering only plays a sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoticeInGameWindow : MonoBehaviour
{
    [SerializeField]
    private Text[] m_InfoText;

    private int m_Viplevel = -1;
    /// <summary>
    /// Localization keys by text index: 0 and 1 info lines, 2 upgrade, 3 later, 4 title.
    /// </summary>
    List<string> m_TextContextList = new List<string>();

    private bool _start = true;

    private void OnDestroy()
    {
        m_TextContextList.Clear();
        m_TextContextList = null;
    }

    /// <summary>
    /// 初始化文字
    /// </summary>
    /// <param name="Viplevel">VIP等級</param>
    public void OnInitText(int Viplevel, string Status)
    {
        m_Viplevel = Viplevel;

        InitTextContextList();

        // The title key is always applied, with literal backslash-n sequences turned into line
        // breaks. The other keys from the list are applied only at level 1. m_InfoText must not
        // have more entries than the list.
        for (int i = 0; i < m_InfoText.Length; i++)
        {
            string TempText = m_TextContextList[i].ToString();
            if(TempText == "TOUR_TITLE")
            {
                m_InfoText[i].text = JallaNia.LanguageManager.Instance.GetStaticString(m_TextContextList[i]).Replace("\\n", "\n").ToString();
            }
            else if(m_Viplevel == 1)
            {
                m_InfoText[i].text = JallaNia.LanguageManager.Instance.GetStaticString(m_TextContextList[i]);
            }
        }

        if(m_Viplevel > 1)//如果不是VIP1
        {
            //進行RoomStatus判斷
            if(Status == "Game_Ready")
            {
                m_InfoText[0].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_VIP_READY_Second");
                m_InfoText[1].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_VIP_READY_Third");
            }
            else if(Status == "Gaming")
            {
                m_InfoText[0].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_VIP_START_Second");
                m_InfoText[1].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_VIP_START_Third");
            }

            //VIP 跳升按鈕的文字顯示
            m_InfoText[2].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_UPGRADE_NOW");
            m_InfoText[3].text = JallaNia.LanguageManager.Instance.GetStaticString("NOTICE_LATER");
        }
    }

    /// <summary>
    /// Appends the five keys in the index order that OnInitText reads.
    /// </summary>
    private void InitTextContextList()
    {
            //所有人
        m_TextContextList.Add("NOTICE_NORMAL_INFO_Second");
        m_TextContextList.Add("NOTICE_NORMAL_INFO_Third");
        m_TextContextList.Add("NOTICE_UPGRADE_NOW");
        m_TextContextList.Add("NOTICE_LATER");
        m_TextContextList.Add("TOUR_TITLE");
    }

    public void OnClickExitBtn()
    {
        JallaNia.AudioManager.Instance.PlaySound("lobbyclosew_v01");
        // Moved far off-screen before being deactivated. NoticeInGameManager sets the position
        // again when it reopens the window.
        transform.localPosition = new Vector3(0f, 10000f, 0);
        gameObject.SetActive(false);
    }

    public void OnClickEnterBtn()
    {
        JallaNia.AudioManager.Instance.PlaySound("lobbybutton_v01");
        //跳轉頁面時的判斷
        if (m_Viplevel > 1)
        {
            //FH_VIP
            FH_LobbyInitData info = new FH_LobbyInitData(FishHunterRoomInfo.RoomType.vip, false);
            JallaNia.SceneLoading.instance.OnGoBack(info); //直接進到VIP
        }
        else if(m_Viplevel == 1)
        {
            // Level 1 opens the VIP lobby with the flag set to true and also asks BuyCtrl for an
            // automatic pop-up. Levels above 1 pass false and request no pop-up.
            FH_LobbyInitData info = new FH_LobbyInitData(FishHunterRoomInfo.RoomType.vip, true);
            JallaNia.SceneLoading.instance.OnGoBack(info); //直接進到VIP
            BuyCtrl.Instance.m_bIsFHNeedAutoPopUp = true;
        }
    }
}
