/*
 * Draws one seat's thunder beam by stretching m_FromObj along its local y axis in proportion to
 * the distance to the target. For the local player it also hits the targeted fish each time the
 * beam is played. The spawner sets m_playerSeat before Start runs. Start then picks the lock
 * source: WeaponLocked changes for the local player, OtherThunderLock events for other seats. A y
 * scale of 0 collapses the beam. SkillThunder forwards per-seat auto states through
 * CheckPlayerAuto.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillThunderLine : MonoBehaviour
    {
        /// <summary>
        /// Distance that maps to a y scale of 1; a target 870 units away gives 870 / 435 = 2.
        /// </summary>
        [SerializeField]
        private float m_Lenth = 435;

        [System.NonSerialized]
        public float RotateValue;

        private WeaponLocked m_WeaponLocked;
        private WeaponManager m_WeaponManager;
        private WeaponSystem m_WeaponSys;
        public GameObject m_FromObj;
        public GameObject m_TargetObj;
        /// <summary>
        /// Lock target per seat, holding the fish's main collider object; filled for other seats
        /// and read by SkillThunder.
        /// </summary>
        public GameObject[] m_LockTarget = new GameObject[4];
        public int m_playerSeat;
        /// <summary>
        /// Auto-fire flag per seat, set through CheckPlayerAuto.
        /// </summary>
        public bool[] m_PlayerAuto = new bool[4];
        private Fish2D m_Fish2D;

        private void Start()
        {
            m_WeaponSys = ValriZo.GameClient.Instance.getWeaponSystem();
            m_WeaponManager = WeaponManager.Instance;
            m_WeaponLocked = m_WeaponManager.m_WeaponLocked;


            if (m_playerSeat != ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat())
            {
                m_WeaponSys.OtherThunderLock += GetOtherLockedFish;
            }
            else
            {
                m_WeaponLocked.ChangeTargetCallbackEvent += GetLockedFish;
                if (m_WeaponLocked.GetLockedTarget() != null)
                {
                    GetLockedFish(m_WeaponLocked.GetLockedTarget());
                }
            }
        }

        /// <summary>
        /// Only the local seat redraws every frame. The beam follows the target while auto shoot is
        /// on or the mouse is held and the target is active in the hierarchy; otherwise it is
        /// collapsed.
        /// </summary>
        private void Update()
        {
            if (m_playerSeat == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()) //自己的
            {
                if (m_TargetObj != null)
                {
                    if(m_WeaponManager.m_bAutoShootOn || InputController.Instance.GetMouseLeftBtnPress())//持續發射
                    {
                        if(m_TargetObj.activeInHierarchy)//如果Target還存在，一直移動
                            PlayThunder(m_FromObj.transform.position, m_TargetObj.transform.position);
                    }
                    else//結束發射
                    {
                        m_FromObj.transform.localScale = new Vector3(1, 0, 1);
                    }
                }
                else
                { //若Target不存在了
                    m_FromObj.transform.localScale = new Vector3(1, 0, 1);
                }
            }
        }

        /// <summary>
        /// Fish2D is taken from the locked object or its parents, because PlayThunder hits through
        /// it. Losing the lock clears both and collapses the beam.
        /// </summary>
        private void GetLockedFish(GameObject fish)
        {
            if (fish != null)
            {
                m_TargetObj = fish;
                m_Fish2D = fish.GetComponentInParent<Fish2D>();
            }
            else
            {
                m_TargetObj = null;
                m_Fish2D = null;
                m_FromObj.transform.localScale = new Vector3(1, 0, 1);
            }
        }

        /// <summary>
        /// The beam collapses first. An unknown fish id returns and leaves it collapsed. With auto
        /// off the target is only stored. With auto on, the same fish is drawn at once and a new
        /// fish after 0.2 s, each drawn once at the positions of that moment.
        /// </summary>
        private void GetOtherLockedFish(int seat,int fishid)
        {//接收別的玩家捕捉到的目標
            if (seat == m_playerSeat)
            {
                m_FromObj.transform.localScale = new Vector3(1, 0, 1);
                Fish2D _targetFish = FishMaintainer.Instance.GetFishBySID(fishid);
                if (_targetFish == null)
                    return;
                GameObject fishCollid = _targetFish.ColliderHandler.MainCollider().gameObject;

                if (!m_PlayerAuto[seat])
                {
                    m_LockTarget[seat] = _targetFish.ColliderHandler.MainCollider().gameObject;
                }
                else
                {
                    if (m_LockTarget[seat] == fishCollid)
                    {//如果是原魚
                        PlayThunder(m_FromObj.transform.position, m_LockTarget[seat].transform.position);
                    }
                    else
                    {
                        //更換魚
                        m_LockTarget[seat] = _targetFish.ColliderHandler.MainCollider().gameObject;
                        DG.Tweening.DOVirtual.DelayedCall(0.2f, delegate ()
                        {
                            PlayThunder(m_FromObj.transform.position, m_LockTarget[seat].transform.position);
                        }, true);
                    }
                }
                // After 0.3 s the seat's current auto flag is re-applied, which collapses the beam
                // if auto went off in the meantime.
                DG.Tweening.DOVirtual.DelayedCall(0.3f, delegate ()
                {
                    CheckPlayerAuto(seat, m_PlayerAuto[seat]);
                }, true);
            }
        }

        public void PlayThunder(Vector3 StartPos, Vector3 Target)
        {//發射Thunder
            // Distance is measured in the x-y plane only, ignoring z.
            Vector2 TargetDir = new Vector2(Target.x - StartPos.x, Target.y - StartPos.y);
            float TargetDis = Mathf.Sqrt(TargetDir.x * TargetDir.x + TargetDir.y * TargetDir.y);

            float Value = TargetDis / m_Lenth;
            // Very short beams collapse: 2 units / 435 is about 0.0046, below 0.005, so the scale
            // becomes 0.
            if (Value < 0.005)
            {
                Value = 0;
            }

            m_FromObj.transform.localScale = new Vector3(1, Value, 1);
            m_FromObj.SetActive(true);
            
            // Hits only when a Fish2D was set by GetLockedFish and the fish is targetable for this
            // seat.
            if (m_Fish2D != null && m_Fish2D.IsTargetable(m_playerSeat)){
                m_Fish2D.Hit(m_playerSeat);
            }
        }

        public void CheckPlayerAuto(int seat, bool IsAuto)
        {//接收Thunder狀態
            m_PlayerAuto[seat] = IsAuto;
            // Auto off for this beam's own seat collapses the beam.
            if(m_playerSeat == seat && !IsAuto)
            {
                m_FromObj.transform.localScale = new Vector3(1, 0, 1);
            }
            
        }

        /// <summary>
        /// Removes both handlers and drops the cached systems.
        /// </summary>
        private void OnDestroy()
        {
            if (m_WeaponLocked.ChangeTargetCallbackEvent != null)
            {
                m_WeaponLocked.ChangeTargetCallbackEvent -= GetLockedFish;
            }
            if (m_WeaponSys.OtherThunderLock != null)
            {
                m_WeaponSys.OtherThunderLock -= GetOtherLockedFish;
            }
            m_WeaponManager = null;
            m_WeaponSys = null;
            m_WeaponLocked = null;
        }

    }
}
