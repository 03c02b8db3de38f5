/*
 * Sets the referenced animator's "IsFire" bool to true in OnGunFire and back to false in
 * OnFireEnd.
 */
using UnityEngine;

namespace JallaNia
{
    public class OceanKing_WeaponAnimeEvent : MonoBehaviour
    {
        public Animator _Anime;

        public void OnGunFire()
        {
            _Anime.SetBool("IsFire", true);

        }
        public void OnFireEnd()
        {
            _Anime.SetBool("IsFire", false);

        }
    }
}
