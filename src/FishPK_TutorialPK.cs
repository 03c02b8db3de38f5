/*
 * Runs a one-time tutorial for PK mode that walks the player through two hints for their side of
 * the table. The first call to Info stores a PlayerPrefs flag, shows the mask with the bullet
 * hint, and starts a 5-second timer. Stage advances when that timer fires or when ClickBtn is
 * pressed, whichever comes first. Stage 0 swaps the bullet hint for the weapon hint, and stage 1
 * hides everything. NextStage always holds the running timer, so a click can cancel it before it
 * fires.
 */
using System.Collections;
using UnityEngine;

public class FishPK_TutorialPK : MonoBehaviour
{
    public GameObject m_Mask;
    public GameObject m_LBulletInfo;
    public GameObject m_RBulletInfo;
    public GameObject m_LWeaponInfo;
    public GameObject m_RWeaponInfo;

    Coroutine NextStage;
    int Stage;
    int Seat = -1;

    public void Info(int seat)
    {
        // Once the flag below is stored, later calls skip the whole tutorial.
        if (PlayerPrefs.GetString("PK_FistTime") != "No")
        {
            PlayerPrefs.SetString("PK_FistTime", "No");

            Seat = seat;
            Stage = 0;

            m_Mask.SetActive(true);
            // Seat 0 uses the left-side objects, and any other seat uses the right-side objects.
            if (Seat == 0)
            {
                m_LBulletInfo.SetActive(true);
            }
            else
            {
                m_RBulletInfo.SetActive(true);
            }
            NextStage = StartCoroutine(TimeLeft());
        }
    }

    public void ClickBtn()
    {
        // Cancels the pending timer so that the same step is not run a second time when it
        // expires.
        StopCoroutine(NextStage);
        if (Stage == 0)
        {
            StepWeapon(true);
        }
        else if (Stage == 1)
        {
            StepCloseAll();
        }
    }

    IEnumerator TimeLeft()
    {
        yield return new WaitForSeconds(5.0f);

        if (Stage == 0)
        {
            StepWeapon(true);
        }
        else if (Stage == 1)
        {
            StepCloseAll();
        }
    }

    void StepWeapon(bool IsOpen)
    {
        if (Seat == 0)
        {
            m_LBulletInfo.SetActive(!IsOpen);
            m_LWeaponInfo.SetActive(IsOpen);
        }
        else
        {
            m_RBulletInfo.SetActive(!IsOpen);
            m_RWeaponInfo.SetActive(IsOpen);
        }

        // Stage moves from 0 to 1, so the next timeout or click goes to StepCloseAll.
        Stage += 1;
        NextStage = StartCoroutine(TimeLeft());
    }

    /// <summary>
    /// No new timer is started here, so the sequence ends with this step.
    /// </summary>
    void StepCloseAll()
    {
        if (Seat == 0)
        {
            m_LBulletInfo.SetActive(false);
            m_LWeaponInfo.SetActive(false);
        }
        else
        {
            m_RBulletInfo.SetActive(false);
            m_RWeaponInfo.SetActive(false);
        }

        m_Mask.SetActive(false);
    }
}
