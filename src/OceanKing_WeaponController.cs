/*
 * Shows one weapon per seat from the Weapons list, indexed by the weapon type value, and plays
 * that weapon's fire animation. Firing sets IsFire and starts, or restarts, a wait of that
 * weapon's WeaponAnimeTime. When the wait ends the flag is cleared. If the weapon is the auto or
 * multiply kind, the controller then asks the weapon system to switch back to the last ordinary
 * weapon, with extra UI and weapon-system calls for the local player. Weapons and WeaponAnimeTime
 * must line up by index, and animators are collected in Start, so Fire must not run before Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using PathologicalGames;

public class OceanKing_WeaponController : MonoBehaviour
{
   
    public int WeaponIndex;
    public SpriteRenderer Ship1;
    public SpriteRenderer Ship2;
    public SpriteRenderer Ship3;
    public SpriteRenderer Ship4;
    public SpriteRenderer GunTube1;
    public SpriteRenderer GunTube2;
    public SpriteRenderer ELetricSphere;

    public List<GameObject> Weapons = new List<GameObject>();
    public List<float> WeaponAnimeTime = new List<float>(); 

    private int                 m_WeaponType;
    /// <summary>
    /// The last weapon that is neither auto nor multiply; it is the target when one of those
    /// special weapons finishes firing.
    /// </summary>
    private int                 m_LastWeapon;
    private bool                IsPlaying = false;
    private List<Animator>      m_Anime = new List<Animator>();
    private float               m_fAnimeTime;
    private float               m_fLastTime;
    private Coroutine           m_WaitCoroutine;

    public void Init(int _Type)
    {
        m_WeaponType = _Type;
        m_LastWeapon = _Type;
        for (int i = 0; i < Weapons.Count; i++)
        {
            // Only the weapon at the given type index is shown, and the last-weapon record starts
            // as that same type.
            if (i == m_WeaponType)
                Weapons[i].SetActive(true);
            else
                Weapons[i].SetActive(false);
        }
    }

    public void ChangeWeapon(int _ChangeType, bool _IsPlayer = false)
    {
        //Change
        Weapons[m_WeaponType].SetActive(false);
        Weapons[_ChangeType].SetActive(true);

        // The newly shown weapon is set to a 1.4 scale on every change.
        Weapons[_ChangeType].transform.localScale = new Vector3(1.4f, 1.4f, 1);
        
        //ELetricSphere
        if (_ChangeType == (int)OceanKing.WeaponType.MultiplyWeapon)
        {
            OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._drill_ready, 1f, _IsPlayer);
        }
        else if (_ChangeType == (int)OceanKing.WeaponType.AutoWeapon)
        {
            OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._drill_ready, 1f, _IsPlayer);
            // The sphere is given _IsPlayer, so it is shown for the player call and hidden
            // otherwise.
            DisplayEletricEffect(_IsPlayer);
        }

        // Records the outgoing weapon only when it is ordinary, so ordinary weapon A, then auto,
        // then multiply, still leaves m_LastWeapon at A.
        if (m_WeaponType != (int)OceanKing.WeaponType.AutoWeapon &&
            m_WeaponType != (int)OceanKing.WeaponType.MultiplyWeapon)
        {
            m_LastWeapon = m_WeaponType;
        }

        m_WeaponType = _ChangeType;
    }

    public void ResetGunRotate()
    {
        OceanKing_WeaponSystem.Instance.ResetGunRotation(WeaponIndex);
    }

    void DisplayEletricEffect(bool _Enable)
    {
        ELetricSphere.gameObject.SetActive(_Enable);
    }

    public void Fire()
    {
        m_Anime[m_WeaponType].SetBool("IsFire", true);
        m_fAnimeTime = WeaponAnimeTime[m_WeaponType];
        m_fLastTime = Time.time;

        if (IsPlaying == false)
        {
            IsPlaying = true;
            m_WaitCoroutine = StartCoroutine(WaitAnimeteFinish());
        }
        else
        {
            // A new shot during a wait stops the pending wait and starts a fresh one, so IsFire
            // clears only after the latest shot's full animation time.
            if (m_WaitCoroutine != null)
                StopCoroutine(m_WaitCoroutine);
            m_WaitCoroutine = StartCoroutine(WaitAnimeteFinish());
        }
    }

    public void SetTransparent(float fTransparent, bool isOtherPlayer)
    {
        Ship1.color = new Color(1f, 1f, 1f, fTransparent);
        Ship2.color = new Color(1f, 1f, 1f, fTransparent);
        Ship3.color = new Color(1f, 1f, 1f, fTransparent);
        GunTube1.color = new Color(1f, 1f, 1f, fTransparent);
        GunTube2.color = new Color(1f, 1f, 1f, fTransparent);
        // Ship4 ignores fTransparent: it is fully hidden for other players and opaque for the
        // local one.
        if (isOtherPlayer)
        {
            Ship4.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            Ship4.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    void UpdateAnimeState()
    {
        m_Anime[m_WeaponType].SetBool("IsFire", false);
        if (m_WeaponType == (int)OceanKing.WeaponType.AutoWeapon)
        {
            // Switching back goes through the weapon system, with an empty string as the third
            // argument.
            OceanKing_WeaponSystem.Instance.ChangeWeapon(WeaponIndex, m_LastWeapon, string.Empty);
            if (WeaponIndex == OceanKing_WeaponSystem.Instance.PlayerID)
            {
                OceanKing_UIPlayerControl.Instance.SetToRecordAutoPlay();
                OceanKing_WeaponSystem.Instance.OnGunAnimeEnd(WeaponIndex);
            }
        }
        else if (m_WeaponType == (int)OceanKing.WeaponType.MultiplyWeapon)
        {
            OceanKing_WeaponSystem.Instance.ChangeWeapon(WeaponIndex, m_LastWeapon, string.Empty);
            if (WeaponIndex == OceanKing_WeaponSystem.Instance.PlayerID)
            {
                OceanKing_UIPlayerControl.Instance.SetToRecordAutoPlay();
                OceanKing_WeaponSystem.Instance.OnGunAnimeEnd(WeaponIndex);
            }
        }
        // Stays at -1 until the next Fire sets a real duration.
        m_fAnimeTime = -1;
    }

    IEnumerator WaitAnimeteFinish()
    {
        // The duration is read once, when the coroutine starts.
        yield return new WaitForSeconds(m_fAnimeTime);

        UpdateAnimeState();
        IsPlaying = false;
        m_WaitCoroutine = null;
    }


    // Use this for initialization
    void Start()
    {
        foreach(GameObject Weapon in Weapons)
        {
            // Adds one animator per weapon in the same order, so m_Anime[m_WeaponType] matches
            // Weapons[m_WeaponType]; a weapon without an Animator adds null.
            m_Anime.Add(Weapon.GetComponent<Animator>());
        }
    }
}
