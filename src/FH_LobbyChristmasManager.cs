/*
 * Turns the lobby's Christmas decorations on or off once at Start from the holiday and night flags
 * in ArgsCtrl. Three object groups are handled: day-only, night-only and shared; during the
 * holiday, day shows day plus shared, night shows night plus shared, and outside it all three
 * groups are hidden. SwitchDayAndNight flips IsDay and applies the same pattern.
 */
using UnityEngine;

public class FH_LobbyChristmasManager : MonoBehaviour
{
    #region Property
    /// <summary>
    /// Copied once at Start; later changes to the ArgsCtrl flag are not picked up.
    /// </summary>
    private bool m_IsChritmas;
    public GameObject[] m_DayChristmasObject;
    public GameObject[] m_NightChristmasObject;
    public GameObject[] m_ChristmasObject;
    /// <summary>
    /// Set only while the holiday is on; outside it keeps its inspector value.
    /// </summary>
    public bool IsDay;
    #endregion

    #region UnityFunc
    // Use this for initialization
    void Start ()
    {
        m_IsChritmas = ArgsCtrl.Instance.m_bIsXmas;
        CheckChristmas();
    }
	#endregion

    #region Testfunc
	public FishHunterRoomMenu fishHunterRoomMenu;
    [SerializeField]private bool m_bCheet;
    #endregion

    #region Func
    void CheckChristmas()
    {
        if (m_IsChritmas)
        {
            if (!ArgsCtrl.Instance.m_bIsNight)
            {
                IsDay = true;
                OpenChristmasDayObject(true);
                OpenChristmasNightObject(false);
                OpenChristmasObject(true);
            }
            else
            {
                IsDay = false;
                OpenChristmasDayObject(false);
                OpenChristmasNightObject(true);
                OpenChristmasObject(true);
            }
        }
        else
        {
            OpenChristmasDayObject(false);
            OpenChristmasNightObject(false);
            OpenChristmasObject(false);
        }
    }
    /// <summary>
    /// Each of the three Open methods skips null slots and calls SetActive only on objects whose
    /// state differs.
    /// </summary>
    void OpenChristmasDayObject(bool _open)
    {
        for (int i = 0; i < m_DayChristmasObject.Length; i++)
        {
            if (m_DayChristmasObject[i] != null)
            {
                if (m_DayChristmasObject[i].activeSelf != _open)
                {
                    m_DayChristmasObject[i].SetActive(_open);
                }
            }
        }
    }
    void OpenChristmasNightObject(bool _open)
    {
        for (int i = 0; i < m_NightChristmasObject.Length; i++)
        {
            if (m_NightChristmasObject[i] != null)
            {
                if (m_NightChristmasObject[i].activeSelf != _open)
                {
                    m_NightChristmasObject[i].SetActive(_open);
                }
            }
        }
    }
    void OpenChristmasObject(bool _open)
    {
        for (int i = 0; i < m_ChristmasObject.Length; i++)
        {
            if (m_ChristmasObject[i] != null)
            {
                if (m_ChristmasObject[i].activeSelf != _open)
                {
                    m_ChristmasObject[i].SetActive(_open);
                }
            }
        }
    }

    /// <summary>
    /// Relies on IsDay holding the current state, and turns the shared group plus one time-of-day
    /// group on even outside the holiday.
    /// </summary>
    void SwitchDayAndNight()
    {
        IsDay = !IsDay;
        if (IsDay)
        {
            OpenChristmasDayObject(true);
            OpenChristmasNightObject(false);
            OpenChristmasObject(true);
        }
        else
        {
            OpenChristmasDayObject(false);
            OpenChristmasNightObject(true);
            OpenChristmasObject(true);
        }
    }
    #endregion
}
