using UnityEngine;

public class JackpotHUD : HUDBase
{
    private const int GRAND = 0;
    private const int MAJOR = 1;
    private const int MINOR = 2;

    public UILabel m_CoinLabel; // 彩金的coin
    public Transform m_MachinePicRoot; // 機台圖
    public UILabel m_NickNameLabel; // 得獎人的暱稱
    public UserFBPic m_UserFBPic; // 得獎人的FB頭像

    // 數字跑碼的動畫和曲線
    public NumberAnimationCurve m_NumberAnimationCurve;
    public TweenPosition m_CoinSpriteTweenPosition;

    /// <summary>
    /// HUD隱藏時畫面淡出速度
    /// </summary>
    public int m_fFadeOutRatePerS = 0;

    /// <summary>
    /// HUD滑出時, 畫面停留多久(s)才開始淡出, 若不需停留請設為0
    /// </summary>
    public float m_fFadeOutTime = -1f;

    /// <summary>
    /// 目前Alpha值
    /// </summary>
    private float m_fAlpha = 1.0f;

    /// <summary>
    /// 每次遞減的Alpha值(算法: 負的(每秒暗化速度/myFps))
    /// </summary>
    private float m_fAlphaSpacing = -1f;

    /// <summary>
    /// Hud type . used for pk coin caused jp. 
    /// </summary>
    public NGUISpriteChange m_JackpotTypeSpriteChange;
    public Transform m_FloatObjTf;

    /// <summary>
    /// 機台 icon 的 gameObject
    /// </summary>
    private GameObject machinePicObj;

    /// <summary>
    /// M_Pic 機台 icon 的 class
    /// </summary>
    private MachineIcon_M_Pic m_GameIcon;

    /// <summary>
    /// 客戶端HUD 更改，點擊即關閉各別HUD.
    /// </summary>
    private bool m_isClickToCancle;

    /// <summary>
    /// 接收到jackpot的 hud msg時執行
    /// </summary>
    /// <param name="_HUDMsg">HUD message.</param>
    public override void ReceiveHUDMsg(JSON _HUDMsg)
    {
        // Runs before the try block, so an error while loading the icon prefab is not caught by
        // the handler below.
        Init();
        try
        {
            #region (Double JP 新功能)插入 HUD 過濾條件.. HRC_LAYER_A

            // 在大廳 也在 機台 略過不處理.. 
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                // The pop-up is dropped and closed when the player's machine view is the PK
                // tournament lobby or the arena lobby.
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY
                ||  DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY
                )
                {
                    CloseHUD();
                    return;
                }
            }

            #endregion

            double _won_coin = _HUDMsg.ToDouble("jp_coin");
            // The count-up starts at 90% of the win, e.g. 10000 counts from 9000 to 10000.
            m_NumberAnimationCurve.Play(_won_coin * 0.9, _won_coin);

            // 在延遲 0.4 秒 把圖片 移動到 正確的位置..  接在 Label 右側..
            Invoke("InvokeCoinSpriteToCoinLabel", 0.4f);

            //設定玩家的暱稱
            string _nickname = _HUDMsg.ToString("nickname") != string.Empty ? _HUDMsg.ToString("nickname") : _HUDMsg.ToString("user_id");

            //顯示玩家暱稱 
            MultLang.SetLabel(m_NickNameLabel, _nickname);

            if (m_GameIcon != null)
            {
                m_GameIcon.InitUI(DragonCtrl.GetMachineIDIndex(_HUDMsg.ToString("game_id")));
            }

            JSON json_thirdPartyInfo = _HUDMsg.ToJSON("third_party_info");
            ThirdPartyType _type = ThirdPartyType.GUEST;

            string _pic_url = string.Empty;
            string _type_str = json_thirdPartyInfo.ToString("type");

            // Only twitter, qq and wechat pass an explicit picture URL; facebook and dalverex are
            // given an empty one, and unknown types count as guest.
            if (_type_str == "facebook") { _type = ThirdPartyType.FACEBOOK; }
            else if (_type_str == "twitter") { _type = ThirdPartyType.TWITTER; _pic_url = json_thirdPartyInfo.ToString("pic_url"); }
            else if (_type_str == "guest") { _type = ThirdPartyType.GUEST; }
            else if (_type_str == "qq") { _type = ThirdPartyType.QQ; _pic_url = json_thirdPartyInfo.ToString("pic_url"); }
            else if (_type_str == "wechat") { _type = ThirdPartyType.WECHAT; _pic_url = json_thirdPartyInfo.ToString("pic_url"); }
            else if (_type_str == "dalverex") { _type = ThirdPartyType.DALVEREX; }
            else { _type = ThirdPartyType.GUEST; }

