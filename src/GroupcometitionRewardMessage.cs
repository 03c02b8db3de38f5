/*
 * Shows the per-round group competition result. Root takes a JSON payload, and ParserJsonData
 * fills the leader array plus the player's reward, rank and third-party fields. The Set methods
 * then switch sprites, labels and buttons to one of three layouts: reward, continue or finish. The
 * reward layout leaves the collect button active and the text layouts leave OK active. Both
 * buttons lead to DelayClose, which closes the popup, adds m_dReward to the coin total and asks
 * RewardMessageCtrl for the next reward. The static OnCloseLobbyBGM hook gets true once valid data
 * arrives and false on destroy.
 */
using DG.Tweening;
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 群雄賽 每輪結束 獲獎訊息
/// </summary>
public class GroupcometitionRewardMessage : PopUpMessageBase
{
  public delegate void CloseLobbyBGM(bool _bIsOn);
  /// <summary>
  /// Static hook for the lobby music. Root passes true after a successful parse and OnDestroy
  /// passes false; a null hook is skipped both times.
  /// </summary>
  public static CloseLobbyBGM OnCloseLobbyBGM;

  [Serializable]
  public class GroupSymbol
  {
    public NGUISpriteChange m_GroupSymbol = null;
    public UserFBPic m_FBPic = null;
    public Transform m_ThirdPartyPic = null;
    public Transform m_Particle = null;
    public GameObject m_BallLight = null;

    public void SetSymbol(int _iGroup)
    {
      m_GroupSymbol.ChangeSprite(_iGroup);
    }

    /// <summary>
    /// When _isShow is false the portrait root is hidden and no picture request is made. Otherwise
    /// the ID, type, URL and user ID are passed to UserFBPic as they are.
    /// </summary>
    public void SetThirdPartyPic(bool _isShow, string _sID = null, 
      ThirdPartyType _Type = ThirdPartyType.GUEST, string _sPicUrl = null, string _sUserID = "")
    {
      m_ThirdPartyPic.gameObject.SetActive(_isShow);
      //設大頭照
      if (_isShow)
      {
        m_FBPic.SetUserPic(_sID, _Type, _sPicUrl, true, true, _sUserID);
      }
    }

    public void SetEffectShow(bool _isShow)
    {
      // Null checks let a slot leave out either effect object.
      if (m_Particle != null)
      {
        m_Particle.gameObject.SetActive(_isShow);
      }

      if (m_BallLight != null)
      {
        m_BallLight.SetActive(_isShow);
      }
    }
  }

  /// <summary>
  /// Root picks the layout. REWARD needs a positive reward and rank 1; otherwise the finally_round
  /// flag chooses TEXT_CONTINUE (false) or TEXT_FINISH (true).
  /// </summary>
  enum UiType
  {
    REWARD,
    TEXT_CONTINUE,
    TEXT_FINISH
  }

  /// <summary>
  /// One entry of the JSON leader_group array. The empty-string defaults stay when leader_user_id
  /// or leader_third_party_info is absent from the entry.
  /// </summary>
  private class LeaderGroupData
  {
    public int m_iGroup = -1;
    public double m_dReward = -1;
    public string m_sLeaderUserID = string.Empty;
    public ThirdPartyType m_ThirdPartyType;
    public string m_sThirdPartyID = string.Empty;
    public string m_sThirdPartyPicUrl = string.Empty;
  }

  // UI 
  public GroupSymbol[] m_GroupSymbolAry = null;
  public GameObject m_BalloonGO = null;
  public GameObject m_ChampionshipRewardObj = null;
  public UILabel m_ChampionshipReward = null;
  public UILabel m_UserReward = null;
  public UIButton m_CollectBtn = null;
  public UIButton m_OKBtn = null;
  public GameObject m_CoinFlyBegin = null;
  public GameObject m_WinResult = null;
  public GameObject m_LoseResultContinue = null;
  public GameObject m_LoseResultFinish = null;
  public MultLangBehaviour m_ContributionRankLabel = null;
  public MultLangBehaviour m_LoseResultContinueLabel = null;
  public MultLangBehaviour m_LoseResultFinishLabel = null; 

