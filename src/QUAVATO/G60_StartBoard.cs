/*
 * Runs the free-spins start board. ShowStartBoard reads the mystery flag, plays the Monkey King
 * "Enter" Spine animation and fades in the black mask. The Spine "start" event then brings the
 * board into view. The request-done and animation-done notices can arrive in either order, and
 * whichever comes second calls SetCanClick. A click closes the board only after both have arrived,
 * and OnExitAniFinished hides everything and raises Event_ExitAniComplete.
 */
namespace QUAVATO
{
  #region Using

  using System;
  using UnityEngine;
  using DG.Tweening;
  using Spine.Unity;
  using Spine;

  #endregion

  /// <summary>
  /// Freespins Start Board 管理
  /// </summary>
  public class G60_StartBoard : MonoBehaviour
  {
    #region Event
    /// <summary>
    /// 點按鈕後 切換bg結束
    /// </summary>
    public Action Event_Start;
    /// <summary>
    /// Raised by OnExitAniFinished after Hide has run, so listeners see the board already reset.
    /// </summary>
    public Action Event_ExitAniComplete;
    #endregion

    #region 私有_變數

    // 板子
    [SerializeField]
    GameObject m_BoardRoot = null;
    [SerializeField]
    Animator m_BoardAnimator = null;

    [SerializeField]
    SkeletonAnimation m_RedBoardSpine = null;

    [SerializeField]
    BoxCollider m_ClickCloseCollider = null;

    [SerializeField]
    UIPanel m_BlackMaskPanel = null;

    [SerializeField]
    SkeletonAnimation m_MonkeyKing = null;

    /// <summary>
    /// 顯示免費遊戲頁面前的重置事件
    /// </summary>
    [SerializeField]
    UnityEngine.Events.UnityEvent m_ResetEvent = null;

    bool m_IsMystery = false;

    /// <summary>
    /// Both flags must be true before OnClickClose does anything. ShowStartBoard, Hide and a
    /// handled click reset them.
    /// </summary>
    bool m_IsGetRequestOK = false;
    bool m_IsStartAniOK = false;

    /// <summary>
    /// Shared tween id, so Hide can kill any fade still running on the mask.
    /// </summary>
    const string m_BlackMaskTweenAlphaKey = "StartBoard_BlackMaskTweenAlphaKey";

    /// <summary>
    /// Handle kept from PlayBoardBGM so StopBoardBGM can stop that same clip.
    /// </summary>
    AudioSource m_BoardBGM = null;
    #endregion

    #region 私有_Unity函式

    void Awake()
    {
      Init();
    }

    void OnDestroy()
    {
      // Balances the subscription added in Init.
      SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickClose;

      if (m_MonkeyKing.state != null)
      {
        m_MonkeyKing.state.Event -= OnMonkeyKingSpineComplete;
      }

      m_RedBoardSpine = null;
      m_BoardRoot = null;
      m_MonkeyKing = null;
    }
    #endregion

    #region 方法

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
      SlotGDK.Instance.Event_ClickSpGameStartBtn += OnClickClose;

      // Init hides at once, so the board starts shifted off-screen and the mask starts faded.
      Hide();
    }

    #region 函式_遊戲中
    /// <summary>
    /// 顯示Start Board
    /// </summary>
    /// <param name="JsonData"></param>
    public void ShowStartBoard(JSON JsonData)
    {
      // Clears an exit trigger left from an earlier round, so the new board does not leave as soon
      // as it appears.
      m_BoardAnimator.ResetTrigger("exit");

      JSON sg_map = JsonData.ToJSON("sg_map");

      m_IsMystery = false;

      m_IsGetRequestOK = false;
      m_IsStartAniOK = false;

      // If key "12" is missing, the board stays non-mystery because of the reset above.
      if (sg_map.fields.ContainsKey("12"))
      {
        //mystery
        m_IsMystery = sg_map.ToBoolean("12");
      }

      if (m_IsMystery)
      {
        m_BoardAnimator.SetTrigger("mystery");
      }
      else
      {
        m_BoardAnimator.ResetTrigger("mystery");
      }

      PlayMonkeyKingEnter();
      PlayMonkeyAppearAudio();
    }
    /// <summary>
    /// 隱藏
    /// </summary>
    public void Hide()
    {
      m_ResetEvent.Invoke();

      m_IsGetRequestOK = false;
      m_IsStartAniOK = false;
      m_BoardAnimator.enabled = false;
      SetBlackMaskAlpha(0.01f);
      // Moves the board off-screen by 10000 units instead of disabling it, and ShowBoard subtracts
      // the same amount. Each Hide needs one ShowBoard before the next Hide, or the offsets add
      // up.
      m_BoardRoot.transform.localPosition += new Vector3(10000f, 0f);

      if (m_MonkeyKing.state != null)
      {
        // Removes the handler that PlayMonkeyKingEnter adds, so repeated shows do not stack
        // handlers.
        m_MonkeyKing.state.Event -= OnMonkeyKingSpineComplete;
      }
      m_MonkeyKing.gameObject.SetActive(false);

      // Stops a running fade so it cannot overwrite the alpha set above.
      if (DOTween.IsTweening(m_BlackMaskTweenAlphaKey))
      {
        DOTween.Kill(m_BlackMaskTweenAlphaKey);
      }
    }