            // 設定玩家圖片	
            m_UserFBPic.SetDefaultPictureVisible(true);
            // The default picture shows first and the user picture stays hidden until it is set.
            m_UserFBPic.SetUserPictureVisible(false);
            m_UserFBPic.SetUserPic(json_thirdPartyInfo.ToString("id")
                , _type
                , _pic_url
                , true
                , false
                , null
               );

            // 需要解析 顯示方式的  hud type
            JackpotType _Type = LobbyMachineJackpotCtrl.ParserJackpotTypeFromString(_HUDMsg.ToString("jp_type").ToUpper());
            SetJackpotType(_Type);
        }
        catch (System.Exception e)
        {
            // Any parse or lookup error is only logged; the fields already set are left as they
            // were.
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Older HUD managers hand over the winner already parsed: it is put back into the message form
    /// ReceiveHUDMsg reads.
    /// </summary>
    public void SetUI(JackpotWinnerHUDData _Data)
    {
        JSON _ThirdParty = new JSON();
        _ThirdParty["type"] = _Data.m_ThirdPartyType.ToString().ToLower();
        _ThirdParty["id"] = _Data.m_sThirdPartyID;
        _ThirdParty["pic_url"] = _Data.m_sThirdPartyPicUrl;

        JSON _Msg = new JSON();
        _Msg["jp_coin"] = _Data.m_dWinScore;
        _Msg["nickname"] = _Data.sName;
        _Msg["user_id"] = _Data.m_sFriendCode;
        _Msg["game_id"] = _Data.m_sMachineName;
        _Msg["jp_type"] = _Data.m_JpType.ToString();
        _Msg["third_party_info"] = _ThirdParty;
        ReceiveHUDMsg(_Msg);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        //機台圖載入
        if (machinePicObj == null)
        {
            // The icon is created once and reused by later messages; if it has no
            // MachineIcon_M_Pic it is not parented and the icon is skipped.
            machinePicObj = Instantiate(BundleCtrl.Instance.GetResObject("CouponShareItem_ICON_M_Prefab")) as GameObject;
            m_GameIcon = machinePicObj.GetComponent<MachineIcon_M_Pic>();
            if (m_GameIcon != null)
            {
                machinePicObj.transform.parent = m_MachinePicRoot;
                machinePicObj.transform.localScale = Vector3.one;
                machinePicObj.transform.localPosition = Vector3.zero;
            }
        }

        m_MultPic.ResetAtlas();
    }

    private void InvokeCoinSpriteToCoinLabel()
    {
        // get Label
        var _NumLabel = m_NumberAnimationCurve.m_ActionLabel;

        // calculate new position.. match the Label Center.. 
        var _targetX = _NumLabel.transform.localPosition.x - _NumLabel.width / 2;

        // apply position and move sprite .. 
        m_CoinSpriteTweenPosition.to = new Vector3(_targetX, -16, 0);
        // The y value of -16 is fixed; only x follows the label width.
        m_CoinSpriteTweenPosition.PlayForward();
    }

    public void OnClick()
    {
        //點擊關閉.
        PlayHUDExitToClose();
    }


    private void SetJackpotType(JackpotType _Type)
    {

        // Some prefabs lack the type sprite, and this check keeps them from throwing.
        if (m_JackpotTypeSpriteChange == null)
        {
            // avoid pk HUD occurs error.. example BNSW
            return;
        }

        // 轉換大 / 中  / 小 / 特殊獎項 圖片
        if (_Type == JackpotType.GRAND)
        {
            // The sprite indexes 0, 1 and 2 must match the order of the sprites set on
            // NGUISpriteChange.
            m_JackpotTypeSpriteChange.ChangeSprite(GRAND);
            SetFloatObjDown();
        }
        else if (_Type == JackpotType.MAJOR)
        {
            m_JackpotTypeSpriteChange.ChangeSprite(MAJOR);
            SetFloatObjDown();
        }
        else if (_Type == JackpotType.MINOR)
        {
            m_JackpotTypeSpriteChange.ChangeSprite(MINOR);
            SetFloatObjDown();
        }
        else
        {
            // Other types hide the type sprite and raise the float object by 13 units to fill the
            // space.
            m_JackpotTypeSpriteChange.gameObject.SetActive(false);
            SetFloatObjUp();
        }
    }

    private Vector3 UP_V3 = new Vector3(0, 13.0f, 0);
    private Vector3 DOWN_V3 = Vector3.zero;

    private void SetFloatObjUp()
    {
        if (m_FloatObjTf != null)
        {
            m_FloatObjTf.localPosition = UP_V3;
        }
    }

    private void SetFloatObjDown()
    {
        if (m_FloatObjTf != null)
        {
            m_FloatObjTf.localPosition = DOWN_V3;
        }
    }
    [SerializeField]
    private SetPicMultLang m_MultPic;
}
