/*
 * Popup shown when the player's VIP tier rises, displaying the old and new tier. Start raises
 * s_ShowCallback(true). OnDestroy raises s_VIPUpFinishCallback with the window's TYPE so the lobby
 * can resume the interrupted flow. It then raises s_ShowCallback(false) only if no other popup is
 * showing, refreshes a generic machine's bet list and advances PurchaseManager.
 */
using UnityEngine;

public class VipUpgradeMessageWindow : PopUpMessageBase
{
    public static event VoidIntCallBack s_VIPUpFinishCallback;
    public static event VoidBoolCallBack s_ShowCallback;
    public enum TYPE
    {
        NONE = 0,
        REWARD = 1,
        NORMAL = 2,
        STORAGE = 3,
        WEBOBTAIN = 4,
        PASSCARD = 5,
    }

    public VIPInfoMono m_OldVIPInfo;
    public VIPInfoMono m_NewVIPInfo;
    public TYPE m_TYPE = TYPE.NONE;
    private GetProductData m_GetProduct;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
    }

    public void InitUI(VIPInfo[] vVipUpData, GetProductData vGetProduct, TYPE type)
    {
        // Needs at least two entries: index 0 is the old tier and index 1 the new one.
        m_OldVIPInfo.InitUI(vVipUpData[0]);
        m_NewVIPInfo.InitUI(vVipUpData[1]);
        m_GetProduct = vGetProduct;
        m_TYPE = type;
    }

    public void ClickShareButton()
    {
        // Sharing just closes the window the same way the X button does.
        base.ClickXButton(null);
    }

    void OnDestroy()
    {
        if (s_VIPUpFinishCallback != null)
        {
            s_VIPUpFinishCallback((int)m_TYPE);
        }
        if (s_ShowCallback != null && !PopUpMessageCtrl.IsNowShowMessage())
        {
            s_ShowCallback(false);
        }
        if (MachineHostGeneric.Instance != null && MachineHostGeneric.Instance.IsMachineGeneric())
        {
            MachineHostGeneric.Instance.RefreshBetList();
        }
        PurchaseManager.GoNextState();
    }
}
