/*
 * Fills the room description panel: the screenshot sprite comes from the room type's numeric
 * value, and three labels take localized text for that room.
 */
using UnityEngine;

public class FishHunterEnterUIContent : MonoBehaviour
{
    #region - Var -
    public NGUISpriteChange m_GameScreenShot;
    public UILabel m_ContentLabel_1;
    public UILabel m_ContentLabel_2 ;
    public UILabel m_ContentLabel_3;
    #endregion

    #region - Unity -
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion

    /// <summary>
    /// Only the normal and vip rooms set the text, so other room types change the screenshot but
    /// keep whatever text the labels already show.
    /// </summary>
    public void SetData(FishHunterRoomInfo roomInfo)
    {
        m_GameScreenShot.ChangeSprite((int)roomInfo.m_RoomType);

        switch (roomInfo.m_RoomType)
        {
            case FishHunterRoomInfo.RoomType.normal:
                m_ContentLabel_1.text = MultLang.GetText(Txt.FH_BET_UI_NORMAL_CONTENT_TXT_1);
                m_ContentLabel_2.text = MultLang.GetText(Txt.FH_BET_UI_NORMAL_CONTENT_TXT_2);
                m_ContentLabel_3.text = MultLang.GetText(Txt.FH_BET_UI_NORMAL_CONTENT_TXT_3);
                break;
            case FishHunterRoomInfo.RoomType.vip:
                m_ContentLabel_1.text = MultLang.GetText(Txt.FH_BET_UI_VIP_CONTENT_TXT_1);
                m_ContentLabel_2.text = MultLang.GetText(Txt.FH_BET_UI_VIP_CONTENT_TXT_2);
                m_ContentLabel_3.text = MultLang.GetText(Txt.FH_BET_UI_VIP_CONTENT_TXT_3);
                break;
        }
    }
}
