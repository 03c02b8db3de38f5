/*
 * Plays the Spine animations of one wild symbol and picks the clip name from the wild's id,
 * multiplier and all-flag. Init builds the name, PlayInto plays it once and raises
 * Event_PlayIntoFinished when it completes, and PlayBingo switches to a looping version. Enabling
 * or disabling the object resets track 0 to Empty.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System;

namespace QUAVATO
{
    public class G77_WildSymCtrl : MonoBehaviour
    {
        public System.Action<G77_WildSymCtrl> Event_PlayIntoFinished;

        [SerializeField]
        private SkeletonAnimation m_SpineObj;

        [HideInInspector]
        public int WildIndex;

        private string m_PlayName = string.Empty;

        private void OnDestroy()
        {
            if (m_SpineObj.state != null)
            {
                m_SpineObj.state.Complete -= OnIntoCompleteEvent;
            }
        }

        private void OnEnable()
        {
            PlayEmpty();
        }

        private void OnDisable()
        {
            PlayEmpty();
        }

        /// <summary>
        /// Example: WildID 6 with Multiplier 3 and IsAll true gives All_Blue_X3, while WildID 1
        /// gives Normal whatever the other arguments are.
        /// </summary>
        public void Init(int WildID, int Multiplier = 0, bool IsAll = false)
        {
            m_PlayName = string.Empty;
            if (WildID == 1)
            {
                m_PlayName = "Normal";
            }
            else
            {
                if (IsAll)
                {
                    m_PlayName = "All_";
                }

                if (WildID == 5)
                {
                    m_PlayName += "Red_";
                }
                else if (WildID == 6)
                {
                    m_PlayName += "Blue_";
                }
                else if (WildID == 7)
                {
                    m_PlayName += "Green_";
                }

                if (Multiplier > 0)
                {
                    m_PlayName += "X" + Multiplier;
                }
            }
        }

        public void SetOrder(int OrderIndex)
        {
            m_SpineObj.GetComponent<MeshRenderer>().sortingOrder = OrderIndex;
        }

        public void PlayEmpty()
        {
            if (m_SpineObj.state != null)
            {
                // Turns off looping on a non-Empty clip before Empty replaces it on track 0.
                // Update(0) then applies the change without advancing time.
                if (m_SpineObj.state.GetCurrent(0) != null && m_SpineObj.state.GetCurrent(0).Animation != null && m_SpineObj.state.GetCurrent(0).Animation.Name != "Empty")
                {
                    m_SpineObj.state.GetCurrent(0).Loop = false;
                }
                m_SpineObj.state.SetAnimation(0, "Empty", false);
                m_SpineObj.state.Update(0);
            }
        }

        public void PlayInto()
        {
            CheckSpineInitialized();
            // Removing the handler before adding it keeps repeated calls from subscribing it
            // twice.
            m_SpineObj.state.Complete -= OnIntoCompleteEvent;
            m_SpineObj.state.Complete += OnIntoCompleteEvent;
            m_SpineObj.state.SetAnimation(0, m_PlayName, false);
            m_SpineObj.state.Update(0);
        }

        public void PlayBingo(float PlayTime = 0f)
        {
            CheckSpineInitialized();
            // The _Loop suffix is added only once, so later calls with the name already suffixed
            // do nothing, while Normal loops under its own name. PlayTime sets where in the loop
            // playback starts.
            if (m_PlayName != "Normal" && !m_PlayName.Contains("_Loop"))
            {
                m_PlayName += "_Loop";
                TrackEntry result = m_SpineObj.state.SetAnimation(0, m_PlayName, true);
                result.TrackTime = PlayTime;
            }
            else if (m_PlayName == "Normal")
            {
                TrackEntry result = m_SpineObj.state.SetAnimation(0, m_PlayName, true);
                result.TrackTime = PlayTime;

            }
        }

        public float GetLoopTime()
        {
            if (m_SpineObj.state != null)
            {
                // Position in seconds of the entry currently on track 0.
                return m_SpineObj.state.GetCurrent(0).TrackTime;
            }
            return 0f;
        }

        private void CheckSpineInitialized()
        {
            // The Spine state can be null before the component has initialized, so the play calls
            // create it first.
            if (m_SpineObj.state == null)
            {
                m_SpineObj.Initialize(false);
            }
        }

        private void OnIntoCompleteEvent(TrackEntry trackEntry)
        {
            // Unsubscribing here means the event is raised only once per PlayInto.
            m_SpineObj.state.Complete -= OnIntoCompleteEvent;
            if (Event_PlayIntoFinished != null)
            {
                Event_PlayIntoFinished(this);
            }
        }
    }
}
