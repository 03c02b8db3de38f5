/*
 * Shows one player's profile in a compact form and a full form. Each form is a separate object
 * with this component; the two are linked through SwitchObject and told apart by IsFull. The
 * compact instance drives the pair: it passes InitPlayer, Close and a downloaded picture on to the
 * full partner, and a click hides one form and shows the other. Each time the full form is
 * enabled, it hides the add-friend button and asks the server for the friendship state; the reply
 * chooses which of the add, remove or invited buttons to show. Add and remove requests go out as
 * network commands whose callbacks only log.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class OceanKing_UIPlayerInfos : MonoBehaviour
{
    public delegate void PlayerInfoOpenAction ();
    public static event PlayerInfoOpenAction OnPlayerInfoOpenEvent;

    public UILabel PlayerName;
    public UILabel Gold;
    public UISprite Bg;

    public UISprite Coin;

    public GameObject DefaultPic;
    public UITexture ThirdPartyPic;
    public UILabel BetLabel;
    public UISprite FlagSp;
    public UILabel LvLabel;

    public GameObject AddFriendBtn;
    public GameObject RemoveFriendBtn;
    public GameObject InvitedFriendBtn;

    public GameObject SwitchObject;

    public UISprite VIPSprite;
    public string[] VIPSpriteName;
    public GameObject VIPDiamondBlingEffect;

    int m_BetNumber;
    public string m_strArkID;
    public bool IsFull;
    /// <summary>
    /// Set only by SetupThirdpartyInfo and read by Open to choose where the profile picture comes
    /// from.
    /// </summary>
    string m_strThirdpartyID = string.Empty;
    string m_strThirdpartyType = string.Empty;
    /// <summary>
    /// Set while a personal-info request is pending, so enabling the panel again does not send a
    /// second request.
    /// </summary>
    bool m_isAskPersonalInfo = false;
    /// <summary>
    /// Stays -1 until a reply carries the field; UpdateAddFriendBtn treats -1 like "not a friend".
    /// </summary>
    private int m_iRelationship = -1;

    public void InitPlayer(int iLv, int iVip, string name, double money, string strContry, string strArkID)
    {
        PlayerName.text = name;

        SetVIPDisplay(iVip);

        UpdateMoney(money);

        SetFlag( strContry );

        LvLabel.text = iLv.ToString();

        m_strArkID = strArkID;

        if (!IsFull)
        {
            // Set before the partner's InitPlayer, so that call takes the full branch and does not
            // call back here.
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>().IsFull = true;
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>().InitPlayer(iLv, iVip, name, money, strContry, strArkID);
            // The full partner points back at this compact object, so its own OnClick returns to
            // the compact view.
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>().SwitchObject = gameObject;
            // The full form starts hidden; only the compact form is visible after init.
            SwitchObject.SetActive(false);
        }
    }

    private void SetVIPDisplay(int iVip)
    {
        // Valid levels are 1 through the array length; for example, level 3 uses VIPSpriteName[2].
        if (iVip > 0 && iVip <= VIPSpriteName.Length)
        {
            VIPSprite.spriteName = VIPSpriteName[iVip - 1];
            // Level 6 also turns on the diamond bling effect; every other valid level turns it
            // off.
            if (iVip == 6)
            {
                VIPDiamondBlingEffect.SetActive(true);
            }
            else
            {
                VIPDiamondBlingEffect.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("[PlayerInfo Error] iVip out of range : " + iVip);
            // An out-of-range level falls back to the first sprite, and the bling effect keeps
            // whatever state it had.
            VIPSprite.spriteName = VIPSpriteName[0];
        }
    }

    public void UpdateMoney(double money)
    {
        Gold.text = ConvertGoldnumber(money);
    }

    private string ConvertGoldnumber(double number)
    {
        // N0 rounds to a whole number and adds group separators for the current culture, so
        // 1234567.8 becomes "1,234,568" where commas are the separator.
        string strnumber = string.Format("{0:N0}", number);
        return strnumber;
    }

    public void Close()
    {
        // Hides the panel and its bet label and resets to the default picture; the compact
        // instance repeats this on its full partner.
        gameObject.SetActive( false );

        if ( null != BetLabel )
        {
            BetLabel.enabled = false;
        }

        if( null != ThirdPartyPic )
        {
            ThirdPartyPic.gameObject.SetActive( false );
        }
        DefaultPic.SetActive(true);

        if (!IsFull)
        {
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>().Close();
        }
    }

    public void Open()
    {
        gameObject.SetActive( true );

        if ( null != BetLabel )
        {   
            BetLabel.enabled = true;
        }

        // The first type puts the stored id into a square picture URL, the second type uses the id
        // itself as the URL, and any other type shows the default picture. If the picture widget
        // is missing or the id is empty, the picture is left as it was.
        if( m_strThirdpartyType == "facebook" )
        {
            if( null != ThirdPartyPic && !string.IsNullOrEmpty( m_strThirdpartyID ) )
            {
                string strPicUrl = "https://graph.facebook.com/" + m_strThirdpartyID + "/picture?type=square&width=128&height=128";
                StartCoroutine( SetupThirdpartyData( strPicUrl ) );
            }
        }
        else if( m_strThirdpartyType == "twitter" )
        {
            if( null != ThirdPartyPic && !string.IsNullOrEmpty( m_strThirdpartyID ) )
            {
                StartCoroutine( SetupThirdpartyData( m_strThirdpartyID ) );
            }
        }
        else
        {
            if( null != ThirdPartyPic )
            {
                ThirdPartyPic.gameObject.SetActive( false );
            }
            DefaultPic.SetActive( true );
        }
    }

    public void SetBetNumber(int number)
    {
        m_BetNumber = number;
        string bet_number_text;

        // This label switches to K from 1,000 up: 2,500 shows "2K" and 1,500,000 shows "1M", while
        // 999 stays "999".
        if (number >= 1000000)
        {
            bet_number_text = (number / 1000000).ToString() + "M";
        }
        else if (number >= 1000 && number < 1000000)
        {
            bet_number_text = (number / 1000).ToString() + "K";
        }
        else
        {
            bet_number_text = number.ToString();
        }

        if ( null != BetLabel )
        {
            BetLabel.text = bet_number_text;
        }
    }

    public int GetBetNumber()
    {
        return m_BetNumber;
    }

    public void SetPlayerCoinUI( bool isPlayer )
    {
        // For the local player, the name is white, the player background is used and the collider
        // is off, so the panel cannot be clicked. Other players get a grey name, the profile
        // background and a clickable panel.
        if( isPlayer == true )
        {

            PlayerName.color = Color.white;

            Bg.spriteName = "UI_Player-bg_01";

            GetComponent<BoxCollider>( ).enabled = false;
        }
        else
        {
            PlayerName.color = Color.gray;

            Bg.spriteName = "UI_Profile-bg_01";

            GetComponent<BoxCollider>( ).enabled = true;
        }
    }

    public void SetFlag( string strContry )
    {
        // The country key is mapped to a flag sprite name by FlagCtrl.
        FlagSp.spriteName =  FlagCtrl.Instance.GetFlagFileNameBykey( strContry );
    }

    /// <summary>
    /// Only stores the type and id; the picture is fetched on the next Open.
    /// </summary>
    public void SetupThirdpartyInfo( string sType, string sID )
    {
        m_strThirdpartyType = sType;
        m_strThirdpartyID = sID;

    }


    private IEnumerator SetupThirdpartyData( string strPicUrl )
    {
        WWW pic = new WWW( strPicUrl );
        yield return pic;

        // On a download error the coroutine stops, and the picture already shown stays.
        if( null != pic.error )
        {
            yield break;
        }

        // The old texture is detached before it is destroyed, so the widget never points at a
        // destroyed texture.
        var oldtexture = ThirdPartyPic.mainTexture;
        ThirdPartyPic.mainTexture = null;
        DestroyImmediate( oldtexture );
        ThirdPartyPic.mainTexture = pic.texture;

        ThirdPartyPic.gameObject.SetActive( true );
        DefaultPic.SetActive( false );

        if( !IsFull )
        {
            // The full partner gets the same texture object, so both forms show the picture from
            // one download.
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>( ).ThirdPartyPic.mainTexture = pic.texture;
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>( ).ThirdPartyPic.gameObject.SetActive( true );
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>( ).DefaultPic.SetActive( false );
        }

        pic.Dispose( );
        pic = null;
    }

    private void GetPersonalInfo( string strTargetID )
    {
        // An empty id, or a request already pending, skips the call.
        if( string.IsNullOrEmpty( strTargetID ) || m_isAskPersonalInfo )
        {
            return;
        }
        // The handler subscribes before the request is sent and removes itself in
        // PersonalInfoCallback, so each reply is handled once.
        ArkSystem_Handler.Instance.GetPersonalInfoCallbackEvent += PersonalInfoCallback;
        ArkSystem_Handler.Instance.GetPersonalInfoRequest( strTargetID );
        m_isAskPersonalInfo = true;
    }

    private void PersonalInfoCallback( JSON data )
    {
        ArkSystem_Handler.Instance.GetPersonalInfoCallbackEvent -= PersonalInfoCallback;

        // If the reply has no relationship field, the previous value is kept, which is -1 on a
        // first request.
        if( data.fields.ContainsKey( "friend_relationship" ) )
        {
            m_iRelationship = data.ToInt( "friend_relationship" );
        }

        UpdateAddFriendBtn( m_iRelationship );

        m_isAskPersonalInfo = false;
    }

    //0=非好友、1=好友、2=被邀請(自己發送給對方的好友邀請)、3=被邀請(對方發送的好友邀請)
    public void UpdateAddFriendBtn( int iRelationship )
    {
        OpenAddFriendBtn( false );
        OpenRemoveFriendBtn( false );
        OpenInvitedFriendBtn( false );

        // All three buttons are hidden first. A self-sent invite (2) still shows the add button,
        // and an invite from the other player (3) shows the disabled invited button.
        if( iRelationship == -1 || iRelationship == 0 || iRelationship == 2 )
        {
            OpenAddFriendBtn( true );
        }
        else if( iRelationship == 1 )
        {
            OpenRemoveFriendBtn( true );
        }
        else if( iRelationship == 3 )
        {
            OpenInvitedFriendBtn( true );
        }
    }

    private void OpenAddFriendBtn( bool bActive )
    {
        // Nothing happens when the button already has the requested state; an actual toggle also
        // re-enables it, which undoes the disabling done by ClickAddFriend.
        if( null != AddFriendBtn && AddFriendBtn.activeSelf != bActive )
        {
            AddFriendBtn.SetActive( bActive );
            AddFriendBtn.GetComponent<UIButton>( ).isEnabled = true;
        }
    }

    private void OpenRemoveFriendBtn( bool bActive )
    {
        if( null != RemoveFriendBtn && RemoveFriendBtn.activeSelf != bActive )
        {
            RemoveFriendBtn.SetActive( bActive );
            RemoveFriendBtn.GetComponent<UIButton>( ).isEnabled = true;
        }
    }

    private void OpenInvitedFriendBtn( bool bActive )
    {
        if( null != InvitedFriendBtn )
        {
            // The invited button is always non-interactive; only its visibility changes.
            InvitedFriendBtn.GetComponent<UIButton>( ).isEnabled = false;
            InvitedFriendBtn.SetActive( bActive );
        }
    }

    public void ClickAddFriend( GameObject btn )
    {
        JSON param = new JSON( );
        param[ "type" ] = 0;                    
        // The request carries type 0 and this profile's id.
        param[ "id_code" ] = m_strArkID;

        NetCnct.Instance.SendCmd( CMD.ADD_FRIEND , param , AddFriendCallback , CmdData.LEVEL.NOMRAL , 0 );
        // The clicked button stays disabled until OpenAddFriendBtn toggles it again.
        btn.GetComponent<UIButton>( ).isEnabled = false;
    }

    public void AddFriendCallback( string sArkType , Ark.ArkClient.ResultStatus status , JSON cmdData , string sSN , Ark.ArkConnModule www , JSON extraLocalData )
    {
        // Only logs the result; the buttons are not refreshed here.
        Debug.Log( "AddFriendCallback( " + sArkType + ", " + status + ", " + cmdData.serialized + ", " + sSN + ") " , Debug.PrintLevel.all );
    }

    public void ClickRemoveFriend( GameObject btn )
    {
        JSON param = new JSON( );
        param[ "type" ] = 0;
        param[ "user_id" ] = UserData.Instance.m_sArkID;
        param[ "friend_id" ] = m_strArkID;
             
        NetCnct.Instance.SendCmd( CMD.DELETE_FRIEND , param , RemoveFriendCallback , CmdData.LEVEL.NOMRAL , 0 );
        btn.GetComponent<UIButton>( ).isEnabled = false;
    }

    public void RemoveFriendCallback( string sArkType , Ark.ArkClient.ResultStatus status , JSON cmdData , string sSN , Ark.ArkConnModule www , JSON extraLocalData )
    {
        Debug.Log( "RemoveFriendCallback( " + sArkType + ", " + status + ", " + cmdData.serialized + ", " + sSN + ") " , Debug.PrintLevel.all );
    }

    //<summary>
    //大頭像點擊 - 小頭像隱藏、大頭像顯示
    //</summary>
    public void OnClick()
    {
        gameObject.SetActive( false );
        SwitchObject.SetActive( true );

        if( !IsFull )
        {
            // The compact form copies its gold text to the full form, because UpdateMoney on one
            // form does not reach the other.
            SwitchObject.GetComponent<OceanKing_UIPlayerInfos>().Gold.text = Gold.text;
        }
    }

    void OnEnable()
    {
        // Only the full form queries the server each time it is enabled, and the add button stays
        // hidden until the reply arrives.
        if( IsFull )
        {
            OpenAddFriendBtn( false );
            GetPersonalInfo( m_strArkID );
            if( null != OnPlayerInfoOpenEvent )
            {
                OnPlayerInfoOpenEvent( );
            }
        }
    }

    public void ResetData()
    {
        PlayerName.text = "-";

        // Reset values are VIP level 1, money 0 (shown as "0"), flag key "00", and dashes for the
        // name and level.
        SetVIPDisplay( 1 );

        UpdateMoney(0);

        SetFlag( "00" );

        LvLabel.text = "-";

        m_strArkID = string.Empty;

        OpenAddFriendBtn( false );
        OpenRemoveFriendBtn( false );
        OpenInvitedFriendBtn( false );
        if( null != ThirdPartyPic )
        {
            ThirdPartyPic.gameObject.SetActive( false );
        }
        DefaultPic.SetActive( true );
    }
}
