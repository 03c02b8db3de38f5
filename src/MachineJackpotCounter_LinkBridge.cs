/*
 * Holds a second set of normal and secondary effect objects and toggles them on request from
 * MachineJackpotCounter_Link, keeping its own state.
 */
using UnityEngine;

/// <summary>
/// 依JP值的改變loop切換的特效
/// </summary>
public class MachineJackpotCounter_LinkBridge : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.GameObject[] m_NormalEffectObjAry;      // 一般JP依JP值的改變loop切換的特效
    [SerializeField]
    private UnityEngine.GameObject[] m_SecondaryEffectObjAry;   // 特別JP依JP值的改變loop切換的特效
    
    private bool m_isEffectEnable = false;
    
    public void SetSceondaryEffectEnabled(bool _isEnabled)
    {
        // Returns early when nothing changes, so objects are toggled only on transitions. The flag
        // starts false, so an initial false request does nothing.
        if (m_isEffectEnable == _isEnabled)
        {
            return;
        }
        m_isEffectEnable = _isEnabled;
        if (m_SecondaryEffectObjAry != null)
        {
            for (int i = 0; i < m_SecondaryEffectObjAry.Length; ++i)
            {
                m_SecondaryEffectObjAry[i].SetActive(_isEnabled);
            }
            
            for (int i = 0; i < m_NormalEffectObjAry.Length; ++i)
            {
                m_NormalEffectObjAry[i].SetActive(!_isEnabled);
            }
        }
    }
}
