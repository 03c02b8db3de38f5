/*
 * Popup window listing games to choose for synthesis. It builds one icon per usable machine id,
 * tracks the highlighted choice, and broadcasts it through OnChangeChoose. When the player
 * submits, it raises OnSubmitChoose with the choice and closes.
 */
using UnityEngine;

public class FragmentChoose : PopUpMessageBaseData {

    public static System.Action<string> OnChangeChoose;
    public static System.Action<string> OnSubmitChoose;

    [SerializeField]
    private FragmentGameIcon m_DefaultGameIcon;
    [SerializeField]
    private Transform m_IconAreaRoot;
    [SerializeField]
    private UIGrid m_RootUIGrid;

    private string m_ChooseID = "Random";

    //Set Data.
    public override void SetData(JSON jsonData)
    {
        // The popup data must carry a "game_list" string array.
        SetChooseData(jsonData.ToArray<string>("game_list"));
    }

    public void SetChooseData(string[] MachineIDs)
    {
        if (m_DefaultGameIcon == null)
        {
            return;
        }

        int GameIndex = -1;
        for (int i = 0; i < MachineIDs.Length; i++)
        {
            GameIndex = DragonCtrl.GetMachineIDIndex(MachineIDs[i]);
            // Machine indices of 75 or more get no icon, the same limit FragmentArea uses.
            if (GameIndex >= 75)
            {
                continue;
            }

            // Each copy is parented under the icon root with unit scale and zero position, so the
            // grid below can lay it out.
            var icon = Instantiate(m_DefaultGameIcon);
            icon.transform.parent = m_IconAreaRoot;
            icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            icon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            icon.InitUI(MachineIDs[i]);
        }

        if (m_RootUIGrid != null)
        {
            m_RootUIGrid.repositionNow = true;
            m_RootUIGrid.Reposition();            
        }
    }

    public void SetChooseID(string ID)
    {
        // The event is raised only on a real change, so clicking the already chosen icon does
        // nothing.
        if (m_ChooseID != ID)
        {
            m_ChooseID = ID;

            if (OnChangeChoose != null)
            {
                OnChangeChoose(ID);
            }
        }
    }

    public void OnSubmit()
    {
        // If no icon was clicked, the starting "Random" is submitted.
        if (OnSubmitChoose != null)
        {
            OnSubmitChoose(m_ChooseID);
        }

        // Closes the window after the choice is broadcast.
        ClickXButton(new JSON());
    }

}
