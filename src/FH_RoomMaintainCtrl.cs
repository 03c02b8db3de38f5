/*
 * Switches a room entry between maintenance and normal display: the maintenance object shows, the
 * listed objects hide, and the collider is disabled while the room is under maintenance.
 */
using UnityEngine;

public class FH_RoomMaintainCtrl : MonoBehaviour
{
    public GameObject       m_MaintainShowObj;
    public GameObject[]     m_MaintainHideObj;
    public BoxCollider      m_DisableBoxCollider;

    private bool            m_bIsMaintain;

    public bool IsMaintain
    {
        get
        {
            return m_bIsMaintain;
        }
    }

    public void EnableMaintain(bool maintain, bool isDownLoading)
    {
        m_bIsMaintain = maintain;

        // During a download the shown and hidden objects are left as they are, but the flag and
        // the collider still follow the maintenance state.
        if (!isDownLoading)
        {
            if (m_MaintainShowObj != null)
            {
                m_MaintainShowObj.SetActive(maintain);
            }

            if (m_MaintainHideObj != null && m_MaintainHideObj.Length > 0)
            {
                foreach (GameObject obj in m_MaintainHideObj)
                {
                    obj.SetActive(!maintain);
                }
            }
        }
        
        if (m_DisableBoxCollider != null)
        {
            m_DisableBoxCollider.enabled = !maintain;
        }
    }
}
