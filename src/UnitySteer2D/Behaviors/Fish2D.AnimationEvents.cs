/*
 * Handles Spine animation callbacks for several fish kinds, choosing what to do from the animation
 * or event name, plus helpers for hit tests, path updates, bone positions and bet checks. The
 * handlers tween the main collider, switch the fish back to a looping SWIM, play sounds and change
 * flags such as isImmortal, isKilled and the zombie state, which the rest of the partial class
 * shares. For a Taco fish the sequence is INTO, then SWIM, then LEAVE. Its LEAVE end asks the fish
 * system to remove the fish by sid and then calls End().
 */
using JallaNia;
using ValriZo;
using DG.Tweening;
using UnityEngine;
using Spine;
using System.Collections.Generic;

namespace UnitySteer2D.Behaviors
{
    using AudioManager = JallaNia.AudioManager; // the fish sounds are JallaNia's, not the global slot AudioManager
    public partial class Fish2D : MonoBehaviour
    { 
        /// <summary>
        /// On INTO the main collider starts at zero scale and, after a 0.5 s delay, grows to full
        /// size over 0.8 s with an overshooting ease. On LEAVE it shrinks from full size to zero
        /// over 0.3 s.
        /// </summary>
        public void OnTacoAnimStart(TrackEntry T)
        {
            if (T.Animation.Name == "INTO")
            {
                if (m_ColliderHandler != null)
                {
                    RadiusChecker r = m_ColliderHandler.MainCollider();
                    if (r != null)
                    {
                        r.transform.localScale = Vector3.zero;
                        r.transform.DOScale(1f, 0.8f).SetEase(Ease.OutBack).SetDelay(0.5f);
                    }
                }
            }
            else if (T.Animation.Name == "LEAVE")
            {
                RadiusChecker r = m_ColliderHandler.MainCollider();
                if (r != null)
                {
                    r.transform.localScale = Vector3.one;
                    r.transform.DOScale(0, 0.3f).SetEase(Ease.InSine);
                }
            }
        }

        /// <summary>
        /// When INTO finishes, the fish stops being immortal, loops SWIM, and shows its lock
        /// object, which plays Taco_Lock_Start once.
        /// </summary>
        public void OnTacoAnimEnd(TrackEntry T)
        {
            if (T.Animation.Name == "INTO")
            {
                if (m_AnimatorHandler != null)
                {
                    isImmortal = false;
                    SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
                    if (TacoLockObj)
                    {
                        TacoLockObj.SetActive(true);
                        TacoLock TLock = TacoLockObj.GetComponent<TacoLock>();
                        TLock.SetAnimation("Taco_Lock_Start", false);
                    }
                }
            }
            else if (T.Animation.Name == "SWIM")
            {
                // A finished SWIM cycle starts the king's exit only if the leave flag is set and
                // the fish has not been killed.
                if (m_IsKingTacoLeave && !isKilled)
                {
                    KingTacoLeave();
                }
            }
            else if (T.Animation.Name == "LEAVE")
            {
                FishSystem system = Global.Instance.GameClient().getFishSystem();
                system.FishOutRequest(sid);
                End();
            }
        }

