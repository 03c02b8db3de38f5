/*
 * Holds one shared in-game community on/off flag; it reads as false whenever ArgsCtrl has the
 * feature closed, and setting it saves the flag through Local.
 */
using UnityEngine;

public class InGameCommunityCtrl
{
    private static InGameCommunityCtrl _Instance = new InGameCommunityCtrl();
    private bool m_InGameCommunitySwitch = true;

    private InGameCommunityCtrl(){}
    public static InGameCommunityCtrl Instance
    {
        get{ return _Instance;}
    }
    
    public bool InGameCommunitySwitch
    {
        get{ 
			if(!ArgsCtrl.Instance.m_bIsInGameCommunityOpen){return false;}
			return m_InGameCommunitySwitch;
		}
        set{ 
			m_InGameCommunitySwitch = value;
			// The bool is stored as 1 for true and 0 for false.
			Local.SetInt(SaveType.INGAME_COMMUNITY_SET, System.Convert.ToInt16(m_InGameCommunitySwitch));
		}
    }
}
