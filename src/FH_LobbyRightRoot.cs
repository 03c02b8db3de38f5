using UnityEngine;

/// <summary>The right-hand buttons of the fish lobby; the gashapon button opens the gashapon window.</summary>
public class FH_LobbyRightRoot : MonoBehaviour
{
    public static FH_LobbyRightRoot Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnClickCachaponBtn()
    {
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_CACHAPON, null);
    }
}
