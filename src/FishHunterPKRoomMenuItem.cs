/*
 * Drives the PK tournament entrance tile in the room list. SetData reads the room status and shows
 * one of three object groups (entrance, maintenance, coming soon), setting the shared button
 * collider to match. For an open room it lights the red dot when free passes plus unfinished
 * battles exceed zero. The click handler loads the tournament scene, and the snow decoration
 * follows the holiday flag or a forced test value.
 */
using UnityEngine;

public class FishHunterPKRoomMenuItem : MonoBehaviour
{
    public RedDotNotification m_RedDotNotification;
    public GameObject[] m_EntranceShowObj;
    public GameObject[] m_MaintainShowObj;
    public GameObject[] m_ComingSoonShowObj;
    public GameObject m_Snow;
    public BoxCollider m_ButtonCollider;

    private FishHunterPKRoomInfo.Status m_status;
    private int m_iNotifications;

    public void SetData(FishHunterPKRoomInfo roomInfo)
    {
        m_status = roomInfo.m_Status;

        switch (m_status)
        {
            case FishHunterPKRoomInfo.Status.Open:
                // This count is only recomputed while Open. For example, 2 free passes and 1
                // unfinished battle give 3, so the dot shows; other states leave the dot as it
                // was.
                m_iNotifications = roomInfo.m_iFreePassCount + roomInfo.m_iUnfinishedBattleCount;

                if (m_RedDotNotification != null)
                {
                    if (m_iNotifications > 0)
                    {
                        m_RedDotNotification.SetActive(true);
                    }
                    else
                    {
                        m_RedDotNotification.SetActive(false);
                    }
                }
                    

                // Each helper writes the same collider, so the last call wins. Here it ends
                // enabled, while in the two cases below the disabling call comes last and leaves
                // it off.
                EnableMaintain(false);
                EnableComingSoon(false);
                EnableEntrance(true);
                break;
            case FishHunterPKRoomInfo.Status.Maintenance:
                EnableEntrance(false);
                EnableComingSoon(false);
                EnableMaintain(true);
                break;
            case FishHunterPKRoomInfo.Status.ComingSoon:
                EnableEntrance(false);
                EnableMaintain(false);
                EnableComingSoon(true);
                break;
            // An unrecognised status leaves every group and the collider unchanged.
            default:
                break;
        }
    }

    public void OnButtonClick()
    {
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterPKTournament, true, string.Empty);   
    }

    public void CheckEventObject()
    {
        if (m_Snow != null)
        {
            if (ArgsCtrl.Instance.m_bIsXmas)
            {
                m_Snow.SetActive(true);
            }
            else
            {
                m_Snow.SetActive(false);
            }
        }
    }

    public void CheckEventObjectTest(bool open)
    {
        if (m_Snow != null)
        {
            m_Snow.SetActive(open);
        }
    }

    private void EnableEntrance(bool bIsOpen)
    {
        m_ButtonCollider.enabled = bIsOpen;
        for (int a = 0; a < m_EntranceShowObj.Length; a++)
        {
            m_EntranceShowObj[a].SetActive(bIsOpen);
        }
    }

    private void EnableMaintain(bool bIsMaintain)
    {
        m_ButtonCollider.enabled = !bIsMaintain;

        for (int a = 0; a < m_MaintainShowObj.Length; a++)
        {
            m_MaintainShowObj[a].SetActive(bIsMaintain);
        }
    }

    private void EnableComingSoon(bool bIsComingSoon)
    {
        m_ButtonCollider.enabled = !bIsComingSoon;

        for (int a = 0; a < m_ComingSoonShowObj.Length; a++)
        {
            m_ComingSoonShowObj[a].SetActive(bIsComingSoon);
        }
    }
}