  public UISprite[] m_FantasticSpriteAry = null;
  public UISprite[] m_ResultSpriteAry = null;

  public MultLangBehaviour m_WinTips = null;
  public MultLangBehaviour m_LoseTips = null;

  public AudioCtrlManager m_AudioManager = null;

  public UIWidgetGrid m_UserRewardUIWidgetGrid = null;
  public UIWidgetGrid m_ChampionshipRewardUIWidgetGrid = null;

  /// <summary>
  /// Replaced on each successful parse. Root reads index 0 for the championship prize, and the
  /// parser fails on an empty leader_group, so a parsed array always has an entry there.
  /// </summary>
  private LeaderGroupData[] m_LeaderDataAry = null;
  //判斷上來的資料是不是結束了 2 不是 3是
  private bool m_isFinallyRound = false;

  /// <summary>
  /// Collect waits this plus 0.5 seconds, 1.5 s in all, before DelayClose runs.
  /// </summary>
  private const float REWARD_ANIMATION_DELAY = 1f;

  /// <summary>
  /// 標頭
  /// not MULT LANG
  /// </summary>
  private string m_sTitle = string.Empty;

  /// <summary>
  /// 個人獎勵
  /// </summary>
  private double m_dReward = -1;
  /// <summary>
  /// 自己的群別 (失敗為-1)
  /// </summary>
  private int m_iMyGroupRank = -1;

  /// <summary>
  /// 自己貢獻榜的排名
  /// </summary>
  private int m_iContributionRank = -1;

  private ThirdPartyType m_MyThirdPartyType;
  private string m_sMyThirdPartyID = string.Empty;
  private string m_sMyThirdPartyPicUrl = string.Empty;


  private void Start()
  {
    SortPanelDepth();
    Register();
  }

  private void OnDestroy()
  {
    // Runs even if Root never parsed data, so every instance sends the false BGM call when it is
    // destroyed.
    Unregister();

    if (OnCloseLobbyBGM != null)
    {
      OnCloseLobbyBGM(false);
    }
  }
  
  private void Register()
  {
  }

  private void Unregister()
  {
  }

  //--------------- INIT FUNC ---------------

  public void Root(JSON _DataJS)
  {
    // A null payload returns before the BGM hook and before any UI change, so the popup keeps its
    // prefab state.
    if (_DataJS == null)
      return;
    //來自群雄賽
    bool isDataOK = ParserJsonData(_DataJS);
    // The parse fails only before any field is set, so this return also leaves the prefab state
    // untouched.
    if (isDataOK == false)
    {
      Debug.LogError(" the GroupcometitionRewardMessage data is Error ");
      return;
    }

    if (OnCloseLobbyBGM != null)
    {
      OnCloseLobbyBGM(true);
    }

    // Music index 0 plays for rank 1 and index 1 for every other rank, including the -1 default.
    if (m_iMyGroupRank == 1)
    {
      m_AudioManager.PlayMusic(0, true, true);
    }
    else
    {
      m_AudioManager.PlayMusic(1, true, true);
    }
    // SetLeaderSymbol returns false without touching any slot when the leader count differs from
    // the slot count. Its result is ignored, so the rest of the setup still runs.
    SetLeaderSymbol(m_LeaderDataAry);
    // Index 0 of leader_group supplies the championship prize shown in the reward layout.
    SetChampionshipReward(m_LeaderDataAry[0].m_dReward);
    SetReward();

    // Example: reward 5000 with rank 1 gives REWARD. Reward 5000 with rank 2 and finally_round
    // false gives TEXT_CONTINUE. Rank 1 with reward 0 also falls through to a text layout.
    UiType isReward = (m_dReward > 0 && m_iMyGroupRank == 1) ? 
      UiType.REWARD : ((m_isFinallyRound == false) ? UiType.TEXT_CONTINUE : UiType.TEXT_FINISH);
    SetUiType(isReward);
  }

