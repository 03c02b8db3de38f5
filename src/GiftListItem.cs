/*
 * Shows one gift row and runs its collect flow. Root stores the gift data and the owning window,
 * fills the picture, flag, names, value, time, message and new tag, and sets the collect button
 * from isCanCollect. A collect click is latched by m_isCanClickCollectBtn and handed to the
 * window. The reply comes back through CollectAction, which swaps the button for a collected or
 * failed label. Two coroutines settle the layout in stages: one reveals the label root after the
 * frame, and the other re-anchors the label groups over about 1.3 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiftListItem : MonoBehaviour
{
    [SerializeField]
    private UserFBPic m_UserFBPic;

    [SerializeField]
    private UISprite m_FlagSprite;

    [SerializeField] private UILabel[] m_SendLabelAry;
    [SerializeField] private UILabel[] m_NameLabelAry;

    [SerializeField] private UILabel[] m_GiftValueLabelAry;
    [SerializeField] private UISprite[] m_CoinSpriteAry;

    [SerializeField] private UILabel[] m_ToYouLabelAry;
    [SerializeField]
    private UILabel m_TimeLabel;

    [SerializeField]
    private UILabel m_MsgLabel;

    [SerializeField]
    private Transform m_NewTagTf;

    [SerializeField]
    private Transform m_CollectBtnObj;

    [SerializeField]
    private Transform m_CollectedLabelObj;

    [SerializeField]
    private Transform m_CollectFailLabelObj;

    [SerializeField]
    private Transform m_LabelRoot;

    private GiftBoxPageWindow m_Window;

    private GiftBoxPageCtrl.GiftBoxData m_Data;

    /// <summary>
    /// Cleared on the first click and not set back by CollectAction, so a row sends at most one
    /// collect request per Root, even when the reply is a failure.
    /// </summary>
    private bool m_isCanClickCollectBtn;

    public GiftBoxPageCtrl.GiftBoxData Data
    {
        get
        {
            return m_Data;
        }
    }

    public void ClickPlayerPic()
    {
        FriendData friendData = new FriendData();
        friendData.m_sFriendCode = m_Data.sUserID;

        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE,
            friendData,
            true);
    }

    public void ClickCollectBtn()
    {
        if (!m_isCanClickCollectBtn)
        {
            return;
        }

        m_isCanClickCollectBtn = false;
        m_Window.CollectItem(m_Data);
    }

    public void CollectAction(GiftBoxPageCtrl.CollectGiftData _CollectData)
    {
        // Any iResult other than 1 counts as a failure. Either way the collect button is hidden,
        // so the row can't be collected again until Root rebuilds it.
        if (_CollectData.iResult == 1)
        {
            Debug.Log("[GiftBox] collect success " + m_Data.sGiftID, Debug.PrintLevel.all);
            m_CollectBtnObj.gameObject.SetActive(false);
            m_CollectedLabelObj.gameObject.SetActive(true);
            PlayFlyCoin();
        }
        else
        {
            Debug.Log("[GiftBox] collect fail " + m_Data.sGiftID, Debug.PrintLevel.all);
            m_CollectBtnObj.gameObject.SetActive(false);
            m_CollectFailLabelObj.gameObject.SetActive(true);
        }
    }

    public void Root(GiftBoxPageCtrl.GiftBoxData _Data, GiftBoxPageWindow _Window)
    {
        m_Data = _Data;
        m_Window = _Window;
        SetPlayerUI();
        SetGiftLabel();
        SetTimeLabel();
        SetMsgLabel();
        SetNewTag();
        SetIsCanCollect();

        StartCoroutine(Anchors());
    }
    /// <summary>
    /// Waits for the end of the current frame before showing m_LabelRoot, so the labels appear only
    /// after the frame in which Root set their text.
    /// </summary>
    IEnumerator Anchors()
    {
        yield return new WaitForEndOfFrame();
        m_LabelRoot.gameObject.SetActive(true);
    }
    private void SetIsCanCollect()
    {
        m_CollectBtnObj.gameObject.SetActive(m_Data.isCanCollect);
        m_CollectedLabelObj.gameObject.SetActive(!m_Data.isCanCollect);
        m_isCanClickCollectBtn = m_Data.isCanCollect;
    }

    private void SetPlayerUI()
    {
        // Only these three types get a user picture; any other type leaves m_UserFBPic as it was.
        if (m_Data.ThirdPartyType == ThirdPartyType.FACEBOOK ||
            m_Data.ThirdPartyType == ThirdPartyType.TWITTER ||
            m_Data.ThirdPartyType == ThirdPartyType.WECHAT)
        {
            m_UserFBPic.SetUserPic(m_Data.sThirdPartyID,
                m_Data.ThirdPartyType,
                m_Data.sPicUrl);
        }

        m_FlagSprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_Data.sCountry);

        for(int i = 0; i < m_NameLabelAry.Length; ++i)
        {
            m_NameLabelAry[i].text = m_Data.sUserName;
        }
    }

    private void SetGiftLabel()
    {
        for(int i = 0; i < m_CoinSpriteAry.Length; ++i)
        {
            m_CoinSpriteAry[i].ResetAnchors();
        }

        for(int i = 0; i < m_GiftValueLabelAry.Length; ++i)
        {
            // N0 formats with group separators and no decimals under the current culture, e.g.
            // 12345.6 becomes "12,346" in an English culture.
            m_GiftValueLabelAry[i].text = m_Data.dGiftValue.ToString("N0");
            m_GiftValueLabelAry[i].ResetAndUpdateAnchors();
        }

        StartCoroutine(ResetUITypesetting());
    }

    /// <summary>
    /// Re-anchors the send labels after one second, then the coin sprites, the value labels and the
    /// to-you labels at 0.1-second steps. Each group updates one step after the group listed before
    /// it, and the pass ends about 1.3 seconds after Root.
    /// </summary>
    private IEnumerator ResetUITypesetting()
    {
        yield return new WaitForSeconds(1f);
        
        for(int i = 0; i < m_SendLabelAry.Length; ++i)
        {
            m_SendLabelAry[i].ResetAndUpdateAnchors();
        }

        yield return new WaitForSeconds(0.1f);
        for(int i = 0; i < m_CoinSpriteAry.Length; ++i)
        {
            m_CoinSpriteAry[i].ResetAndUpdateAnchors();
        }

        yield return new WaitForSeconds(0.1f);
        for(int i = 0; i < m_GiftValueLabelAry.Length; ++i)
        {
            m_GiftValueLabelAry[i].ResetAndUpdateAnchors();
        }

        yield return new WaitForSeconds(0.1f);
        for(int i = 0; i < m_ToYouLabelAry.Length; ++i)
        {
            m_ToYouLabelAry[i].ResetAndUpdateAnchors();
        }
    }

    private void SetTimeLabel()
    {
        DateTime dateTime = BaseFunc.UnixTimeStampToDateTime(m_Data.dTime);
        m_TimeLabel.text = BaseFunc.GetDateString(dateTime, false);
    }

    private void SetMsgLabel()
    {
        m_MsgLabel.text = m_Data.sMsg;
    }

    private void SetNewTag()
    {
        m_NewTagTf.gameObject.SetActive(m_Data.isNewTag);
    }

    private void PlayFlyCoin()
    {
        Vector3 p3 = m_CollectBtnObj.position;
        Vector2 btnWorldPos = new Vector2(p3.x, p3.y);
        // The second start point is the button position moved up 0.03 world units on y; nothing
        // here randomises it.
        Vector2 btnRandomShift = new Vector2(p3.x, p3.y + 0.03f);
        Vector2 flyTargetWorldPos = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.
            GetCoinSymbolTransform().position.x,
            MonoSingleton<TopBarMainRoot>.Instance.
            GetCoinSymbolTransform().position.y);

        // Random.Range with int bounds excludes the upper bound, so 4 to 6 coins fly.
        int m_CoinCount = UnityEngine.Random.Range(4, 7);

        CoinFly.Begin(m_CoinCount,
            btnWorldPos,
            btnRandomShift,
            flyTargetWorldPos,
            null,
            true);
    }
}
