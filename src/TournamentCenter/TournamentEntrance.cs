/*
 * Maps server entrance states onto the three tournament entrance tiles. PK and Arena take an
 * enabled flag. Fish takes a status code: 0 means maintenance, 1 means open, and any other value
 * means coming soon. Each setter applies its state through TournamentEntranceItem, where later
 * calls override earlier ones.
 */
using UnityEngine;

namespace TournamentCenter
{

    public class TournamentEntrance : MonoBehaviour
    {
        /* Object Reference */
        [Header("【Object Reference】")]
        public TournamentEntranceItem m_PKEntranceItem;
        public TournamentEntranceItem m_ArenaEntranceItem;
        public TournamentEntranceItem m_FishEntranceItem;

        public void SetPKEntrace(bool _bIsEnable,int _iNotifyCount)
        {
            if(_bIsEnable == true)
            {
                string str_VersionNumber = DeviceInfo.GameRealVersion();
                
                // The count is set before SetUnderMaintenance(false), which leaves the
                // notification untouched. The disabled branch needs no reset because
                // SetUnderMaintenance(true) clears the count to 0.
                m_PKEntranceItem.SetNotification(_iNotifyCount);
                m_PKEntranceItem.SetUnderMaintenance(false);
            }
            else
            {
                m_PKEntranceItem.SetUnderMaintenance(true);
            }
        }

        public void SetArenaEntrace(bool _bIsEnable, int _iNotifyCount)
        {
            if (_bIsEnable == true)
            {
                string str_VersionNumber = DeviceInfo.GameRealVersion();

                m_ArenaEntranceItem.SetNotification(_iNotifyCount);
                m_ArenaEntranceItem.SetUnderMaintenance(false);
            }
            else
            {
                m_ArenaEntranceItem.SetUnderMaintenance(true);
            }
        }

        public void SetFishEntrance(int _iStatus, int _iNotifyCount)
        {
            if(_iStatus == 0)
            {
                m_FishEntranceItem.SetNotification(0);
                m_FishEntranceItem.SetComingSoon(false);
                // Maintenance is applied last so its grey background, grey labels and disabled
                // collider win over the white state that SetComingSoon(false) just set.
                m_FishEntranceItem.SetUnderMaintenance(true);
            }
            else if(_iStatus == 1)
            {
                m_FishEntranceItem.SetNotification(_iNotifyCount);
                m_FishEntranceItem.SetComingSoon(false);
                m_FishEntranceItem.SetUnderMaintenance(false);
            }
            else
            {
                m_FishEntranceItem.SetNotification(0);
                m_FishEntranceItem.SetUnderMaintenance(false);
                // Coming soon is applied last for the same reason: its dark background, hidden
                // labels and disabled collider override SetUnderMaintenance(false).
                m_FishEntranceItem.SetComingSoon(true);
            }

        }

    }
}
