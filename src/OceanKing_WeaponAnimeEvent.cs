/*
 * Animation event hooks that switch the given Animator's IsFire flag on and off.
 */
using UnityEngine;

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
