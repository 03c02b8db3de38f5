using UnityEngine;
using UnitySteer2D.Behaviors;
using ValriZo;

namespace JallaNia
{
    /// <summary>
    /// The king spider crab of the table: which fish it is (server id), its state (0 walking,
    /// 1 digging, 2 ...), kept in step from the game's init data and the "sk_king_spider" pushes,
    /// and its info panel (state, light, the crab ball its boards fly with).
    /// </summary>
    public class KingSpiderCrab
    {
        SkillSystem m_SkillSystem;
        GameClient m_GameClient;
        int m_Sid = -1;
        bool m_IsKingIn;

        public int m_CurrentStatus;

        public KingSpiderCrab(SkillSystem SkillSys, GameClient Client)
        {
            m_SkillSystem = SkillSys;
            m_GameClient = Client;
            m_SkillSystem.Register("sk_king_spider", SyncKingSpider);
        }

        KingSpderCrabInfo Info
        {
            get { return Object.FindObjectOfType<KingSpderCrabInfo>(); }
        }

        public void OnKingEnterEvent()
        {
            m_IsKingIn = true;
            if (Info != null)
            {
                Info.OpenReady();
            }
        }

        public void OnKingLeaveEvent()
        {
            m_IsKingIn = false;
            m_Sid = -1;
            Clear();
        }

        /// <summary>The crab's server id ("id") and state ("status"); a live crab takes the state at once.</summary>
        public void SyncKingSpider(JSON data)
        {
            m_Sid = data.ToInt("id");
            m_CurrentStatus = data.ToInt("status");
            Fish2D crab = FishMaintainer.Instance != null ? FishMaintainer.Instance.GetFishBySID(m_Sid) : null;
            if (crab != null)
            {
                crab.SetKingSpiderCrabStatus(m_CurrentStatus);
            }
        }

        /// <summary>True (and the state applied) when fish is the crab already known from a sync.</summary>
        public bool SyncKingSpiderFishCheck(int sid, Fish2D fish)
        {
            if (sid != m_Sid || fish == null)
            {
                return false;
            }
            fish.SetKingSpiderCrabStatus(m_CurrentStatus);
            return true;
        }

        /// <summary>Shows the state a kill left the crab in.</summary>
        public void ShowKillInfo()
        {
            if (Info != null)
            {
                Info.ShowStatus(m_CurrentStatus);
            }
        }

        public void ShowInfoLight()
        {
            if (Info != null)
            {
                Info.SetLight(true);
            }
        }

        public GameObject GetKingSpiderCrabBall()
        {
            return Info != null ? Info.Ball : null;
        }

        public void HideBall()
        {
            if (Info != null && Info.Ball != null)
            {
                Info.Ball.SetActive(false);
            }
        }

        public Vector3 GetInfoPosition()
        {
            return Info != null ? Info.transform.position : Vector3.zero;
        }

        /// <summary>Closes the info panel.</summary>
        public void Clear()
        {
            if (Info != null)
            {
                Info.Close();
            }
        }
    }

    /// <summary>The king spider crab's info panel: a picture per state, a light and the crab ball.</summary>
    public class KingSpderCrabInfo : MonoBehaviour
    {
        [SerializeField] GameObject[] m_StatusObjects;
        [SerializeField] GameObject m_Light;
        public GameObject Ball;

        public void OpenReady()
        {
            gameObject.SetActive(true);
            ShowStatus(0);
        }

        public void Close()
        {
            SetLight(false);
            gameObject.SetActive(false);
        }

        public void ShowStatus(int status)
        {
            if (m_StatusObjects == null)
            {
                return;
            }
            for (int i = 0; i < m_StatusObjects.Length; i++)
            {
                if (m_StatusObjects[i] != null)
                {
                    m_StatusObjects[i].SetActive(i == status);
                }
            }
        }

        public void SetLight(bool on)
        {
            if (m_Light != null)
            {
                m_Light.SetActive(on);
            }
        }
    }
}