  bool ParserJsonData(JSON _DataJS)
  {
    // Returns false only for a null payload or a missing or empty leader_group. The top-level keys
    // after that are read without presence checks.
    if (_DataJS == null)
      return false;

    #region Leader Group
    {//Leader Group
      JSON[] jsAry = _DataJS.ToArray<JSON>("leader_group");
      if (jsAry == null || jsAry.Length <= 0)
        return false;
      // A fresh array sized to the payload replaces any earlier one.
      m_LeaderDataAry = new LeaderGroupData[jsAry.Length];
      for (int i = 0; i < jsAry.Length; i++)
      {
        LeaderGroupData newData = new LeaderGroupData();
        newData.m_iGroup = jsAry[i].ToInt("group");
        newData.m_dReward = jsAry[i].ToDouble("reward");
        // Both third-party keys are optional. Without them the leader keeps empty strings and the
        // default third-party type.
        if (jsAry[i].fields.ContainsKey("leader_user_id"))
        {
          newData.m_sLeaderUserID = jsAry[i].ToString("leader_user_id");
        }
        if (jsAry[i].fields.ContainsKey("leader_third_party_info"))
        {
          JSON jThirdPartyJSon = jsAry[i].ToJSON("leader_third_party_info");
          // BaseFunc fills the three third-party fields through ref.
          BaseFunc.ThirdPartyDataParse(jThirdPartyJSon, ref newData.m_ThirdPartyType, ref newData.m_sThirdPartyID, ref newData.m_sThirdPartyPicUrl);
        }

        m_LeaderDataAry[i] = newData;
      }
    }
    #endregion

    //標題
    m_sTitle = _DataJS.ToString("title");

    //個人獎勵
    m_dReward = _DataJS.ToDouble("reward");
    //是否為最後一輪
    m_isFinallyRound = _DataJS.ToBoolean("finally_round");
    //自己的群別
    m_iMyGroupRank = _DataJS.ToInt("my_group_rank");
    //自己的正義貢獻榜 排名
    m_iContributionRank = _DataJS.ToInt("my_contribution_rank");

    //自己的三方
    JSON jMyThirdPartyJSon = _DataJS.ToJSON("my_third_party_info");
    // Unlike the leader entries, my_third_party_info is read with no ContainsKey check.
    BaseFunc.ThirdPartyDataParse(jMyThirdPartyJSon, ref m_MyThirdPartyType, ref m_sMyThirdPartyID, ref m_sMyThirdPartyPicUrl);

    return true;
  }

  bool SetLeaderSymbol(LeaderGroupData[] _ValueAry)
  {
    // Either array being null leaves every slot as it is.
    if (_ValueAry == null || m_GroupSymbolAry == null)
      return false;

    if (_ValueAry.Length != m_GroupSymbolAry.Length)
      return false;

    for (int i = 0; i < _ValueAry.Length; i++)
    {
      LeaderGroupData newData = _ValueAry[i];
      //設群雄Logo 旁邊背景
      m_GroupSymbolAry[i].SetSymbol(newData.m_iGroup);
      //設標誌
      m_GroupSymbolAry[i].SetThirdPartyPic(true, newData.m_sThirdPartyID, newData.m_ThirdPartyType, newData.m_sThirdPartyPicUrl, newData.m_sLeaderUserID);

      // The slot at index m_iMyGroupRank - 1 also turns on its particle. For example, rank 2
      // lights slot 1, while rank -1 matches no slot. Particles in the other slots are not changed
      // here.
      if (i == m_iMyGroupRank-1)
      {
        if (m_GroupSymbolAry[i].m_Particle != null)
        {
          m_GroupSymbolAry[i].m_Particle.gameObject.SetActive(true);
        }
      }
    }

    return true;
  }

  void SetChampionshipReward(double _dValue)
  {
    // N0 gives group separators and no decimals. For example, 1234567.8 becomes 1,234,568 under an
    // English culture.
    m_ChampionshipReward.text = _dValue.ToString("N0");
  }

