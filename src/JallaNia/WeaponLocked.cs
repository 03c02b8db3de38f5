/*
 * Keeps the current lock-on target for the skill modes that aim automatically. While a lock,
 * violent or thunder skill flag is set on WeaponManager, Update lets a click pick the fish under
 * the pointer. Each frame it also refreshes the lock pivot and replaces a target that has become
 * untargetable or lost its pivot. m_LockTarget holds the fish and m_LockPivot the collider
 * actually aimed at. SetLockTarget clears the pivot first and reports the new pivot to
 * ChangeTargetCallbackEvent. Clicked fish are tallied by type in m_RayCastFishs, which
 * SetRayCastLog sends to the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using EntityLibrary;
using UnitySteer2D.Behaviors;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace JallaNia
{
    public class WeaponLocked : MonoBehaviour
    {
        WeaponManager m_WeaponManager;
        bool m_bPreviousMouseDown = false;

        UnitySteer2D.Behaviors.Fish2D m_LockTarget;
        RadiusChecker m_LockPivot;

        // for taco
        int m_iFishLayer = 0;
        UnitySteer2D.Behaviors.Fish2D m_LockTargetTop;
        GameObject m_LockTopPivot;

        public Action<GameObject> ChangeTargetCallbackEvent = null;

        /// <summary>
        /// Half the visible area in world units, minus a 50 unit margin, set in Start.
        /// </summary>
        float m_HalfSizeW;
        float m_HalfSizeH;
        /// <summary>
        /// Set to true after the user clicks, and cleared when UpdateLockTarget picks a target
        /// automatically.
        /// </summary>
        public bool isSelfLock = false;

        /// <summary>
        /// Sid of the fish the last change sound played for; locking the same fish again stays
        /// silent.
        /// </summary>
        private int m_iLastFishID = 0;
        Camera m_MainCamera;

        /// <summary>
        /// One entry per fish type, each holding distinct sids and their count.
        /// </summary>
        public List<RayCastFishData> m_RayCastFishs = new List<RayCastFishData>();

        /// <summary>
        /// A struct, so entries read from the list are copies, and AddRayCastFishs writes the
        /// changed copy back.
        /// </summary>
        public struct RayCastFishData
        {
            public List<int> ID;
            public Fish2D.enumFishType Type;
            public int m_Count;
        }

        // Use this for initialization
        void Start()
        {
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }
            m_WeaponManager = WeaponManager.Instance;
            m_HalfSizeH = m_MainCamera.orthographicSize;
            m_HalfSizeW = m_MainCamera.aspect * m_HalfSizeH;

            // Example: an orthographic size of 540 with a 16/9 aspect gives 490 for the height and
            // 910 for the width after the margin.
            m_HalfSizeH = m_HalfSizeH - 50;
            m_HalfSizeW = m_HalfSizeW - 50;
            isSelfLock = false;
        }

        public void ResetRayCastFishs()
        {
            m_RayCastFishs.Clear();
        }

        public void AddRayCastFishs(Fish2D.enumFishType _type, int _sid)
        {
            for (int i = 0; i < m_RayCastFishs.Count; i++)
            {
                RayCastFishData _tmp = m_RayCastFishs[i];
                if (_tmp.Type == _type)
                {                    
                    // A sid already counted for this type is ignored, so each fish counts once
                    // until ResetRayCastFishs.
                    if (!_tmp.ID.Contains(_sid))
                    {
                        _tmp.m_Count = m_RayCastFishs[i].m_Count + 1;
                        _tmp.ID.Add(_sid);
                        // The write-back is needed for m_Count; the ID list is shared by reference
                        // and is already updated.
                        m_RayCastFishs[i] = _tmp;
                    }                
                    return;
                }
            }
            // The first fish of a new type starts its entry at a count of 1.
            RayCastFishData _n = new RayCastFishData();
            _n.ID = new List<int>();
            _n.ID.Add(_sid);
            _n.m_Count = 1;
            _n.Type = _type;
            m_RayCastFishs.Add(_n);
        }
        //iInputType  0 == Lock | 1 == Click
        public void SetRayCastLog(int type = 0)
        {
            // Builds a JSON object mapping each type name to its count, and sends it only when the
            // lobby instance exists.
            if (m_RayCastFishs.Count > 0)
            {
                JSON _data = new JSON();
                for (int i=0;i< m_RayCastFishs.Count;i++)
                {
                    _data[this.m_RayCastFishs[i].Type.ToString()] = this.m_RayCastFishs[i].m_Count;
                }
                if (GameLogic_Lobby.Instance != null)
                {
                    GameLogic_Lobby.Instance.LogLockFish(_data.serialized);
                }
            }
        }

        public UnitySteer2D.Behaviors.Fish2D GetLockedFish() {
            return m_LockTarget;
        }

        public GameObject GetLockedTarget()
        {
            // Refreshes the lock first, so a lost or missing target is replaced before the pivot's
            // GameObject is returned.
            UpdateLockTarget();
            if (m_LockTarget != null)
                return m_LockPivot.gameObject;

            return null;
        }

        public UnitySteer2D.Behaviors.Fish2D GetLockedTarget(int target, int seatID)
        {
            bool isSelf = (seatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat());
            // -1 means no requested fish, so the seat's own lock is used.
            if (target != -1)
            {
                Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(target);
                // A requested fish outside this seat's bounds is dropped and replaced by
                // FishMaintainer's targetable odds fish for the seat.
                if (_Fish != null && !FishMaintainer.Instance.CheckFishBound(_Fish, seatID))
                {
                    _Fish = null;
                }

                if (_Fish == null)
                    _Fish = FishMaintainer.Instance.GetTargetableOddsFish(seatID);

                // The fish is returned only if it has a lockable collider; otherwise control falls
                // through to the local lock.
                if (_Fish != null && _Fish.GetLockableCollider() != null)
                {
                    return _Fish;
                }
            }

            // isSelf decides whether a repick plays the lock-change sound.
            UpdateLockTarget(isSelf);
            if (m_LockTarget != null)
                return m_LockTarget;

            return null;
        }

        // Update is called once per frame
        void Update()
        {

             // Clicks and lock upkeep run only while one of these four skill modes is active.
             if (m_WeaponManager.m_bLockSkill ||
                 m_WeaponManager.m_bViolentSkill ||
                 m_WeaponManager.m_bThunderSkill ||
                 m_WeaponManager.m_bThunderTwoSkill)//处于使用定海神针状态
            {
                HandleUsingSkill();
            }
        }

        private void HandleUsingSkill()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A click on UI leaves the method, so neither the target nor the pivot is
                // refreshed that frame.
                if (IsHoverUI(Input.mousePosition))
                {
                    return;
                }
                RaycastMouseTarget();
                // Marked as a user lock even when the click missed every fish.
                isSelfLock = true;
            }
            // The pivot is refreshed first. If the fish no longer offers a lockable collider, the
            // pivot becomes null and UpdateLockTarget then picks a new fish.
            UpdateLockPivot();
            UpdateLockTarget();
        }

        void UpdateLockPivot()
        {
            if (m_LockTarget == null)
            {
                return;
            }

            if (m_LockPivot == null)
            {
                return;
            }

            // is took update?
            RadiusChecker _lockableCollider = m_LockTarget.GetLockableCollider();
            // Nothing to do while the fish still offers the same collider.
            if (_lockableCollider != null && m_LockPivot == _lockableCollider)
            {
                return;
            }

            // For a King Taco fish, the new collider is passed back through
            // TacoSetLockableCollider.
            if (m_LockTarget.IsKingTaco())
            {
                m_LockTarget.TacoSetLockableCollider(_lockableCollider);
            }

            m_LockPivot = _lockableCollider;
            if (m_LockPivot != null)
            {
                // received pivot change, callback event if have, to update ui
                if (ChangeTargetCallbackEvent != null)
                {
                    ChangeTargetCallbackEvent(m_LockPivot.gameObject);
                }

                // The sound plays only when the fish changed, not when only its collider did.
                // Thunder or ThunderTwo on the main player's seat selects the thunder sound.
                if (m_LockTarget.sid != m_iLastFishID)
                {
                    m_iLastFishID = m_LockTarget.sid;

                    if (GameClient.Instance.getSkillSystem().IsThunder(GameClient.Instance.getGameSystem().getMainPlayerSeat())
                         ||
                         GameClient.Instance.getSkillSystem().IsThunderTwo(GameClient.Instance.getGameSystem().getMainPlayerSeat()))
                    {
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("Thunder_shoot", 1.0f);
                    }
                    else
                    {
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("Lock_change", 1.0f);
                    }
                }
            }
        }

        void UpdateLockTarget(bool isSelf = true)
        {
            bool isRepick = false;
            if (m_LockTarget != null)
            {
                // check target be taken?
                if (m_LockTarget.IsTargetable() == false)
                {
                    isRepick = true;
                }
            }

            // A null pivot also forces a repick, which covers having no target at all.
            if (m_LockPivot == null)
            {
                isRepick = true;
            }

            // lost lock target? lock another one
            if (isRepick)
            {
                isSelfLock = false;
                // The automatic pick calls GetTargetableOddsFish without a seat and clears the
                // user-lock flag.
                SetLockTarget(FishMaintainer.Instance.GetTargetableOddsFish(), isSelf);
            }
        }
        //for ui 鎖定魚
        public bool IsHoverUI(Vector2 screenPosition)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(screenPosition.x, screenPosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            // Hover means the topmost UI hit is something other than InputController's object; a
            // hit on that object counts as the play field.
            bool IsHover = results.Count > 0 && results[0].gameObject != InputController.Instance.gameObject;
            return IsHover;
        }

        bool RaycastMouseTarget()
        {
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }
            // Converted to world space because HitDetermine takes world positions, as the drill
            // bullet's check does.
            Vector2 _p = m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
            Fish2D _Fish = FishMaintainer.Instance.HitDetermine(_p);
            if (_Fish != null)
            {
                RadiusChecker _TargetRadiusChecker = null;
                // Only fish that allow choosing get the collider under the pointer; others use
                // their default lockable collider.
                if (_Fish.isCanChooseLockTarget)
                {
                    _TargetRadiusChecker = _Fish.GetDetermineCollider(_p);
                }
                SetLockTarget(_Fish, true, _TargetRadiusChecker);
                AddRayCastFishs(_Fish.type, _Fish.sid);
                return true;
            }
            return false;
        }

        void SetLockTarget(Fish2D Target, bool isSelf = true, RadiusChecker TargetRadiusChecker = null)
        {
            // Cleared first, so a target without a lockable collider leaves the pivot null, which
            // makes the next UpdateLockTarget repick.
            m_LockPivot = null;
            m_LockTarget = Target;
            string _targetName = m_LockTarget == null ? " is null" : m_LockTarget.name;
            if (m_LockTarget != null)
            {
                RadiusChecker _lockableCollider = m_LockTarget.GetLockableCollider(TargetRadiusChecker);
                if (_lockableCollider != null)
                {
                    m_LockPivot = _lockableCollider;
                    if (Target.IsKingTaco())
                    {
                        Target.TacoSetLockableCollider(_lockableCollider);
                    }
                }

                // change locking, play change
                // 內部判斷自己閃電不鎖瞄 所以也要在這裡鎖自己瞄
                if (isSelf && m_LockTarget.sid != m_iLastFishID)
                {
                    // Remembering the sid keeps repeated locks on the same fish silent. The sound
                    // choice matches UpdateLockPivot, but here it applies only to the local
                    // player's own locks.
                    m_iLastFishID = m_LockTarget.sid;

                    if (GameClient.Instance.getSkillSystem().IsThunder(GameClient.Instance.getGameSystem().getMainPlayerSeat())
                         ||
                         GameClient.Instance.getSkillSystem().IsThunderTwo(GameClient.Instance.getGameSystem().getMainPlayerSeat()))
                    {
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("Thunder_shoot", 1.0f);
                    }
                    else
                    {
                        if (AudioManager.Instance != null)
                            AudioManager.Instance.PlayOneShot("Lock_change", 1.0f);
                    }
                }
            }

            // Fired on every call, with null when there is no target or no pivot.
            if (ChangeTargetCallbackEvent != null)
            {
                ChangeTargetCallbackEvent(m_LockPivot != null ? m_LockPivot.gameObject : null);
            }
        }

        IEnumerator DisableCollider()
        {
            // After 0.1 seconds, the topmost stacked fish, if one was recorded, becomes the
            // target.
            yield return new WaitForSeconds(0.1f);
            OnColliderTimeUp();
        }

        private void OnColliderTimeUp()
        {
            // set real target is taco's child
            if (m_iFishLayer > 0)
            {
                // A layer count above zero means m_LockTargetTop was set. It is locked and logged
                // before ResetCollider clears it.
                SetLockTarget(m_LockTargetTop);
                AddRayCastFishs(m_LockTargetTop.type, m_LockTargetTop.sid);
            }
            ResetCollider();
        }

        void ResetCollider()
        {
            m_iFishLayer = 0;
            m_LockTargetTop = null;
            m_LockTopPivot = null;
        }

        /// <summary>
        /// Clears the lock without firing ChangeTargetCallbackEvent; the next UpdateLockTarget
        /// repicks because the pivot is null.
        /// </summary>
        public void ResetTarget()
        {
            m_LockTarget = null;
            m_LockPivot = null;
        }
    }
}
