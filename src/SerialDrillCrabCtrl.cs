/*
 * Passes drill readiness to the linked Fish2D, toggles the paralysis effect object and exposes the
 * firing point transform.
 */
using UnitySteer2D.Behaviors;
using UnityEngine;

public class SerialDrillCrabCtrl : MonoBehaviour
{
    public Fish2D m_SerialDrillCrab;

    public Transform m_FirePos;
    public Transform GetFirePos()
    {
        return m_FirePos;
    }
    [SerializeField] private GameObject MalfunctionParalysis;

    public void SetDrillReadyToShot()
    {
        m_SerialDrillCrab.SetDrillReadyToShot(true);
    }

    /// <summary>
    /// Passes false, the counterpart of SetDrillReadyToShot.
    /// </summary>
    public void SetaDrillNotReadyToShot()
    {
        m_SerialDrillCrab.SetDrillReadyToShot(false);
    }
    public void SetMalfunctionParalysisActivte(bool isActive)
    {
        MalfunctionParalysis.SetActive(isActive);
    }
}
