/*
 * Hides a VIP discount icon once the player's VIP level is above 1, checking at Start and again
 * after each purchase result from BuyCtrl. Clicking it opens the VIP info popup.
 */
using UnityEngine;

public class FH_VIPDiscountIcon : MonoBehaviour
{
    // Use this for initialization
    void Start () 
    {
        // This subscribes to a static event, so OnDestroy must remove the handler or the destroyed
        // object would still be called.
        BuyCtrl.s_BuyProductCallback += BuyComplete;

        int viplv = UserData.Instance.m_iVIPLv;
        if(viplv >1)
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        BuyCtrl.s_BuyProductCallback -= BuyComplete;
    }
    void BuyComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
    {
        //這兩個狀態不會有東西給Server不用處理
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel || status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            return;
        }

        // Only a successful purchase rechecks the level; every other status does nothing.
        if (status == Ark.ArkClient.ResultStatus.Success)
        {
            int viplv = UserData.Instance.m_iVIPLv;
            if (viplv > 1)
            {
                gameObject.SetActive(false);
            }
        }
    }
    public void OnClick()
    {
        JSON fushion_data = new JSON();
        fushion_data.fields.Add("isfrombuywindow", false);
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, fushion_data, true, false, false);
    }
}
