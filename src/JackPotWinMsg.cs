/*
 * Shows the jackpot win popup. InitUI reads the server JSON, updates the player's coin total, and
 * stores the prize amount, jackpot type and coupon data. It then starts three coroutines that run
 * side by side: one times the UI sequence, one the music, and one the staged showing of scene
 * objects. When is_from_mini_game is false, each of the three first spends 5.3 seconds on an
 * intro: the UI root is hidden and intro sound 0 plays. The continue click fills in the amount,
 * flies coins toward the top bar, then schedules the coin update at 1.3 s and the close at 2 s.
 * OnDestroy adds the prize to the top bar if that has not happened yet, then hands control to the
 * static callback or, failing that, to a machine host.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 如果從固定 JACKPOT 玩法進來
/// 會送 is_from_mini_game 為 true
/// </summary>
public class JackPotWinMsg : PopUpMessageBase
{
	public GameObject m_CoinObj;
	public UISprite m_CoinSP;

	public NumberAnimation m_WinAmountLabel;

	public JackpotLangActive m_JackpotLangActive;

	public UIButton m_ContinueBtn;
    public GameObject m_CoinFlyBegin;

    /// <summary>
    /// Handled in step with m_fObjActiveTimeAry by ActiveObjCoroutine, which loops over the length
    /// of that time array, so this array needs at least as many entries.
    /// </summary>
    public GameObject[] m_ObjActiveAry = new GameObject[4];
    /// <summary>
    /// Index 0 is the wait before the title and amount appear (non-INGOT types only), index 1 the
    /// wait before the Wealth_up animation, and index 2 the wait before Wealth_idle.
    /// </summary>
    public float[] m_fTimeAry = new float[4];
    /// <summary>
    /// Index 0 is the gap between the first and second jackpot tracks; index 1 follows the second
    /// track and, in RICH_LOBBY, comes before the optional third track.
    /// </summary>
    public float[] m_fMusicTimeAry = new float[2];
    /// <summary>
    /// The delays are cumulative, because each wait starts after the previous object was handled.
    /// </summary>
    public float[] m_fObjActiveTimeAry = new float[4];

    public GameObject m_IngotsUI;
    public GameObject m_CoinSpring;
    public GameObject m_ScrollLight;
    public GameObject m_RolledScroll;

    public Animation m_GodAni;
    public Animation m_GodAni2;
    public Animation m_ScrollAni;
    public Animation m_ScrollAni2;

    public ParticleSystem m_ScreenParticleStar;
    /// <summary>
    /// These are hidden in Start; after UICoroutine finishes, each one gets its own
    /// RandomMoveParticle loop.
    /// </summary>
    public ParticleSystem[] m_ParticleStarAry = new ParticleSystem[3];

    public AudioCtrlManager m_AudioCtrlManager;
    public AudioCtrlManager m_AudioCtrlManager2;
    public AudioCtrlManager m_AudioCtrlManager3;
    public AudioCtrlManager m_AudioCtrlManager4;

    public Transform m_MoneyGod3DObjTf;
    public Transform m_MoneyGodsScrollTf;

    /// <summary>
    /// Keeps MINI until InitUI parses jp_type.
    /// </summary>
    private JackpotType m_Type = JackpotType.MINI;
    /// <summary>
    /// Overwritten by jp_coin in InitUI. The same value is the label's count-up target, the basis
    /// for the flying coin count, and the top bar increment.
    /// </summary>
    private double m_dAddCoin = 12358798560d;

    private string m_sCouponID = string.Empty;
    private string m_sCouponIcon = string.Empty;

    /// <summary>
    /// Set by UpdateCoin, so that OnDestroy adds the prize itself only if the popup closes before
    /// the 1.3 s Invoke has run.
    /// </summary>
    private bool m_isUpdateCoin = false;

    private UserData m_user = UserData.Instance;

    /// <summary>
    /// True only when the server sent a non-empty coupon_icon_url and the player logged in through
    /// Facebook.
    /// </summary>
    private bool m_bCheckToPost = false;

    /// <summary>
    /// When true, all three coroutines skip the 5.3 s intro.
    /// </summary>
    private bool m_isFromJPMiniGame;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();

        for (int i = 0; i < m_ParticleStarAry.Length; i++)
        {
            m_ParticleStarAry[i].gameObject.SetActive(false);
        }
	}

    private void ShowScreenParticleStar()
    {
        m_ScreenParticleStar.gameObject.SetActive(true);
    }

    /// <summary>
    /// A null argument returns before any coroutine starts. If a key is missing, or jp_type matches
    /// no JackpotType name, the exception is logged and every step after the failing one is
    /// skipped, including the coroutines.
    /// </summary>
    public void InitUI(JSON dataJS)
    {
        if (dataJS == null)
        {
            return;
        }

        try
        {
            JSON playerDataJS = dataJS.ToJSON("user_status");

            //更新為最新的玩家金錢數
            m_user.m_dCoinNum = playerDataJS.ToDouble("coin");

            JSON wingJackpotJS = dataJS.ToJSON("jackpot_win");

            m_dAddCoin = wingJackpotJS.ToDouble("jp_coin");
            // The name is upper-cased before parsing, so "jackpot" parses as JACKPOT.
            m_Type = (JackpotType)System.Enum.Parse(typeof(JackpotType), wingJackpotJS.ToString("jp_type").ToUpper());
            m_JackpotLangActive.SetAllInactive();

            m_sCouponID = wingJackpotJS.ToString("coupon_id");

            if (wingJackpotJS.fields.ContainsKey("coupon_icon_url"))
            {
                m_sCouponIcon = wingJackpotJS.ToString("coupon_icon_url");
                Debug.Log("m_sCouponIcon: " + m_sCouponIcon);
                m_bCheckToPost = (UserData.Instance.m_ThirdPartyType == Ark.ArkClient.LoginType.Facebook) && (!string.IsNullOrEmpty(m_sCouponIcon));
            }
            else
            {
                m_sCouponIcon = string.Empty;
                m_bCheckToPost = false;
            }

            // This must be read before the coroutines start, because each of them checks it on its
            // first step.
            m_isFromJPMiniGame = dataJS.ToBoolean("is_from_mini_game");

            StartCoroutine(UICoroutine());
            StartCoroutine(PlayMusicCoroutine());
            StartCoroutine(ActiveObjCoroutine());
        }
        catch (System.Exception _e)
        {
            Debug.LogError(_e.ToString());
        }
    }

    /// <summary>
    /// For INGOT, this hides the 3D god and the god scroll. UICoroutine turns the 3D god back on
    /// before the Wealth_up step.
    /// </summary>
    private void CustomUI(JackpotType _Type)
    {
        if (_Type == JackpotType.INGOT)
        {
            m_MoneyGod3DObjTf.gameObject.SetActive(false);
            m_MoneyGodsScrollTf.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Coming from the mini game, the first delay drops by the skipped 5.3 s intro, so a first
    /// delay of 6.0 s becomes 0.7 s. This changes the field itself.
    /// </summary>
    private IEnumerator ActiveObjCoroutine()
    {
        if (m_isFromJPMiniGame)
        {
            m_fObjActiveTimeAry[0] -= 5.3f;
        }
        for(int i=0;i<m_fObjActiveTimeAry.Length;i++)
        {
            yield return new WaitForSeconds(m_fObjActiveTimeAry[i]);
            // In portrait, objects 0 and 2 are activated. Objects 1 and 3 stay as they are, but
            // every child sprite or texture under them, inactive ones included, is disabled. In
            // landscape, every object is activated.
            if (ScreenCtrl.Instance.IsScreenPortrait)
            {
                if (i == 2 || i == 0)
                {
                    m_ObjActiveAry[i].SetActive(true);
                }
                else if(i == 1)
                {
                    UISprite[] _spArr = m_ObjActiveAry[i].GetComponentsInChildren<UISprite>(true);
                    if(_spArr != null)
                    {
                        for(int j = 0; j < _spArr.Length; j += 1)
                        {
                            _spArr[j].enabled = false;
                        }
                    }
                }
                else if (i == 3)
                {
                    UITexture[] _uTextureArr = m_ObjActiveAry[i].GetComponentsInChildren<UITexture>(true);
                    if (_uTextureArr != null)
                    {
                        for (int j = 0; j < _uTextureArr.Length; j += 1)
                        {
                            _uTextureArr[j].enabled = false;
                        }
                    }
                }
            }
            else
            {
                m_ObjActiveAry[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// The type is checked before the lobby state, so INGOT gets the ingot tracks even in
    /// RICH_LOBBY. Example for INGOT outside the mini game: sound 0 plays at 0 s, ingot_start at
    /// 5.3 s and ingot_loop at 7.019 s.
    /// </summary>
    private IEnumerator PlayMusicCoroutine()
    {
        if(m_Type == JackpotType.INGOT)
        {
            if (!m_isFromJPMiniGame)
            {
                m_AudioCtrlManager.PlaySound(0, true);
                yield return new WaitForSeconds(5.3f);
            }
            m_AudioCtrlManager4.PlayMusic("ingot_start",true,false);
            yield return new WaitForSeconds(1.719f);
            m_AudioCtrlManager4.PlayMusic("ingot_loop",true,true);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
        {
            if (!m_isFromJPMiniGame)
            {
                m_AudioCtrlManager.PlaySound(0, true);
                yield return new WaitForSeconds(5.3f);
            }
            m_AudioCtrlManager.PlayMusic("Jackpot_h1", true, false);
            yield return new WaitForSeconds(m_fMusicTimeAry[0]);
            m_AudioCtrlManager2.PlayMusic("Jackpot_h2", true, true);
            yield return new WaitForSeconds(m_fMusicTimeAry[1]);
            // The third audio manager is optional; without it the RICH_LOBBY sequence ends after
            // the second track.
            if (m_AudioCtrlManager3 != null)
            {
                m_AudioCtrlManager3.PlayMusic("Jackpot_h3", true, true);
            }
        }
        else
        {
            if (!m_isFromJPMiniGame)
            {
                m_AudioCtrlManager.PlaySound(0, true);
                yield return new WaitForSeconds(5.3f);
            }
            m_AudioCtrlManager.PlayMusic("Jackpot_g1",true,false);
            yield return new WaitForSeconds(m_fMusicTimeAry[0]);
            m_AudioCtrlManager2.PlayMusic("Jackpot_g2",true,true);
            yield return new WaitForSeconds(m_fMusicTimeAry[1]);
        }
    }

    /// <summary>
    /// Resets the scene for the reveal: the coin spring and screen stars are hidden while the gods
    /// and the small scroll play their entry animations.
    /// </summary>
    private void PlayFirstAnimation()
    {
        m_CoinSpring.SetActive(false);
        m_ScrollLight.SetActive(true);
        m_RolledScroll.SetActive(true);
        m_ScreenParticleStar.gameObject.SetActive(false);

        m_GodAni.Play("WealthA_coming");
        m_GodAni2.Play("WealthA_coming");
        m_ScrollAni2.Play("Scroll_coming");

        // The ingots UI appears only for a JACKPOT win in RICH_LOBBY.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY && m_Type == JackpotType.JACKPOT)
        {
            m_IngotsUI.SetActive(true);
        }
        else
        {
            m_IngotsUI.SetActive(false);
        }
    }

    /// <summary>
    /// The UI root stays hidden during the intro, so the reveal lines up with the 5.3 s waits in
    /// the other two coroutines.
    /// </summary>
    private IEnumerator UICoroutine()
    {
        if (!m_isFromJPMiniGame)
        {
            m_UIRoot.SetActive(false);
            yield return new WaitForSeconds(5.3f);
            m_UIRoot.SetActive(true);
        }

        PlayFirstAnimation();

		CustomUI(m_Type);

        string _sAnimationName = (m_Type == JackpotType.INGOT) ? "big_scroll_quick_open" : "bigscroll_coming";
        m_ScrollAni.Play(_sAnimationName);

        // For non-INGOT types, stars appear 3.35 s after the scroll starts while the title waits
        // m_fTimeAry[0]. INGOT opens quickly, showing stars and title at once.
        if(m_Type != JackpotType.INGOT)
        {
            Invoke("ShowScreenParticleStar", 3.35f);
            yield return new WaitForSeconds(m_fTimeAry[0]);
        }
        else
        {
            ShowScreenParticleStar();
        }

        Debug.LogError("m_JackpotLangActive " + m_Type);

        m_JackpotLangActive.SetTitle(m_Type);

        m_WinAmountLabel.gameObject.SetActive(true);

		m_WinAmountLabel.SetShouldMult(false);
        // Counts up to the prize over 10 seconds.
        m_WinAmountLabel.SetTargetNumberWithAnumation(10f, m_dAddCoin);

        m_ScrollAni.Stop();
        m_ScrollAni2.Stop();
        m_ScrollAni.Play("bigscroll_idle");
        m_ScrollAni2.Play("Scroll_idle");

        // The coin spring appears only for JACKPOT in the plain LOBBY state.
        if(m_Type == JackpotType.JACKPOT && DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
        {
            m_CoinSpring.SetActive(true);
        }

        yield return new WaitForSeconds(m_fTimeAry[1]);

        // Brings back the 3D god that CustomUI hid for INGOT.
        if(m_Type == JackpotType.INGOT && !m_MoneyGod3DObjTf.gameObject.activeInHierarchy)
        {
            m_MoneyGod3DObjTf.gameObject.SetActive(true);
        }

        m_GodAni.Stop();
        m_GodAni2.Stop();
        Debug.LogError("Play Wealth_up");
        m_GodAni.Play("Wealth_up");
        m_GodAni2.Play("WealthA_up");

        yield return new WaitForSeconds(m_fTimeAry[2]);
        m_GodAni.Stop();
        Debug.LogError("Play Wealth_idle");
        m_GodAni.Play("Wealth_idle");

        for (int i = 0; i < m_ParticleStarAry.Length; i++)
        {
            // Each star jumps to a random local x in [-680, 680] and y in [330, 440], stays
            // visible 1.9 s, then hides for 0 to 1 s.
            StartCoroutine(RandomMoveParticle(i, 1.9f, 0f, 1f, -680f, 680f, 330f, 440f));
        }
	}

    /// <summary>
    /// Loops until the coroutine is stopped, for example when this object is destroyed.
    /// </summary>
    private IEnumerator RandomMoveParticle(int i, float fWaitSecs, float fWaitMin, float fWaitMax, float fxMin, float fxMax, float fyMin, float fyMax)
    {
        while (true)
        {
            m_ParticleStarAry[i].transform.localPosition = new Vector3(Random.Range(fxMin, fxMax), Random.Range(fyMin, fyMax));
            m_ParticleStarAry[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(fWaitSecs);
            m_ParticleStarAry[i].gameObject.SetActive(false);
            yield return new WaitForSeconds(Random.Range(fWaitMin, fWaitMax));
        }
    }

    /// <summary>
    /// Without a coin start object, the popup closes at once, and OnDestroy then adds the coins.
    /// Otherwise the label jumps to the final amount and the button is disabled so the click cannot
    /// repeat.
    /// </summary>
    public void OnGetClick()
    {
        Debug.Log("PlayCoinFly");

        if (m_CoinFlyBegin == null)
        {
            DelayClose();
            return;
        }

        m_WinAmountLabel.SetNowNumber(m_dAddCoin);
        BaseFunc.SetButtonEnble(m_ContinueBtn, false);

		try
		{
			Vector2 _vecbegin = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y);
			// The second point sits 0.03 units above the start, and the coins end at the top bar's
			// coin symbol.
			Vector2 _vecbegin2 = new Vector2(m_CoinFlyBegin.transform.position.x, m_CoinFlyBegin.transform.position.y + 0.03f);
			Vector2 _vecend = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
			CoinFly.Begin(DragonCtrl.GetFlyCoinNumByBuy(m_dAddCoin), _vecbegin, _vecbegin2, _vecend, null, true);
		}
		catch (System.Exception _e)
		{
			Debug.LogError(_e.ToString());
		}

		// The coin update comes before the close, so the top bar total changes as the coins land.
		// Both calls are scheduled even if the fly throws.
		Invoke("UpdateCoin", 1.3f);
		Invoke("DelayClose", 2.0f);
	}

	private void UpdateCoin()
	{
		try
		{
			if (TopBarManager.MonoRef != null)
				TopBarManager.MonoRef.UpdateCoinAdd(m_dAddCoin);
		}
		catch (System.Exception _e)
		{
			Debug.LogError(_e.ToString());
		}

        m_isUpdateCoin = true;
    }

	/// <summary>
	/// A separate method so that Invoke can call it by name after a delay.
	/// </summary>
	private void DelayClose()
    {
		ClickXButton(null);
	}

	/// <summary>
	/// When this static callback is set, OnDestroy calls it instead of advancing either machine
	/// host.
	/// </summary>
	public static event VoidEmptyCallBack s_FinishCallback = null;

    /// <summary>
    /// The coin update comes first, so the total is in place before the next state or callback
    /// runs. Only the first available handoff runs; the SuperDealCtrl popup check follows in every
    /// case.
    /// </summary>
    void OnDestroy()
    {
        if (m_isUpdateCoin == false)
        {
            UpdateCoin();
        }

        if (s_FinishCallback != null)
        {
            s_FinishCallback();
        }
        else if (MachineHostEx.isMachineHostEx)
        {
            MachineHostEx.Instance.GoNextState();
        }
        else if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.ContinueProcess();
        }

        SuperDealCtrl.Instance.CheckPopwindowStatus(new string[] { ProductInfo.EventKind.jackpot_winner.ToString() });
    }
}
