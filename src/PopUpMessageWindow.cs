/*
 * Closes its own pop-up through PopUpMessageCtrl when collect is clicked.
 */
using UnityEngine;

public class PopUpMessageWindow : MonoBehaviour {

    public void ClickCollectButton() {
        PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
    }
}