  void SetReward()
  {
    m_UserReward.text = m_dReward.ToString("N0");
    m_UserRewardUIWidgetGrid.InitSize();
  }

  /// <summary>
  /// 設定顯示的介面
  /// </summary>
  void SetUiType(UiType _Type)
  {
    //是否為第一名 "觸發特別表現"
    if (m_iMyGroupRank == 1)
    {
      // The sprite swap depends only on rank, not on the layout. Rank 1 shows the fantastic
      // sprites and hides the result sprites; any other rank does the reverse.
      for (int i = 0; i < m_FantasticSpriteAry.Length; i++)
      {
        m_FantasticSpriteAry[i].gameObject.SetActive(true);
      }

      for(int i = 0; i < m_ResultSpriteAry.Length; i++)
      {
        m_ResultSpriteAry[i].gameObject.SetActive(false);
      }
    }
    else
    {
      for (int i = 0; i < m_FantasticSpriteAry.Length; i++)
      {
        m_FantasticSpriteAry[i].gameObject.SetActive(false);
      }

      for (int i = 0; i < m_ResultSpriteAry.Length; i++)
      {
        m_ResultSpriteAry[i].gameObject.SetActive(true);
      }
    }
   
    //氣球
    if (m_BalloonGO != null)
    {
      // The balloon appears only in the REWARD layout. This object, like the championship prize
      // object below, may be left unassigned.
      if (_Type == UiType.REWARD)
      {
        m_BalloonGO.SetActive(true);
      }
      else
      {
        m_BalloonGO.SetActive(false);
      }
    }

    //冠軍獎金
    if (m_ChampionshipRewardObj != null)
    {
      if (_Type == UiType.REWARD)
      {
        m_ChampionshipRewardObj.SetActive(true);
      }
      else
      {
        m_ChampionshipRewardObj.SetActive(false);
      }
    }

    //標題訊息
    {
      // Rank 1 shows the win tips and any other rank shows the lose tips. The chosen label gets
      // the server title as its Tip format argument.
      MultLangBehaviour useMltLangBase = null;
      if (m_iMyGroupRank == 1)
      {
        useMltLangBase = m_WinTips;
        m_WinTips.gameObject.SetActive(true);
        m_LoseTips.gameObject.SetActive(false);
      }
      else
      {
        useMltLangBase = m_LoseTips;
        m_WinTips.gameObject.SetActive(false);
        m_LoseTips.gameObject.SetActive(true);
      }
      useMltLangBase.SetLabelStringFormat("Tip", new string[] { m_sTitle });
    }

    //獲獎總額
    if (_Type == UiType.REWARD)
    {
      //贏
      m_WinResult.SetActive(true);
      // Winning shows only the win result block. The two lose blocks are hidden so that a reused
      // popup cannot show them together.
      m_LoseResultContinue.SetActive(false);
      m_LoseResultFinish.SetActive(false);

      //我的獎金獲獎金額
      m_UserReward.text = m_dReward.ToString("N0");

      //貢獻榜
      if (m_iContributionRank <= 0)
      {
        // A rank of zero or below, including the -1 default, hides the contribution label.
        // Otherwise rank 7, for example, is shown as "# 7".
        m_ContributionRankLabel.gameObject.SetActive(false);
      }
      else
      {
        m_ContributionRankLabel.gameObject.SetActive(true);
        string sRank = string.Empty;
        sRank = "# " + m_iContributionRank.ToString();
        if (m_ContributionRankLabel != null)
        {
          m_ContributionRankLabel.SetLabelStringFormat("Contribution", new string[] { sRank });
        }
      }

      // The reward layout ends with the collect button. Both text layouts end with OK instead.
      m_OKBtn.gameObject.SetActive(false);
      m_CollectBtn.gameObject.SetActive(true);
    }
    else if (_Type == UiType.TEXT_CONTINUE)
    {
      //輸但還可以玩
      m_WinResult.SetActive(false);
      m_LoseResultContinue.SetActive(true);
      m_LoseResultFinish.SetActive(false);

      // g starts as the plain number. With English active, ranks 1 to 3 become ordinals such as
      // "2nd"; other values such as 4 or -1 stay as digits.
      string g = m_iMyGroupRank.ToString();
      MultLang.LangType type = MultLang.NowLangType;
      if (type == MultLang.LangType.en)
      {
        if (m_iMyGroupRank == 1)
          g = "1st";
        else if (m_iMyGroupRank == 2)
          g = "2nd";
        else if (m_iMyGroupRank == 3)
          g = "3rd";
      }

      m_LoseResultContinueLabel.SetLabelStringFormat("LoseContinue", new string[] { g });
      m_OKBtn.gameObject.SetActive(true);
      m_CollectBtn.gameObject.SetActive(false);
    }
    else if (_Type == UiType.TEXT_FINISH)
    {
      m_WinResult.SetActive(false);
      m_LoseResultContinue.SetActive(false);
      m_LoseResultFinish.SetActive(true);

      // Same ordinal mapping as the continue branch, here fed to the LoseFinish format.
      string g = m_iMyGroupRank.ToString();
      MultLang.LangType type = MultLang.NowLangType;
      if (type == MultLang.LangType.en)
      {
        if (m_iMyGroupRank == 1)
          g = "1st";
        else if (m_iMyGroupRank == 2)
          g = "2nd";
        else if (m_iMyGroupRank == 3)
          g = "3rd";
      }

      m_LoseResultFinishLabel.SetLabelStringFormat("LoseFinish", new string[] { g });
      m_OKBtn.gameObject.SetActive(true);
      m_CollectBtn.gameObject.SetActive(false);
    }
  }

