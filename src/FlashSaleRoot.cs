/*
 * Runs the flash-sale entry button as a state machine that UpdateStatus advances on a repeating
 * invoke. Start subscribes to BuyCtrl's purchase and stock-count callbacks and schedules the
 * ticks. Init goes to HideAll while DragonCtrl is in LOGIN and to RequestInfo otherwise.
 * RequestInfo subscribes OnReceiveInfo, sends a delayed SendGetFlashSale request and waits in
 * WaitInfo. ReceiveInfo picks the limit-number or limit-time button from the shared
 * BuyCtrl.s_FlashSaleInfo and keeps polling the stock left. A finished purchase, or ResetToInit
 * while in ReceiveInfo, puts the machine back to Init so the sale info is fetched again.
 */
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlashSaleRoot : MonoBehaviour
{
    /// <summary>
    /// _nowStatus is private, and HideAll is left only when OnBuyItemComplete sets Init, because no
    /// other assignment here leaves it.
    /// </summary>
    public enum State
    {
        Init,
        RequestInfo,
        WaitInfo,
        ReceiveInfo,
        HideAll
    }

    private static FlashSaleRoot _instance = null;
    public FlashSaleSwitch OnFlashSaleSwitch;

    private Timer _askInfoTimer = new Timer();
    private Timer _refreshCanBuyTimer = new Timer();
    private FlashSaleRoot.State _nowStatus = FlashSaleRoot.State.Init;
    /// <summary>
    /// Starts at the enum default, Init, which equals _nowStatus, so the first tick sees no change
    /// and skips the Init log.
    /// </summary>
    private FlashSaleRoot.State _lastStatus;
    public FlashSaleButton LimitCanBuyNumberBtn;
    public FlashSaleButton LimitTimeBtn;
    private FlashSaleButton _flashSaleButtonCtrl;

    private FlashSalePage _flashSalePageCtrl;

    /// <summary>
    /// Start reads both of these values again, so they hold what BuyCtrl has when the component
    /// starts.
    /// </summary>
    private BuyCtrl _buyCtrl = BuyCtrl.Instance;
    private FlashSaleInfo _flashSaleInfo = BuyCtrl.s_FlashSaleInfo;

    /// <summary>
    /// Each stock reply replaces this with the server's update_frequency.
    /// </summary>
    private int _refreshFlashSaleCanBuyNumInterval = 10; //剩餘購買數刷新頻率
    private int _canBuyNumber;

    public UIPanel[] m_DisablePanel; //淡化的Panel
    public BoxCollider2D[] m_DisableCollider; //按鈕類
    /// <summary>
    /// Kept so a new delayed request can stop one still pending, which leaves at most one queued.
    /// </summary>
    private Coroutine m_DealySetToSendGetFlashSaleCor;

    public static FlashSaleRoot Instance
    {
        get
        {
            return _instance;
        }
    }

    public FlashSaleRoot.State NowStatus
    {
        get
        {
            return _nowStatus;
        }
    }


    public FlashSaleButton FlashSaleButtonCtrl
    {
        get
        {
            return _flashSaleButtonCtrl;
        }
    }

    public FlashSalePage FlashSalePageCtrl
    {
        get
        {
            return _flashSalePageCtrl;
        }
    }

    public void ResetToInit()
    {
        // Acts only in ReceiveInfo, so a call made during RequestInfo or WaitInfo cannot cut into
        // a request already in flight.
        if (_nowStatus != FlashSaleRoot.State.ReceiveInfo)
        {
            return;
        }
        _nowStatus = FlashSaleRoot.State.Init;
    }

    private void OnReceiveInfo(object o, System.EventArgs e)
    {
        // Callbacks that arrive in any other state are dropped, so a late broadcast cannot skip
        // RequestInfo's setup.
        if (_nowStatus != FlashSaleRoot.State.WaitInfo)
        {
            return;
        }

        _nowStatus = FlashSaleRoot.State.ReceiveInfo;
    }

    private void OnReceiceAskCanBuyNum(object o, System.EventArgs e)
    {
        global::BuyCtrl.AskFlashSaleLeftNumArgs args = e as global::BuyCtrl.AskFlashSaleLeftNumArgs;
        if (args == null)
        {
            Debug.LogError("[OnReceiceAskCanBuyNum]  BuyCtrl.AskFlashSaleLeftNumArgs args = e as BuyCtrl.AskFlashSaleLeftNumArgs, args == null");
            return;
        }

        // Example: a reply with update_frequency 5, left_number 3 and total_number 20 sets the
        // poll interval to 5, shows 3 on the button and the page, and stores 3/20 in the shared
        // info.
        _refreshFlashSaleCanBuyNumInterval = args.update_frequency;
        _canBuyNumber = args.left_number;

        // A limited-number sale (positive total_number) shows the stock left that this poll found,
        // not its total.
        if (args.total_number >0)
        {
            _canBuyNumber = args.left_number;
        }

        // Restarts the wait, so the next poll is counted from this reply.
        _refreshCanBuyTimer.Reset();

        // A negative count leaves both displays as they were, but it is still written to the
        // shared info below.
        if (_canBuyNumber >= 0)
        {
            if (_flashSaleButtonCtrl != null)
            {
                LimitNumberSaleButton limitSaleBtn = _flashSaleButtonCtrl as LimitNumberSaleButton;
                if (limitSaleBtn != null)
                {
                    limitSaleBtn.ResetCanBuyNumber(_canBuyNumber);
                }
            }

            if (_flashSalePageCtrl != null)
            {
                _flashSalePageCtrl.ResetCanBuyNumber(_canBuyNumber);
            }
        }

        // ReceiveInfo reads this value to decide whether to keep polling, so a count of 0 here
        // stops further asks.
        _flashSaleInfo.left_number = args.left_number;
        _flashSaleInfo.total_number = args.total_number;
       
    }

    private void OnBuyItemComplete(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        // Runs for every result status, so the sale info is requested again after any purchase
        // attempt.
        _nowStatus = FlashSaleRoot.State.Init;
    } //OnBuyItemComplete()

    private IEnumerator  DealySetToSendGetFlashSale()
    {
        // The request goes out half a second after WaitInfo is entered, and OnReceiveInfo is
        // already subscribed by then.
        yield return new WaitForSeconds(0.5f);
        _buyCtrl.SendGetFlashSale(true);
    }

    private void SwitchFlashSaleBtnObj()
    {
        if (_flashSaleInfo == null)
        {
            _flashSaleButtonCtrl = null;
            SetFlashSaleSwitch(false);
            SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
            SetGameobjectSetActive(LimitTimeBtn, false);
            return;          
        }

        if (_flashSaleInfo.enable)
        {
            ExtraLog.EvleTecDebug.Log("_flashSaleInfo.enable: "+ _flashSaleInfo.enable);
            // A positive total_number marks a limited-quantity sale, and any other value falls
            // back to the timed button.
            if (_flashSaleInfo.total_number > 0)
            {
                SetFlashSaleSwitch(true);
                SetGameobjectSetActive(LimitCanBuyNumberBtn, true);
                SetGameobjectSetActive(LimitTimeBtn, false);
                _flashSaleButtonCtrl = LimitCanBuyNumberBtn;
                LimitNumberSaleButton limitSaleBtn = _flashSaleButtonCtrl as LimitNumberSaleButton;
                if (limitSaleBtn != null)
                {
                    // The button shows the total first, and ReceiveInfo then replaces it with
                    // left_number when that is 0 or more.
                    limitSaleBtn.ResetCanBuyNumber(_flashSaleInfo.total_number);
                }

            }
            else
            {
                SetFlashSaleSwitch(true);
                SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
                SetGameobjectSetActive(LimitTimeBtn, true);
                _flashSaleButtonCtrl = LimitTimeBtn;
            }
        }
        else
        {
            _flashSaleButtonCtrl = null;
            SetFlashSaleSwitch(false);
            SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
            SetGameobjectSetActive(LimitTimeBtn, false);
        }

    }

    private void AskCanBuyNumber()
    {
        if(_flashSaleInfo == null)
        {
            return;
        }

        // Only the first product's flash-sale ID is queried for the stock left.
        if (_flashSaleInfo.enable && _flashSaleInfo.product_content.Length >= 1)
        {
            ProductInfo productInfo = _flashSaleInfo.product_content[0];
            if (productInfo != null)
            {
                _buyCtrl.SendAskFlashSaleLeftNum(productInfo.m_sFlashSaleID);
            }
        }
    }


    private void UpdateStatus()
    {
        if (_flashSaleButtonCtrl != null)
        {
            // The page controller follows whichever button SwitchFlashSaleBtnObj last chose, and
            // it keeps its old value when no button is chosen.
            _flashSalePageCtrl = _flashSaleButtonCtrl.FlashSalePageCtrl;
        }

        bool isChangeStatus = false;
        if (_lastStatus != _nowStatus)
        {
            isChangeStatus = true;
            _lastStatus = _nowStatus;
        }

        switch (_nowStatus)
        {
            case State.Init:
                if (isChangeStatus)
                {
                    ExtraLog.EvleTecDebug.Log("[FlashSaleRoot] Init");
                }

                if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
                {
                    _nowStatus = State.HideAll;
                }
                else
                {
                    _nowStatus = State.RequestInfo;
                }
                break;
            case State.RequestInfo:
                // The first tick in RequestInfo hides everything and subscribes, and the next tick
                // sends the request, so the callback is attached before any reply can arrive.
                if (isChangeStatus)
                {
                    SetFlashSaleSwitch(false);
                    SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
                    SetGameobjectSetActive(LimitTimeBtn, false);

                    _askInfoTimer.Reset();
                    BuyCtrl.s_FlashSaleInfoCallback += OnReceiveInfo;
                }
                else
                {
                    if(m_DealySetToSendGetFlashSaleCor !=null)
                    {
                        StopCoroutine(m_DealySetToSendGetFlashSaleCor);
                        m_DealySetToSendGetFlashSaleCor = null;
                    }
                    m_DealySetToSendGetFlashSaleCor = StartCoroutine(DealySetToSendGetFlashSale());
                    _nowStatus = State.WaitInfo;                  
                }
                break;

            case State.WaitInfo:
                if (isChangeStatus)
                {                
                    ExtraLog.EvleTecDebug.Log("[FlashSaleRoot] WaitInfo");
                }
                break;
            case State.ReceiveInfo:
                if (isChangeStatus)
                {
                    ExtraLog.EvleTecDebug.Log("[FlashSaleRoot] ReceiveInfo");

                    //UpdateFlashSaleBtn
                    SwitchFlashSaleBtnObj();

                    // The shared info is read here without a null check, although
                    // SwitchFlashSaleBtnObj handles null.
                    if (_flashSaleInfo.enable && _flashSaleButtonCtrl != null)
                    {
                        if(_flashSaleInfo.left_number>=0)
                        {
                            LimitNumberSaleButton limitSaleBtn = _flashSaleButtonCtrl as LimitNumberSaleButton;
                            if (limitSaleBtn != null)
                            {
                                limitSaleBtn.ResetCanBuyNumber(_flashSaleInfo.left_number);
                            }
                        }
                        _flashSaleButtonCtrl.ResetCountDownTime(_flashSaleInfo.left_time);

                        AskCanBuyNumber();
                    }

                    // The handler is unsubscribed once the info is applied, and RequestInfo adds
                    // it again on the next cycle.
                    BuyCtrl.s_FlashSaleInfoCallback -= OnReceiveInfo;
                }
                else
                {
                    if (_flashSaleInfo.enable)
                    {
                        // Polling continues only while stock is left, at the interval the server
                        // last reported.
                        if (_flashSaleInfo.left_number >0)
                        {
                            if (_refreshCanBuyTimer.IsAbove(_refreshFlashSaleCanBuyNumInterval, true))
                            {
                                AskCanBuyNumber();
                            }
                        }
                    }
                }


                break;
            case State.HideAll:

                if (isChangeStatus)
                {
                    SetFlashSaleSwitch(false);
                    SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
                    SetGameobjectSetActive(LimitTimeBtn, false);

                    if (_flashSalePageCtrl != null)
                    {
                        // Closes the open sale page on entry to HideAll.
                        _flashSalePageCtrl.ClickXButton(null);
                    }
                }

                // Outside the MACHINE state both buttons are hidden again on every tick, since
                // something else may turn them back on.
                if (DragonCtrl.State != DragonCtrl.DragonState.MACHINE)
                {
                    SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
                    SetGameobjectSetActive(LimitTimeBtn, false);
                }
                break;
            default:
                break;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        _buyCtrl = BuyCtrl.Instance;
        _flashSaleInfo = BuyCtrl.s_FlashSaleInfo;

        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        BuyCtrl.s_FlashSaleNumCallback += OnReceiceAskCanBuyNum;

        _askInfoTimer.Reset();
        _refreshCanBuyTimer.Reset();

        SetGameobjectSetActive(LimitCanBuyNumberBtn, false);
        SetGameobjectSetActive(LimitTimeBtn, false);
        // The first tick runs after 0.1 s and later ticks run every 0.5 s, until CancelInvoke in
        // OnDestroy.
        InvokeRepeating("UpdateStatus", 0.1f, 0.5f);
    } //Start ()

    public void SetFlashSaleSwitch(bool _isOn)
    {
        if (OnFlashSaleSwitch != null)
        {
            OnFlashSaleSwitch(_isOn);
        }
    }

    private void OnDestroy()
    {
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        BuyCtrl.s_FlashSaleNumCallback -= OnReceiceAskCanBuyNum;

        _instance = null;
        CancelInvoke("UpdateStatus");
    }

    void SetGameobjectSetActive(FlashSaleButton _obj, bool _isActive)
    {
        if (_obj == null)
        {
            return;
        }

        // The check uses activeInHierarchy, so under an inactive parent a hide request is skipped
        // and the object's own active flag stays as it was.
        if (_obj.gameObject.activeInHierarchy == _isActive)
        {
            return;
        }
        _obj.gameObject.SetActive(_isActive);
    }



    /// <summary>
    /// Listeners get true when a sale button is shown and false when it is hidden.
    /// </summary>
    public delegate void FlashSaleSwitch(bool _isOn);

} //FlashSaleRoot
