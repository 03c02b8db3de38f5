/*
 * Spins its object by m_RotateDirection Euler degrees every frame, but only after a delay. Each
 * enable resets rotation to identity and sets m_IsActive, which holds rotation off until
 * WaitForRotate clears it m_WaitTime seconds later.
 */
using System.Collections;

using DG.Tweening;
using UnityEngine;

//連錘魚子彈
public class BulletRotation : MonoBehaviour
{

    [SerializeField]
    float m_WaitTime;//開始旋轉前的等待時間
    [SerializeField]
    Vector3 m_RotateDirection;//旋轉方向
    [SerializeField]
    bool m_IsActive;

    void Start()
    {
        gameObject.transform.rotation = Quaternion.identity;
    }

    void Update()
    {
        if (gameObject.activeInHierarchy == true && !m_IsActive)
        {
            gameObject.transform.Rotate(m_RotateDirection);
        }
    }

    IEnumerator WaitForRotate()
    {
        yield return new WaitForSeconds(m_WaitTime);
        m_IsActive = false;
    }

    private void OnEnable()
    {
        gameObject.transform.rotation = Quaternion.identity;
        m_IsActive = true;
        StartCoroutine(WaitForRotate());
    }

}
