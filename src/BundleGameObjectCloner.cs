/*
 * Instantiates objects fetched by name from BundleCtrl under chosen parents. Each entry of
 * m_ActionLabAry decides whether its clone is created during Awake or during Start. Every clone
 * then gets the entry's local scale and position.
 */
using UnityEngine;
/// <summary>
/// 將bundl內的object 顯示出來
/// </summary>
public class BundleGameObjectCloner : MonoBehaviour
{

    #region Private variable
    //彈出的object
    [SerializeField]
    ActionLab[] m_ActionLabAry;

    #endregion


    #region Private methodw
    private void Awake()
    {
        //起來的顯示的
        for (int i = 0; i < m_ActionLabAry.Length; i++)
        {
            if (m_ActionLabAry[i].m_ActionTime == ActionTime.Awake)
            {
                CloneBundleGameObject(m_ActionLabAry[i]);
            }
        }
    }

    void Start()
    {
        //起來在顯示的
        for (int i = 0; i < m_ActionLabAry.Length; i++)
        {
            if (m_ActionLabAry[i].m_ActionTime == ActionTime.Start)
            {
                CloneBundleGameObject(m_ActionLabAry[i]);
            }
        }
    }

    /// <summary>
    /// Get source GameObject From BundleCtrl
    /// </summary>
    /// <param name="_ActionLab"></param>
    private void CloneBundleGameObject(ActionLab _ActionLab)
    {
        // Entries with no name or no parent are skipped without any log.
        if (string.IsNullOrEmpty(_ActionLab.m_sBundleGameObjectName) || _ActionLab.m_CreateRoot == null)
        {
            return;
        }
        // The as-cast yields null when the resource is not a GameObject, so the null check covers
        // that case as well as a null result.
        GameObject _SourceGameObject = BundleCtrl.Instance.GetResObject(_ActionLab.m_sBundleGameObjectName) as GameObject;
        //因 BundleCtrl 如果有對應的檔名 會回傳 audiostream 故此才會有 null
        if (_SourceGameObject == null)
        {
            Debug.LogError(_ActionLab.m_sBundleGameObjectName + "  is not in BundleCtrl !!!!!");
            return;
        }
        // The clone is placed relative to m_CreateRoot, and its local scale and position are then
        // overwritten with the entry's values.
        GameObject _GameObject = Instantiate(_SourceGameObject, _ActionLab.m_CreateRoot);

        _GameObject.transform.localScale = _ActionLab.m_LocalScale;
        _GameObject.transform.localPosition = _ActionLab.m_LocalPosition;
    }

    #endregion

    #region Private class

    /// <summary>
    /// Serializable so entries can be edited in the Inspector; the defaults give no offset and unit
    /// scale.
    /// </summary>
    [System.Serializable]
    public class ActionLab
    {
        /// <summary>
        /// 放在...底下
        /// </summary>
        public Transform m_CreateRoot;
        /// <summary>
        /// 出現的時候
        /// </summary>
        public ActionTime m_ActionTime;
        /// <summary>
        /// 出來物件的名字
        /// </summary>
        public string m_sBundleGameObjectName = string.Empty;
        /// <summary>
        /// 出來的座標偏移位置
        /// </summary>
        public Vector3 m_LocalPosition = Vector3.zero;
        /// <summary>
        /// 出來的大小
        /// </summary>
        public Vector3 m_LocalScale = Vector3.one;
    }

    /// <summary>
    /// Chooses whether an entry's clone is created in this object's Awake or in its Start; Awake
    /// entries exist before this object's Start runs.
    /// </summary>
    public enum ActionTime
    {
        Awake,
        Start
    }

    #endregion
}
