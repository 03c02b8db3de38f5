/*
 * Each of the two public methods plays one named FireStorm sound and does nothing when no
 * AudioManager instance exists. Their parameterless public form lets animation events call them.
 */
using UnityEngine;

namespace JallaNia
{
    public class SkillFireStormAniEvent : MonoBehaviour
    {
        public void FireWordEnter()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound("Firestorm_change01");
            }
        }
        public void FireWordEnter_1()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound("Firestorm_change02");
            }
        }
    }
}
