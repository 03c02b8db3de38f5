/*
 * One selectable game icon in the chooser. It shows the machine's small icon, reports clicks to
 * its FragmentChoose, and shows its choose frame only while its own id is the broadcast choice.
 * Every live icon hears each change because the event is static.
 */
using UnityEngine;

public class FragmentGameIcon : MonoBehaviour {

    public UISprite m_MachineIcon;
    public UISprite m_FrameMachineIcon;
    [SerializeField]
    private GameObject m_ChooseFrame;
    [SerializeField]
    private FragmentChoose m_FragmetChoose;
    private string m_iMachineID = "Random" ;

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so instantiated copies listen too and stop
        // once destroyed.
        FragmentChoose.OnChangeChoose += OnChooseEvent;
    }

    private void OnDestroy()
    {
        FragmentChoose.OnChangeChoose -= OnChooseEvent;
    }

    public void InitUI(string iMachineID)
    {
        m_iMachineID = iMachineID;

        if (m_MachineIcon != null)
        {
            string MachineIconName = string.Empty;
            MachineIconName = MachineIconAtlasManager.GetMachineIconSpriteNameForSmall(DragonCtrl.GetMachineIDIndex(iMachineID));
            // The icon and its frame get the same sprite name, and the object is activated only
            // when m_MachineIcon is assigned.
            m_MachineIcon.spriteName = m_FrameMachineIcon.spriteName = MachineIconName;
            this.gameObject.SetActive(true);
        }
    }

    private void OnChooseEvent(string ID)
    {
        // Each icon compares the broadcast id with its own, so exactly the matching ones light
        // their frame.
        if (m_iMachineID == ID)
        {
            if (!m_ChooseFrame.activeInHierarchy)
            {
                m_ChooseFrame.SetActive(true);
            }
        }
        else
        {
            if (m_ChooseFrame.activeInHierarchy)
            {
                m_ChooseFrame.SetActive(false);
            }
        }
    }

    public void OnClick()
    {
        if (m_FragmetChoose != null)
        {
            m_FragmetChoose.SetChooseID(m_iMachineID);
        }
    }
}
