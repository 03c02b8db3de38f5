using UnityEngine;

/// <summary>
/// A button that can collect "coin everywhere" rewards for one event key. It registers with
/// CollectRewardCtrl while enabled; the controller shows it while the server lists the key as
/// collectable, a click sends COLLECT_COIN_EVERYWHERE, and the reply flies the coins from here to
/// the fly target (the top bar's coin symbol).
/// </summary>
public class CollectRewardSubObject : MonoBehaviour
{
    [SerializeField] private string m_sKey = string.Empty;
    [SerializeField] private GameObject m_ActiveObj;         // shown while the reward can be collected
    [SerializeField] private Transform m_FlyCoinTargetTf;

    private bool m_bIsRegistered = false;

    void OnEnable()
    {
        RegisterAction();
    }

    void OnDisable()
    {
        if (m_bIsRegistered)
        {
            CollectRewardCtrl._Instance.RemoveSubObject(m_sKey);
            m_bIsRegistered = false;
        }
    }

    public void SetKey(string _sKey)
    {
        if (m_bIsRegistered && _sKey != m_sKey)
        {
            CollectRewardCtrl._Instance.RemoveSubObject(m_sKey);
            m_bIsRegistered = false;
        }
        m_sKey = _sKey;
    }

    /// <summary>Registers under the current key even when already enabled (the key was set after OnEnable).</summary>
    public void ForceRegisterAction()
    {
        m_bIsRegistered = false;
        RegisterAction();
    }

    private void RegisterAction()
    {
        if (m_bIsRegistered || string.IsNullOrEmpty(m_sKey))
            return;
        m_bIsRegistered = true;
        if (CollectRewardCtrl._Instance.AddSubObject(m_sKey, this))
            ActiveSubObject();
        else
            DeactiveSubObject();
    }

    public void SetFlyCoinTargetTf(Transform _Target)
    {
        m_FlyCoinTargetTf = _Target;
    }

    public void ActiveSubObject()
    {
        if (m_ActiveObj != null)
            m_ActiveObj.SetActive(true);
    }

    public void DeactiveSubObject()
    {
        if (m_ActiveObj != null)
            m_ActiveObj.SetActive(false);
    }

    /// <summary>Asks the server for the reward only while the key is collectable.</summary>
    public void SendCollectReward()
    {
        if (CollectRewardCtrl._Instance.CheckActiveStateByKey(m_sKey))
            CollectRewardCtrl._Instance.SendCollectCoinEverywhere(m_sKey);
    }

    public void PlayCollectEffect(double _dDeltaCoin)
    {
        DeactiveSubObject();
        if (_dDeltaCoin <= 0 || m_FlyCoinTargetTf == null)
            return;
        Vector3 from = transform.position;
        Vector3 to = m_FlyCoinTargetTf.position;
        CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(_dDeltaCoin), new Vector2(from.x, from.y), new Vector2(from.x, from.y + 0.03f), new Vector2(to.x, to.y));
    }
}