        public void OnLuckyCatAnimEnd(TrackEntry T)
        {
            // UP and LEVEL_UP both go back to a looping SWIM at speed 1.
            if (T.Animation.Name == "UP")
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
            }
            else if (T.Animation.Name == "LEVEL_UP")
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
            }
        }

        public void OnLuckyCatAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "clap")
            {
                AudioManager.Instance.PlayOneShot("07_FortuneCat_Clap", 1f);
            }
        }

        public void OnCHTanabataAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "HIT")
            {
                // The HIT event hides the particle object and makes the fish immortal. Nothing in
                // this file sets isImmortal back to false for this fish.
                m_CHTanabataFishParticle.SetActive(false);
                AudioManager.Instance.PlayOneShot("C&W_Kissing", 1f);
                isImmortal = true;
            }
        }

        public void OnMatryoshkaFishAnimEnd(TrackEntry T)
        {
            // When CATCH ends, the fish is brought back: moving state, collider on, and isKilled
            // cleared so it can be hit again.
            if (T.Animation.Name == "CATCH")
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1f, true);
                state = enumFishState.enumFishMoving;
                EnableCollider(true);
                isKilled = false;
            }
        }

        public void OnGolderToadAnimEnd(TrackEntry T)
        {
            if (T.Animation.Name == "INTO")
            {
                // This flag is set only once INTO has fully played, before SWIM starts.
                m_GoldenToadIsInto = true;
                SetAnimationState(EFishAnimaitonState.SWIM, true);
            }
        }

        public void OnZombieFishAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Event names other than Move, Slow and Stop leave m_ZombieState unchanged.
            switch (e.Data.Name)
            {
                case "Move":
                    m_ZombieState = enumZombieState.Move;
                    break;
                case "Slow":
                    m_ZombieState = enumZombieState.Slow;
                    break;
                case "Stop":
                    m_ZombieState = enumZombieState.Stop;
                    break;
            }
        }

        /// <summary>
        /// Returns the first non-null collider whose InRange accepts Pos, in list order. If several
        /// overlap, the earlier one wins. If none match, it logs an error and returns null.
        /// </summary>
        public RadiusChecker GetDetermineCollider(Vector3 Pos)
        {
            List<RadiusChecker> r = null;

            r = ColliderHandler.GetAllCollider();

            for (int i = 0; i < r.Count; i++)
            {
                if (r[i] == null)
                {
                    continue;
                }
                if (r[i].InRange(Pos))
                {
                    return r[i];
                }
            }

            Debug.LogError("Fish name " + type.ToString() + " GetDetermineCollider = null ");
            return null;
        }

        private void MoveDone()
        {
        }

        public void DoPathUpdate(float gameTime)
        {
            // Forwards the game time to the steering behavior's update.
            m_behavior.DoUpdate(gameTime);
        }

        public Vector3 GetSpineBonePosition(string boneName)
        {
            // The animator's bone position is treated as local to this transform and converted to
            // world space.
            return transform.TransformPoint(m_AnimatorHandler.GetBonePosition(boneName));
        }

        public void FlashSharkMovingStop()
        {
            // Only path-updated fish have their path halted. isPause is set in every case.
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
                m_SteerForOceanKing2D.Path.isMove = false;

            isPause = true;
        }

        public void ZalnelinFishOddRefresh(int Odds, int Level)
        {
            if (m_ZalneLinFishCtrl == null)
            {
                Debug.LogError("m_ZalneLinFishCtrl is NULL");
            }
            else
            {
                // The init flag is set before the odds are pushed to the controller.
                m_IsZalneLinFishInit = true;
                m_ZalneLinFishCtrl.RefreshOdds(Odds, Level);
            }
        }

        public LuckyCatCtrl GetLuckyCatCtrl()
        {
            return m_LuckyCatCtrl;
        }

        public SerialDrillCrabCtrl GetSerialDrillCtrl()
        {
            return m_SerialDrillCrabCtrl;
        }

        public string GetNowSpineAnimeName()
        {
            return m_AnimatorHandler.GetAnimationName();
        }

        public bool CheckIsMinBet(int Seat)
        {
            // The main player's seat uses the cached isOverMinBet. Other seats compare their
            // current bet with min_bet.
            bool isMainPlayer = (Seat == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat());

            if (isMainPlayer)
            {
                return isOverMinBet;
            }
            else
            {
                Player player = ValriZo.GameClient.Instance.getGameSystem().getPlayer(Seat);

                // A seat with no player counts as meeting the minimum.
                if (player == null)
                    return true;

                // With min_bet 10, a bet of 10 passes and a bet of 9 returns false.
                if (player.bet_value >= min_bet)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetDrillReadyToShot(bool isReady)
        {
            // The fish goes back to SWIM before the ready flag is stored.
            SetAnimationState(EFishAnimaitonState.SWIM, true);
            m_bIsReadyToShot = isReady;
        }

        public void PlayFlickColor(Color color, float time = 0.12f, int loops = 4, bool isForce = false)
        {
            // Each flicker in m_SpriteFlickers gets the same duration, loop count and force flag.
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                m_SpriteFlickers[i].FlickColor(Color.red, time, loops, isForce);
            }
        }

        public SerialDrillCrabCtrl GetSerialDrillCarbCtrl()
        {
            return m_SerialDrillCrabCtrl;
        }

        public int GetZalnelinFishLevel()
        {
            if (m_ZalneLinFishCtrl)
            {
                return m_ZalneLinFishCtrl.m_Level;
            }
            else
                Debug.LogError("m_ZalneLinFishCtrl = null ");

            // -1 is returned when there is no ZalneLin controller.
            return -1;
        }
    }

}
