/*
 * Toggles which of two level-up displays is visible when the object wakes, matching the level-up
 * type in the shared level-up controller's data.
 */
using UnityEngine;

// 關卡升級類型
public class LevelUpTypeMono : MonoBehaviour
{
    public GameObject m_LvUpWithMaxBetUpObj;
    public GameObject m_LvUpWithoutMaxBetUpObj;

    void Awake()
    {
        if (this.m_LvUpWithMaxBetUpObj == null || this.m_LvUpWithoutMaxBetUpObj == null)
        {
            Debug.LogError("m_LvUpWithMaxBetUpObj: " + this.m_LvUpWithMaxBetUpObj + ", m_LvUpWithoutMaxBetUpObj" + this.m_LvUpWithoutMaxBetUpObj);
            return;
        }

        if (LevelUpCtrl.Instance.LvUpData != null)
        {
            // Each object is active only when its type matches, so any other type value leaves
            // both hidden.
            this.m_LvUpWithMaxBetUpObj.gameObject.SetActive(LevelUpCtrl.Instance.LvUpData.m_LevelUpType == LevelUpType.WithMaxBetUp);
            this.m_LvUpWithoutMaxBetUpObj.gameObject.SetActive(LevelUpCtrl.Instance.LvUpData.m_LevelUpType == LevelUpType.WithoutMaxBetUp);
        }
        else
        {
            Debug.LogError("no Level Up Data");
        }
    }
}
