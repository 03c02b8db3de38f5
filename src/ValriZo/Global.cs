using UnityEngine;

namespace ValriZo
{
    /// <summary>
    /// Table-wide settings and counters shared by the fish table's systems and UI.
    /// </summary>
    public class Global
    {
        static Global m_Instance;
        public static Global Instance { get { return m_Instance ?? (m_Instance = new Global()); } }

        /// <summary>Player name used to log in when the table runs without the lobby.</summary>
        public string Name = string.Empty;
        /// <summary>Demo tables send the test request after joining.</summary>
        public bool Demo;
        /// <summary>Distance from a bullet within which a fish counts as hit.</summary>
        public float HIT_RANGE = 30f;
        /// <summary>Background the server synced on entry (2005: the special scene), -1 when none.</summary>
        public int SyncBG = -1;
        public bool isEnviromentInit;
        // Fire-storm statistics shown on the signal panel.
        public int m_ShootCount;
        public int m_HitCount;
        public float m_TotalTime;
        public float m_LastClickShootTime;

        /// <summary>Minimum seconds between two accepted UI clicks.</summary>
        public float ClickInterval = 0.5f;
        float m_LastClickTime = float.MinValue;

        public GameClient GameClient()
        {
            return ValriZo.GameClient.Instance;
        }

        /// <summary>True, and starts a new interval, when the last accepted click is old enough.</summary>
        public bool IsCanClick()
        {
            float now = Time.realtimeSinceStartup;
            if (now - m_LastClickTime < ClickInterval)
            {
                return false;
            }
            m_LastClickTime = now;
            return true;
        }

        /// <summary>
        /// The two odds thresholds of the double-fish table for a fish kind (more odds than [0]
        /// gives a second counting jump, more than [1] a third); without a row only one jump.
        /// </summary>
        public int[] GetDoubleFishRange(UnitySteer2D.Behaviors.Fish2D.enumFishKind kind)
        {
            EntityLibrary.FishInfoOdds row = EntityLibrary.TableManager.GetFishInfoOddsTable().GetData((uint)kind);
            if (row == null)
            {
                return new int[] { int.MaxValue, int.MaxValue };
            }
            return new int[] { row.DoubleRange0, row.DoubleRange1 };
        }

        public static void DebugLog(string msg)
        {
            Debug.Log(msg);
        }
    }
}
