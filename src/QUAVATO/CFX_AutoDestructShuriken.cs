/*
 * Hides or destroys the particle effect's object once its particle system has finished, polling
 * every half second from the moment the component is enabled.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    [RequireComponent(typeof(ParticleSystem))]
    public class CFX_AutoDestructShuriken : MonoBehaviour
    {

        /// <summary>
        /// When true, the object is only deactivated, so enabling it again restarts the check
        /// through OnEnable.
        /// </summary>
        public bool OnlyDeactivate;

        void OnEnable()
        {
            StartCoroutine("CheckIfAlive");
        }

        IEnumerator CheckIfAlive()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                // IsAlive(true) also counts child particle systems.
                if (!GetComponent<ParticleSystem>().IsAlive(true))
                {
                    if (OnlyDeactivate)
                    {
                        this.gameObject.SetActive(false);
                    }
                    else
                        GameObject.Destroy(this.gameObject);
                    break;
                }
            }
        }
    }
}