  //--------------- BUTTON EVENT FUNC ---------------

  /// <summary>
  /// Get Reward button Event func
  /// </summary>
  public void Collect()
  {
    //收完getReward Button Canot Active Btn
    m_CollectBtn.isEnabled = false;

    //Coin Fly
    PlayCoinFly();

    // Delay 時間要比 Play Coin Fly 顯示時間短
    StartCoroutine(DelayClose(REWARD_ANIMATION_DELAY + 0.5f));
  }

  /// <summary>
  /// OK button Event
  /// </summary>
  public void Confirm()
  {
    // Disabling OK keeps repeated taps from starting more DelayClose runs, each of which would add
    // m_dReward again. This path also credits m_dReward in the text layouts.
    m_OKBtn.isEnabled = false;
    StartCoroutine(DelayClose(0));
  }


  /// <summary>
  /// 收下獎金的動畫
  /// </summary>
  /// <param name="_fDelay"></param>
  IEnumerator DelayClose(float _fDelay)
  {
    // A zero delay still yields, so the close happens on a later frame.
    yield return new WaitForSeconds(_fDelay);

    // The popup is closed first, and the credit and next-reward request still run in this same
    // resume.
    ClickCancelButton();


    //加獲得的金額
    UserData.Instance.m_dCoinNum += m_dReward;
    // The local coin total is raised first, then the top bar is refreshed with the new value.
    TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);

    //顯示下一個獎勵訊息
    RewardMessageCtrl.Instance.ShowNextReward();
  }

  //--------------- MESSAGE EVENT FUNC ---------------

  public void PlayCoinFly()
  {
    Debug.Log("PlayCoinFly", Debug.PrintLevel.all);

    // Without a start object no coins fly, but Collect still closes the popup and credits the
    // reward.
    if (m_CoinFlyBegin == null)
    {
      return;
    }

    Vector2 beginVector = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);

    // The middle point sits 0.03 world units above the start, and the end point is the top bar's
    // coin symbol.
    Vector2 CoinMiddleVector = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);

    Vector2 finalVector = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);

    // DragonCtrl derives the number of flying coins from the reward amount.
    CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_dReward), beginVector, CoinMiddleVector, finalVector);
  }
}
