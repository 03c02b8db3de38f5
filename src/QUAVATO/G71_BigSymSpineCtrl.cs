/*
 * Plays a large symbol's Spine animation, chosen by where the symbol sits. ShowAnima initializes
 * the skeleton on first use, offsets it and mirrors it horizontally on wheel 0. It then maps
 * sorted indices 2 to 6 onto one of five one-shot clips on track 0. Disabling moves the skeleton
 * back near the origin, and destroying clears its tracks.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using QUAVATO;

namespace QUAVATO
{
    public class G71_BigSymSpineCtrl : MonoBehaviour
    {
        private SkeletonAnimation m_SpineObj;

        private void Awake()
        {
            // Taken from the first SkeletonAnimation on this object or its children; the other
            // methods assume one exists.
            m_SpineObj = GetComponentInChildren<SkeletonAnimation>();
        }

        private void OnDestroy()
        {
            if (m_SpineObj.state != null)
            {
                m_SpineObj.state.ClearTracks();
            }
        }

        private void OnDisable()
        {
            m_SpineObj.transform.localPosition = new Vector3(0.01f, 0f);
        }

        public void ShowAnima(int WheelIndex, int SymbolIndex)
        {
            // Initialize(true) builds the animation state when it is still missing, so the
            // SetAnimation calls below have a state to use.
            if (m_SpineObj.state == null)
            {
                m_SpineObj.Initialize(true);
            }

            m_SpineObj.transform.localPosition = new Vector3(1f, 0f);

            // Wheel 0 mirrors the X axis with a scale of -1; every other wheel restores a scale of
            // 1.
            if (WheelIndex == 0)
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
            }

            // Index 2 picks Down02, 3 picks Down01, 4 plays AllShow, 5 picks Up01 and 6 picks
            // Up02; any other index leaves the current animation untouched.
            if (SymbolIndex == 2)
            {
                PlayDownTwo();
            }
            else if (SymbolIndex == 3)
            {
                PlayDownOne();
            }
            else if (SymbolIndex == 4)
            {
                PlayAll();

            }
            else if (SymbolIndex == 5)
            {
                PlayUpOne();
            }
            else if (SymbolIndex == 6)
            {
                PlayUpTwo();
            }

        }

        private void PlayUpOne()
        {
            m_SpineObj.state.SetAnimation(0, "Up01", false);
            // Update(0) applies the new animation at once without advancing time.
            m_SpineObj.Update(0);
        }

        private void PlayUpTwo()
        {
            m_SpineObj.state.SetAnimation(0, "Up02", false);
            m_SpineObj.Update(0);
        }

        private void PlayAll()
        {
            m_SpineObj.state.SetAnimation(0, "AllShow", false);
            m_SpineObj.Update(0);
        }

        private void PlayDownOne()
        {
            m_SpineObj.state.SetAnimation(0, "Down01", false);
            m_SpineObj.Update(0);
        }

        private void PlayDownTwo()
        {
            m_SpineObj.state.SetAnimation(0, "Down02", false);
            m_SpineObj.Update(0);
        }

        private void PlayEmpty()
        {
            m_SpineObj.state.SetAnimation(0, "Empty", false);
            m_SpineObj.Update(0);
        }

        private bool CheckNearByValue(float Now, float Value)
        {
            // Example: 1.05 against 1 gives a difference of 0.05, which is under 0.1, so the
            // result is true.
            if (Mathf.Abs(Now - Value) < 0.1f)
            {
                return true;
            }
            return false;
        }

    }
}
