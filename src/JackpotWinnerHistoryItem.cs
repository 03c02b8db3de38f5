/*
 * Renders one row of the jackpot winner history from a JPWinnerHistoryData: player name, an
 * animated coin count, the player's third-party picture, a machine icon and a jackpot-type badge.
 * Init fills every part in one pass and keeps the data for Click, which opens the winner's profile
 * when a friend code is present. The badge choice also moves m_FloatObjTf between two fixed
 * offsets.
 */
using UnityEngine;

public class JackpotWinnerHistoryItem : MonoBehaviour
{
    /// <summary>
    /// Sprite names used for the three badge types.
    /// </summary>
    private const string GRAND = "Bet_GRAND";
    private const string MAJOR = "Bet_MAJOR";
    private const string MINOR = "Bet_MINOR";

    public UILabel m_PlayerNameLabel;
    public UILabel m_JackpotTypeLabel;

    public NumberAnimationCurve m_JackpotCoinAnimation;

    public UserFBPic m_UserFBPic;
    public Transform m_MachineIconRoot;

    public TweenPosition m_CoinTweenPosition;
    public UISprite m_JackpotTypeSprite;

    private MachineIcon_M_Pic m_GameIcon;

    private JPWinnerHistoryData m_Data = null;

    // 窗口偏移量
    private Vector3 UP_V3 = Vector3.zero;
    /// <summary>
    /// Ten units lower, used while a badge is shown. UP_V3, the origin, is used when the badge is
    /// hidden.
    /// </summary>
    private Vector3 DOWN_V3 = new Vector3(0, -10);
    public Transform m_FloatObjTf;



    public void Init(JPWinnerHistoryData _Data)
    {
        // A null entry removes the row instead of leaving an empty one.
        if( _Data == null )
        {
            if( gameObject != null )
            {
                Destroy(gameObject);
            }

            return;
        }

        // Kept for Click. The coin animation runs from 80% of the prize to the full amount, so
        // 1,000,000 counts up from 800,000.
        m_Data = _Data;

        // set name
        MultLang.SetLabel(m_PlayerNameLabel, _Data.sName);
		// set coin
		m_JackpotCoinAnimation.Play( _Data.m_dJPCoin * 0.8, _Data.m_dJPCoin );  
        // set fb pic
        m_UserFBPic.SetUserPic( _Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl, true );
        // load machine icon
        GameObject itemObj = (Instantiate(BundleCtrl.Instance.GetResObject("CouponShareItem_ICON_M_Prefab")) as GameObject);
        m_GameIcon = itemObj.GetComponent<MachineIcon_M_Pic>();
        // set game icon
        itemObj.transform.parent        = m_MachineIconRoot;
        // Icon scale comes from the 1920x1080 entry in GameObjectScaleCtrl and is applied after
        // parenting, so it is relative to m_MachineIconRoot.
        itemObj.transform.localScale    = GameObjectScaleCtrl.GetScaleV3ByScreenSizeType(GameObjectScaleCtrl.ObjectCreateForScreenSizeType.CREATE_FOR_SCREEN_1920x1080);
	    itemObj.transform.localPosition = Vector3.zero;
        
        // init icon
        m_GameIcon.InitUI( DragonCtrl.GetMachineIDIndex(m_Data.m_sMachineID) );

        SetJackpotTypeSprie(_Data.m_Type);
    }

    /// <summary>
    /// 点击头像 打开查看添加好友界面
    /// </summary>
    public void Click()
    {
        // Rows without data or without a friend code ignore clicks.
        if( m_Data == null || string.IsNullOrEmpty(m_Data.m_sFriendCode) )
        {
            return;
        }

        FriendData dData = new FriendData();
        dData.m_sFriendCode = m_Data.m_sFriendCode;

        // 第三个参数为TRUE为好友 ,FALSE为陌生人
        PopUpMessageCtrl.ShowSocialPanelMessage
            ( PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, dData, true );
    }

    /// <summary>
    /// JP类型 SPRITE 设置
    /// </summary>
    private void SetJackpotTypeSprie( JackpotType _Type )
    {
        if( m_JackpotTypeSprite == null )
        {
            return;
        }

        if( _Type == JackpotType.GRAND )
        {
            m_JackpotTypeSprite.spriteName = GRAND;
            FloatObjMoveDown();
        }
        else if( _Type == JackpotType.MAJOR )
        {
            m_JackpotTypeSprite.spriteName = MAJOR;
            FloatObjMoveDown();
        }
        else if( _Type == JackpotType.MINOR )
        {
            m_JackpotTypeSprite.spriteName = MINOR;
            FloatObjMoveDown();
        }
        else
        {
            // Any type other than GRAND, MAJOR or MINOR hides the badge and moves the floating
            // element back to the origin.
            m_JackpotTypeSprite.gameObject.SetActive(false);
            FloatObjMoveUp();
        }

    }

    /// <summary>
    /// 移动UI元素到没有字母的位置
    /// </summary>
    private void FloatObjMoveUp()
    {
        if( m_FloatObjTf != null )
        {
            m_FloatObjTf.localPosition = UP_V3;
        }
    }

    /// <summary>
    /// 移动UI元素到有字母的位置
    /// </summary>
    private void FloatObjMoveDown()
    {
        if( m_FloatObjTf != null )
        {
            m_FloatObjTf.localPosition = DOWN_V3;
        }
    }
}
