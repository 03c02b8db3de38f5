/*
 * Opens the bag window with the skin flag set, either when clicked or when a purchase ends while
 * PurchaseManager asks for the bag and no other popup is showing. The static purchase handler is
 * removed on destroy.
 */
using UnityEngine;

public class FH_WeaponBtn : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        PurchaseManager.PurchaseEndEvent += AutoPopBagWindow;
    }

    void OnDestroy()
    {
        PurchaseManager.PurchaseEndEvent -= AutoPopBagWindow;
    }

    void AutoPopBagWindow(object o, System.EventArgs e)
    {
        if (PurchaseManager.ShowFishBag && !PopUpMessageCtrl.IsNowShowMessage())
        {
            OnClicWeaponBtn();
        } 
    }

    public void OnClicWeaponBtn()
    {
        JSON fushion_data = new JSON();
        fushion_data["skin"] = true;
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, fushion_data, true, true, true);
    }
}
