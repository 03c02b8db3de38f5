/*
 * Drives the lobby flash sale button. It counts down the sale time each frame, shows it once per
 * second, and at zero hides itself and tells FlashSaleRoot to reset and switch the sale off. A
 * click asks BuyCtrl to pop up the sale page unless one is held. SwitchBtnClickable dims or
 * restores the widgets using colors cached in Start. A repeating invoke cross-fades two label
 * groups.
 */
using UnityEngine;

public class FlashSaleButton : MonoBehaviour 
{
    public UILabel CountDownTimeLabel;

    
    private float _countDownTime = 0.00f;

    public UIWidget[] ChangeColorWidgets;
    /// <summary>
    /// One-element placeholders until Start sizes both arrays to ChangeColorWidgets.
    /// </summary>
    private Color[] _widgetsColorOrgn = new Color[1];
    private Color[] _widgetsColorDark = new Color[1];
    private FlashSalePage _flashSalePageCtrl;

    FlashSaleInfo _flashSaleinfo = BuyCtrl.s_FlashSaleInfo;
    
    private UIButton _buttonCtrl;
	private UIButtonEventSender _buttonEventHandler;

    public UILabel[] m_SaleTypeLabel;
    public UILabel[] m_SaleInfoLabel;
    
    protected bool m_isEnd = false;
    bool m_isPlus = false;

    Timer m_Timer = new Timer();
    float m_fAlpha = 1.0f;

    /// <summary>
    /// The last instance to wake; Awake logs when a second one replaces it, and OnDestroy clears
    /// it.
    /// </summary>
    private static FlashSaleButton s_monoRef = null;
    public static FlashSaleButton MonoRef
    {
        get
        {
            return s_monoRef;
        }
    }

    public float CountDownTime
	{
		get
		{
			return _countDownTime;
		}
	}

    public FlashSalePage FlashSalePageCtrl 
    {
        get
        {
            return _flashSalePageCtrl;
        }
    }

    private void Awake()
    {
        if (s_monoRef != null)
        {
            Debug.LogError("two FlashSaleButton");
        }

        s_monoRef = this;
    }

    private void OnDestroy()
    {
        s_monoRef = null;
    }

    /// <summary>
    /// Clearing m_isEnd lets a later run-out trigger FlashSaleRoot.ResetToInit again.
    /// </summary>
    public void ResetCountDownTime(float cdTime)
    {
     	_countDownTime = cdTime;
		m_isEnd = false;
    }

    public void SwitchBtnClickable(bool isOn)
    {
        if (isOn)
        {
            for (int i = 0; i < ChangeColorWidgets.Length; i++)
            {
                if (ChangeColorWidgets[i] == null)
                {
                    continue;
                }
                // Index checks guard against the placeholder arrays if this runs before Start.
                if (i >= this._widgetsColorOrgn.Length)
                {
                    continue;
                }

                ChangeColorWidgets[i].color = _widgetsColorOrgn[i];
            }
        }
        else
        {
            for (int i = 0; i < ChangeColorWidgets.Length; i++)
            {
                if (ChangeColorWidgets[i] == null)
                {
                    continue;
                }
                if (i >= this._widgetsColorDark.Length)
                {
                    continue;
                }

                ChangeColorWidgets[i].color = _widgetsColorDark[i];
            }
        }

        if (GetComponent<Collider>() != null)
        {
            GetComponent<Collider>().enabled = isOn;
        }
    }

    private void CreateFlashSalePage(bool bTaco = false)
    {
        DateTimer curTimer = new DateTimer();
        
        if (_flashSalePageCtrl != null)
        {
            GameObject.Destroy(_flashSalePageCtrl.gameObject);
            _flashSalePageCtrl = null;
        }
        
        // Destroys any page still referenced, then asks BuyCtrl to show the sale popup.
        bool bOK = BuyCtrl.FlashSalePopUp(false);
    }

    /// <summary>
    /// Returns true only when no page was held and a popup was requested.
    /// </summary>
    public bool ClickButton(bool bTaco = false)
    {
        bool bResult = false;
        if (_flashSalePageCtrl == null)
        {
            CreateFlashSalePage(bTaco);
            bResult = true;
        }
        
        return bResult;
    }

    /// <summary>
    /// Same formatting as the popup page, e.g. 3725 seconds shows "01:02:05".
    /// </summary>
    private string ParseSeconds2HrMinSecFormat(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }
        int s = sec % 60;
        int m = (sec / 60) % 60;
        int h = (sec / (60 * 60));

        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

