/*
 * Relays animation events to their listeners. The two UnityEvents are wired in the inspector,
 * while the sound, background-light and bool delegates are hidden from it and assigned from code.
 * Each relay method does nothing when its target is unassigned, so an animation event can fire
 * safely before any listener is attached.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Cachapon
{
    public class FH_CachaponAniEvent : MonoBehaviour
    {
        public UnityEvent m_MachineEnd;
        public UnityEvent m_AnimationTarget;

        [HideInInspector]
        public System.Action<SoundIndex> m_SoundPlay;

        [HideInInspector]
        public System.Action<bool> m_SwitchBGLight;

        public System.Action <SetBoolType, bool> m_SetBool;

        public void MachineEnd()
        {
            if (m_MachineEnd != null)
                m_MachineEnd.Invoke();
        }

        public void PlayTarget()
        {
            if (m_AnimationTarget != null)
                m_AnimationTarget.Invoke();
        }

        public void PlaySound(SoundIndex _Index)
        {
            if (m_SoundPlay != null)
                m_SoundPlay(_Index);
        }

        public void SwitchBGLight(int _iIndex)
        {
            if(m_SwitchBGLight != null)
            {
                // Only index 1 turns the light on; 0, negatives and every other value turn it off.
                if (_iIndex == 1)
                    m_SwitchBGLight(true);
                else
                    m_SwitchBGLight(false);
            }
        }

        public void SwitchBool(int _iIndex)
        {
            // Indices outside 0..1 are ignored rather than treated as false, and only the WINLIST
            // flag is ever set through this path.
            if (m_SetBool != null && _iIndex >= 0 && _iIndex <= 1)
            {
                SetBoolType _iSetBool = SetBoolType.WINLIST;
                if (_iIndex == 1)
                    m_SetBool(_iSetBool, true);
                else
                    m_SetBool(_iSetBool, false);
            }
        }
    }
}
