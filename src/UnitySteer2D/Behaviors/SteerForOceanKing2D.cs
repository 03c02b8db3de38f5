using System.Collections.Generic;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    /// <summary>
    /// A fish's steering: the flock rule that turns it away from fish closer than its separation
    /// distance, and the path mover of path-driven fish.
    /// </summary>
    public class SteerForOceanKing2D : MonoBehaviour
    {
        /// <summary>Where the next lobster of a lobster line is placed (set by the lobster king).</summary>
        public static Vector3 vNewLobsterPos;

        public bool isAction = true;
        public bool isFishLeaving;
        public float fishLeavingTime;
        public PathMover Path = new PathMover();

        FishRadar2D m_Radar;

        /// <summary>Moves a fish along a path while isMove; KillSelf ends the path for good.</summary>
        public class PathMover
        {
            public bool isMove;
            public bool isDead { get; private set; }

            public void KillSelf()
            {
                isMove = false;
                isDead = true;
            }
        }

        void Awake()
        {
            m_Radar = GetComponent<FishRadar2D>();
        }

        /// <summary>
        /// Separation: every neighbour nearer than the fish's SeparationDis pushes it sideways (the
        /// body's x) away from itself, harder the nearer it is, up to SteerForce.
        /// </summary>
        public void FishDoFlockAI(Fish2D fish)
        {
            if (!isAction || fish.craft == null || fish.SeparationDis <= 0f)
            {
                return;
            }
            Vector3 away = Vector3.zero;
            foreach (Fish2D other in Neighbours())
            {
                if (other == null || other == fish || other.state != Fish2D.enumFishState.enumFishMoving)
                {
                    continue;
                }
                Vector3 offset = fish.craft.vPosition - other.craft.vPosition;
                offset.z = 0f;
                float distance = offset.magnitude;
                if (distance > 0f && distance < fish.SeparationDis)
                {
                    away += offset / distance * (1f - distance / fish.SeparationDis);
                }
            }
            if (away == Vector3.zero)
            {
                return;
            }
            float angle = -fish.craft.fOrientation * Mathf.Deg2Rad;
            float side = away.x * Mathf.Cos(angle) - away.y * Mathf.Sin(angle);
            Vector3 fa = fish.craft.Fa;
            fish.craft.Fa = new Vector3(Mathf.Clamp(side, -1f, 1f) * fish.SteerForce, fa.y, fa.z);
        }

        IEnumerable<Fish2D> Neighbours()
        {
            if (m_Radar != null && m_Radar.Fishes != null)
            {
                return m_Radar.Fishes;
            }
            List<Fish2D> fishes = new List<Fish2D>();
            if (FishMaintainer.Instance != null)
            {
                foreach (GameObject go in FishMaintainer.Instance.FishObjs)
                {
                    fishes.Add(go.GetComponent<Fish2D>());
                }
            }
            return fishes;
        }
    }

    /// <summary>The lock marker of a King Taco: plays the Spine animation it is told.</summary>
    public class TacoLock : MonoBehaviour
    {
        public string CurrentAnimation { get; private set; }

        public void SetAnimation(string name, bool loop)
        {
            CurrentAnimation = name;
            Spine.Unity.SkeletonAnimation skeleton = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            if (skeleton != null && skeleton.state != null)
            {
                skeleton.state.SetAnimation(0, name, loop);
            }
        }
    }

    /// <summary>A fish's shadow: shows its target's sprite at Offset from it, every frame.</summary>
    public class SpriteFollower : MonoBehaviour
    {
        public SpriteRenderer Target;
        public Vector3 Offset = new Vector3(10f, -10f, 0f);
        SpriteRenderer m_Renderer;

        void Awake()
        {
            m_Renderer = GetComponent<SpriteRenderer>();
        }

        void LateUpdate()
        {
            if (Target == null)
            {
                return;
            }
            transform.position = Target.transform.position + Offset;
            transform.rotation = Target.transform.rotation;
            if (m_Renderer != null)
            {
                m_Renderer.sprite = Target.sprite;
            }
        }
    }

    /// <summary>
    /// A fish the thunder-two bonus may choose: listed in FishMaintainer's choice list while it
    /// swims in the middle half of the ocean.
    /// </summary>
    public class Thunder2BonusChoose : MonoBehaviour
    {
        Fish2D m_Fish;

        void Awake()
        {
            m_Fish = GetComponentInParent<Fish2D>();
        }

        public void CheckInCenter()
        {
            if (m_Fish == null || m_Fish.craft == null || FishMaintainer.Instance == null)
            {
                return;
            }
            Vector3 p = m_Fish.craft.vPosition;
            float w = ValriZo.OceanKingGameData.conOceanWidth, h = ValriZo.OceanKingGameData.conOceanHeight;
            bool inCenter = p.x > w * 0.25f && p.x < w * 0.75f && p.y > h * 0.25f && p.y < h * 0.75f;
            List<int> list = FishMaintainer.Instance.m_ThunderTwoBonusChooseFishList;
            if (inCenter && !list.Contains(m_Fish.sid))
            {
                list.Add(m_Fish.sid);
            }
            else if (!inCenter)
            {
                list.Remove(m_Fish.sid);
            }
        }
    }

    /// <summary>A line of points a fish follows in Duration seconds.</summary>
    public class PathScript
    {
        public class LineData
        {
            public List<Vector3> Points = new List<Vector3>();
            public float Duration = 10f;
        }
    }

    /// <summary>Moves a fish along a line from startTime on; calls done once at the line's end.</summary>
    public class FishMoveBehavior
    {
        Fish2D m_Fish;
        PathScript.LineData m_Line;
        float m_StartTime;
        System.Action m_Done;

        public FishMoveBehavior(Fish2D fish, PathScript.LineData line, float startTime, System.Action done)
        {
            m_Fish = fish;
            m_Line = line;
            m_StartTime = startTime;
            m_Done = done;
        }

        public void DoUpdate(float gameTime)
        {
            if (m_Fish == null || m_Line == null || m_Line.Points.Count == 0)
            {
                return;
            }
            float t = m_Line.Duration > 0f ? Mathf.Clamp01((gameTime - m_StartTime) / m_Line.Duration) : 1f;
            float at = t * (m_Line.Points.Count - 1);
            int i = Mathf.Min((int)at, m_Line.Points.Count - 1);
            Vector3 from = m_Line.Points[i], to = m_Line.Points[Mathf.Min(i + 1, m_Line.Points.Count - 1)];
            m_Fish.craft.vPosition = Vector3.Lerp(from, to, at - i);
            if (t >= 1f && m_Done != null)
            {
                System.Action done = m_Done;
                m_Done = null;
                done();
            }
        }

        public void Release()
        {
            m_Fish = null;
            m_Line = null;
            m_Done = null;
        }
    }
}