    private void PlayMonkeyKingEnter()
    {
      // The renderer stays off while the object is activated and the animation is set, so no stale
      // pose is drawn.
      m_MonkeyKing.GetComponent<MeshRenderer>().enabled = false;
      m_MonkeyKing.gameObject.SetActive(true);
      m_MonkeyKing.state.Event += OnMonkeyKingSpineComplete;
      m_MonkeyKing.state.SetAnimation(0, "Enter", false);
      m_MonkeyKing.GetComponent<MeshRenderer>().enabled = true;
      // Fades the mask from 0.01 to 1 over 0.5 seconds.
      DOVirtual.Float(0.01f, 1f, 0.5f, SetBlackMaskAlpha).SetId(m_BlackMaskTweenAlphaKey);

    }

    private void ShowBoard()
    {
      if (!m_BoardRoot.activeSelf)
      {
        m_BoardRoot.SetActive(true);
      }

      // Undoes the offset applied in Hide.
      m_BoardRoot.transform.localPosition -= new Vector3(10000f, 0f);

      m_BoardAnimator.enabled = true;
      m_BoardAnimator.Play("Appear", 0, 0f);

      PlayRedBoardStop();
    }

    private void HideBoard()
    {
      // A 2-second fade out. Hide is not called here; OnExitAniFinished does that.
      DOVirtual.Float(1f, 0.01f, 2f, SetBlackMaskAlpha).SetId(m_BlackMaskTweenAlphaKey);

      m_BoardAnimator.SetTrigger("exit");

      PlayBoardOutAudio();
    }

    private void SetCanClick()
    {
      MainGameHostEx.MonoRef.GetSpecialGameAgent.ShowStartSpecialGameMessage();
    }

    private void PlayRedBoardStop()
    {
    }

    private void PlayRedBoardLoop()
    {
    }

    private void SetBlackMaskAlpha(float a)
    {
      m_BlackMaskPanel.alpha = a;
    }

    #endregion

    #region 事件
    void OnMonkeyKingSpineComplete(TrackEntry trackEntry, Spine.Event e)
    {
      // Only the "start" event brings the board in; other Spine events are ignored.
      if (e.Data.Name == "start")
      {
        ShowBoard();
      }
    }

    /// <summary>
    /// 第三步
    /// 魔法陣出現
    /// 畫面變成黑色紅色背景
    /// </summary>
    public void OnFreeGameBGChangeStart()
    {
      if (Event_Start != null)
      {
        Event_Start();
      }
    }

    /// <summary>
    /// 遊戲按鈕點擊後的處理
    /// </summary>
    public void OnClickClose()
    {
      // Clearing both flags means a second click is ignored until a new show sets them again.
      if (m_IsGetRequestOK && m_IsStartAniOK)
      {
        m_IsGetRequestOK = false;
        m_IsStartAniOK = false;
        StopBoardBGM();
        HideBoard();
      }
    }

    public void OnExitAniFinished()
    {
      Hide();

      if (Event_ExitAniComplete != null)
      {
        Event_ExitAniComplete();
      }
    }

    /// <summary>
    /// 模擬Request接收完畢通知
    /// </summary>
    public void OnGetRequestOK()
    {
      // Example: the request arrives first, so the flag is set but SetCanClick is not called.
      // OnStartAniOK later sees the flag and calls it.
      if (m_IsStartAniOK)
      {
        SetCanClick();
      }

      m_IsGetRequestOK = true;
    }

    /// <summary>
    /// startmessage開啟(動畫呈現完畢通知)
    /// </summary>
    public void OnStartAniOK()
    {
      if (m_IsGetRequestOK)
      {
        SetCanClick();
      }

      m_IsStartAniOK = true;
    }
    #endregion
    #endregion

    #region Board音效

    public void PlayBoardInAudio()
    {
      SlotAudioManager.Instance.PlayOnce("monkey_fg_board_in");
    }
    private void PlayBoardOutAudio()
    {
      SlotAudioManager.Instance.PlayOnce("monkey_fg_board_out");
    }
    public void PlayBoardBGM()
    {
      m_BoardBGM = SlotAudioManager.Instance.PlayOnce("monkey_fg_board_bgm", null, false);
    }
    private void StopBoardBGM()
    {
      // After the handle is cleared, a later stop passes null until PlayBoardBGM runs again.
      SlotAudioManager.Instance.Stop(m_BoardBGM);
      m_BoardBGM = null;
    }
    #endregion

    #region 神獸音效
    private void PlayMonkeyAppearAudio()
    {
      SlotAudioManager.Instance.PlayOnce("monkey_mg_mysterytrigger");
    }
    #endregion
  }
}
