using System;
using UnityEngine;
using Ark;

/// <summary>
/// The piggy bank of the slot machines, kept alive across scenes. Part of every bet (type 0) and
/// win (type 1) flies into the piggy button while the bank is open and the main game runs; the
/// button shows the hand once the bank is full, and a click opens the bank's event page
/// ("piggy_bank" in the event-system window). The bank's state comes from the game server
/// (SendPiggyBankInfo, GET_PIGGY_BANK_INFO; reply data: "enable", "is_full").
/// </summary>
public class PiggyBankCtrl : MonoBehaviour
{
    public static PiggyBankCtrl s_monoRef = null;

    /// <summary>A machine without its own piggy (NGUI bottom bar) gets a new button to place.</summary>
    public static event Action<GameObject> EventPiggyBankCreate;
    /// <summary>The bank became full: the machine stops its auto spin.</summary>
    public static event Action EventGetReward;

    public GameObject m_PiggyBankPrefab;
    public int m_iFlyCoinAmount = 3;

    public bool IsInGame = false;
    public bool IsMainGame = true;

    private GameObject m_PiggyBankObj;
    private PiggyBankBtn m_PiggyBankBtn;
    private bool m_bIsEnable = false;
    private bool m_bIsFull = false;

    void Awake()
    {
        if (s_monoRef != null && s_monoRef != this)
        {
            Destroy(gameObject);
            return;
        }
        s_monoRef = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (s_monoRef == this)
            s_monoRef = null;
    }

    /// <summary>
    /// Asks the server for the bank's state; _isInGame marks that a machine is open, where the
    /// piggy button is placed once the bank is open.
    /// </summary>
    public void SendPiggyBankInfo(bool _isInGame)
    {
        IsInGame = _isInGame;
        NetCnct.Instance.SendCmd(CMD.GET_PIGGY_BANK_INFO, new JSON(), PiggyBankInfoCallback);
    }

    private void PiggyBankInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
        {
            ApplyInfo(false, false);
            return;
        }
        JSON data = cmdData.ToJSON("data");
        ApplyInfo(data.ToBoolean("enable"), data.ToBoolean("is_full"));
    }

    private void ApplyInfo(bool _bIsEnable, bool _bIsFull)
    {
        bool bBecameFull = _bIsFull && !m_bIsFull;
        m_bIsEnable = _bIsEnable;
        m_bIsFull = _bIsFull;

        if (m_bIsEnable && IsInGame && m_PiggyBankObj == null && m_PiggyBankPrefab != null)
        {
            m_PiggyBankObj = Instantiate(m_PiggyBankPrefab) as GameObject;
            m_PiggyBankBtn = m_PiggyBankObj.GetComponentInChildren<PiggyBankBtn>();
            if (EventPiggyBankCreate != null)
                EventPiggyBankCreate(m_PiggyBankObj);
        }
        if (m_PiggyBankObj != null)
            m_PiggyBankObj.SetActive(m_bIsEnable);
        if (m_PiggyBankBtn != null)
            m_PiggyBankBtn.CanGetReward(m_bIsFull);
        if (bBecameFull && EventGetReward != null)
            EventGetReward();
    }

    /// <summary>A UGUI bottom bar carries its own piggy: that one is used instead of a new button.</summary>
    public void SetPiggyBankUGUI(GameObject _PiggyBank, PiggyBankBtn _PiggyBankBtn)
    {
        m_PiggyBankObj = _PiggyBank;
        m_PiggyBankBtn = _PiggyBankBtn;
        if (m_PiggyBankObj != null)
            m_PiggyBankObj.SetActive(m_bIsEnable);
    }

    public void SetBtnEnable(bool _isEnable)
    {
        if (m_PiggyBankBtn == null)
            return;
        UIButton button = m_PiggyBankBtn.GetComponent<UIButton>();
        if (button != null)
            BaseFunc.SetButtonEnble(button, _isEnable);
    }

    /// <summary>
    /// Coins of a bet (type 0) or a win (type 1) fly from _From into the piggy while the bank is
    /// open, not full, and the machine's main game runs.
    /// </summary>
    public void GetPiggyBankEnable(int _iType, Vector3 _From)
    {
        if (!m_bIsEnable || m_bIsFull || !IsInGame || !IsMainGame || m_PiggyBankObj == null || !m_PiggyBankObj.activeInHierarchy)
            return;
        PiggyBankCoinFly coinFly = m_PiggyBankObj.GetComponentInChildren<PiggyBankCoinFly>();
        if (coinFly == null)
            return;
        Vector3 to = m_PiggyBankBtn != null ? m_PiggyBankBtn.transform.position : m_PiggyBankObj.transform.position;
        coinFly.PlayCoinEffect(m_iFlyCoinAmount, _From, to, _iType == 0 ? 1 : -1);
    }

    /// <summary>The coins reached the piggy: it plays its saving sound.</summary>
    public void ShowCoinCollect()
    {
        if (m_PiggyBankBtn != null)
            m_PiggyBankBtn.PlaySaveSound();
    }

    public void onClickPiggyBank()
    {
        if (!ArgsCtrl.Instance.m_isEventStart)
            return;
        JSON js = new JSON();
        js["event"] = "piggy_bank";
        GameObject go = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());
        if (go != null)
        {
            js["force"] = true;
            go.SendMessage("ExtraMessage", js);
        }
        else
        {
            PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, js, true, false);
        }
    }
}