    protected void SetUILabelText(UILabel label, string s)
    {
        if (label == null)
        {
            return;
        }
        MultLang.SetLabel(label, s);
    }

    void OnClickButton(object o, System.EventArgs e)
    {
        if (_flashSalePageCtrl == null)
        {
            CreateFlashSalePage();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FLASH_SALE_BUTTON);
        }
    }

    protected virtual void Start()
    {
        _flashSaleinfo = BuyCtrl.s_FlashSaleInfo;
        _buttonCtrl = gameObject.GetComponent<UIButton>();
        
        if (_buttonEventHandler == null && _buttonCtrl != null)
		{
			_buttonEventHandler = UIButtonEventSender.AddTo(_buttonCtrl.gameObject, OnClickButton);
		}

        _widgetsColorOrgn = new Color[ChangeColorWidgets.Length];
        _widgetsColorDark = new Color[ChangeColorWidgets.Length];

        for (int i = 0; i < _widgetsColorOrgn.Length; i++)
        {
            if (ChangeColorWidgets[i] == null)
            {
                continue;
            }

            _widgetsColorOrgn[i] = ChangeColorWidgets[i].color;
            // Dark color is half of each RGB channel with alpha kept. Null widgets keep default
            // entries that SwitchBtnClickable never applies.
            _widgetsColorDark[i] = new Color(ChangeColorWidgets[i].color.r * 0.5f, ChangeColorWidgets[i].color.g * 0.5f, ChangeColorWidgets[i].color.b * 0.5f, ChangeColorWidgets[i].color.a);
        }

        InvokeRepeating("SetLabelAlpha", 3.0f, 0.1f);
    }

    /// <summary>
    /// The label refreshes once per second rather than every frame.
    /// </summary>
    protected virtual void Update()
    {
        _countDownTime -= Time.deltaTime;
        
        if (_countDownTime < 0.00f)
        {
            _countDownTime = 0.00f;
            m_isEnd = true;
        }

        if (m_Timer.IsAbove(1.0f, true))
        {
            this.SetUILabelText(CountDownTimeLabel, ParseSeconds2HrMinSecFormat((int)_countDownTime));
        }

        // Deactivating the object stops Update, so the reset below runs once; m_isEnd is true only
        // on the frame the time first dropped below zero.
        if (_countDownTime <= 0f)
        {
            if (gameObject.activeInHierarchy) 
            {
                gameObject.SetActive(false);
            }

            if (FlashSaleRoot.Instance != null )
            {
                if (m_isEnd)
                {
                    m_isEnd = false;
                    FlashSaleRoot.Instance.ResetToInit();
                }
                FlashSaleRoot.Instance.SetFlashSaleSwitch(false);
            }
        }
    }

    /// <summary>
    /// Moves alpha in steps of 0.1 between 1 and 0. Sale type labels get the alpha and sale info
    /// labels get 1 minus it, so the two groups cross-fade. At each end it pauses 3 s, then repeats
    /// every 0.05 s instead of the first 0.1 s.
    /// </summary>
    void SetLabelAlpha()
    {
        if (m_isPlus)
        {
            m_fAlpha += 0.1f;
            if (m_fAlpha > 1.0f)
            {
                m_fAlpha = 1.0f;
                m_isPlus = false;
                CancelInvoke("SetLabelAlpha");
                InvokeRepeating("SetLabelAlpha", 3.0f, 0.05f);
            }
        }
        else
        {
            m_fAlpha -= 0.1f;
            if (m_fAlpha < 0.0f)
            {
                m_fAlpha = 0.0f;
                m_isPlus = true;
                CancelInvoke("SetLabelAlpha");
                InvokeRepeating("SetLabelAlpha", 3.0f, 0.05f);
            }
        }

        if (m_SaleTypeLabel != null && m_SaleTypeLabel.Length > 0)
        {
            for (int i = 0; i < m_SaleTypeLabel.Length; i++)
            {
                m_SaleTypeLabel[i].alpha = m_fAlpha;
            }
        }
        if (m_SaleInfoLabel != null && m_SaleInfoLabel.Length > 0)
        {
            for (int i = 0; i < m_SaleInfoLabel.Length; i++)
            {
                m_SaleInfoLabel[i].alpha = 1 - m_fAlpha;
            }
        }
    }
}
