/// <summary>
/// Collects completed sub-achievement IDs in a first-in, first-out queue and tells listeners that
/// achievement HUDs are waiting. IDs arrive in one of two ways: from a server reply whose "data"
/// object holds a "sub_achievement_id_complete" array, or from an object that holds that array
/// directly. Both paths gather the IDs into a list and pass it to ShowAcievementHUDByID, which
/// queues them and raises OnAchievementHUD with true. Consumers then take one entry at a time
/// through GetHUDUnitDataByID, which dequeues an ID and looks up its display data. A single shared
/// instance holds the queue, so callers that go through Instance feed and drain the same one.
/// </summary>
public class AchievementHUDCtrl
{
    public delegate void AchievementHUD(bool _isOn);
    /// <summary>
    /// Listeners registered here are raised only through StartShowHUD; with none registered, IDs
    /// still queue up but nothing is signalled.
    /// </summary>
    public AchievementHUD OnAchievementHUD;

    public AchievementHUDCtrl() { }
    /// <summary>
    /// Created when the type loads; the constructor is public, so other instances with their own
    /// separate queues can still be made.
    /// </summary>
    private static AchievementHUDCtrl _Instance = new AchievementHUDCtrl();
    public static AchievementHUDCtrl Instance
    {
        get { return _Instance; }
    }

    /// <summary>
    /// Holds IDs in arrival order until GetHUDUnitDataByID dequeues them; duplicates are kept, and
    /// only null or empty IDs are turned away by AddDataToQueue.
    /// </summary>
    private System.Collections.Generic.Queue<string> m_sHUDTextQueue = new System.Collections.Generic.Queue<string>();

    /// <summary>
    /// 由ID列表顯示Achievement
    /// </summary>
    /// <param name="_sIDList"></param>
    public void ShowAcievementHUDByID(System.Collections.Generic.List<string> _sIDList)
    {
        // A null or empty list returns before anything is queued or signalled.
        if (_sIDList == null || _sIDList.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < _sIDList.Count; i++)
        {
            // Empty entries are skipped, so for ["a", "", "b"] two IDs are queued.
            if (!string.IsNullOrEmpty(_sIDList[i]))
            {
                Debug.LogError("Complete ac : " + _sIDList[i]);
                AddDataToQueue(_sIDList[i]);
            }
        }

        // The count includes IDs left over from earlier calls, so the signal fires whenever
        // anything is waiting, even if this call added nothing.
        if (OnAchievementHUD != null && m_sHUDTextQueue != null && m_sHUDTextQueue.Count > 0)
        {
            StartShowHUD(true);
        }
    }

    /// <summary>
    /// 解析物件,取得data部分,並解析出Message
    /// </summary>
    /// <param name="_JsonData"></param>
    public void ResolveAcievementData(JSON _JsonData)
    {
        // Nothing is parsed when the input is null or ArgsCtrl's achievement display switch is
        // off, so IDs in such a reply are dropped rather than kept for later.
        if (_JsonData == null || !ArgsCtrl.Instance.m_isDisplayAchievement)
        {
            return;
        }

        System.Collections.Generic.List<string> _idList = new System.Collections.Generic.List<string>();
        try
        {
            // check data exist
            if (!_JsonData.fields.ContainsKey("data"))
            {
                return;
            }

            if (_JsonData.fields["data"] == null)
            {
                return;
            }

            // A "data" value whose runtime type is generic is not read as an object, and the
            // method ends without queuing anything.
            if (_JsonData.fields["data"].GetType().IsGenericType)
            {
                return;
            }

            JSON _ArkDataJson = _JsonData.ToJSON("data");

            if (_ArkDataJson == null || !_ArkDataJson.fields.ContainsKey("sub_achievement_id_complete"))
            {
                return;
            }

            string[] _sTypeArray = _ArkDataJson.ToArray<string>("sub_achievement_id_complete");
            if (_sTypeArray != null && _sTypeArray.Length > 0)
            {
                for (int i = 0; i < _sTypeArray.Length; i++)
                {
                    _idList.Add(_sTypeArray[i]);
                }
            }

            if (_idList != null && _idList.Count > 0)
            {
                ShowAcievementHUDByID(_idList);
            }
        }
        catch (System.Exception e)
        {
            // Any exception is logged together with the serialized input instead of reaching the
            // caller.
            Debug.LogError("Error in AchievementCtrl : ResolveAcievementData \n" + e.ToString() + "\n\n\n" + _JsonData.serialized);
        }
    }

    /// <summary>
    /// 解析物件,取得ID部分,並解析出Message
    /// </summary>
    /// <param name="_JsonData"></param>
    public void ResolveAcievementDataDirect(JSON _JsonData)
    {
        // Unlike ResolveAcievementData, this path ignores ArgsCtrl's display switch and expects
        // the array at the top level of the given object.
        if (_JsonData == null)
        {
            return;
        }
        try
        {   
            System.Collections.Generic.List<string> _idList = new System.Collections.Generic.List<string>();
            string[] _sTypeArray = _JsonData.ToArray<string>("sub_achievement_id_complete");
            if (_sTypeArray != null && _sTypeArray.Length > 0)
            {
                for (int i = 0; i < _sTypeArray.Length; i++)
                {
                    _idList.Add(_sTypeArray[i]);
                }
            }

            if (_idList != null && _idList.Count > 0)
            {
                ShowAcievementHUDByID(_idList);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error in AchievementCtrl : ResolveAcievementData \n" + e.ToString());
        }
    }

    /// <summary>
    /// 加入資料, 到Queue
    /// </summary>
    /// <param name="_sID"></param>
    public bool AddDataToQueue(string _sID)
    {
        // Returns whether the ID was queued; null or empty IDs are refused with false.
        if (!string.IsNullOrEmpty(_sID))
        {
            m_sHUDTextQueue.Enqueue(_sID);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 由ID取得HUD的資料, 到AchievementDataCenter那邊取物件的文字資料
    /// </summary>
    /// <returns></returns>
    public AchievementHUDData GetHUDUnitDataByID()
    {
        // Returns null when the queue is empty or when an exception is thrown.
        try
        {
            // A fresh data object is passed to AchievementDataCenter.GetHUDData, and whatever that
            // call returns is handed back.
            AchievementHUDData _hudData = new AchievementHUDData();
            if (m_sHUDTextQueue != null && m_sHUDTextQueue.Count > 0)
            {
                // The ID leaves the queue before the lookup, so if the lookup throws, the catch
                // below logs the error and that ID is not tried again.
                string _sCurrID = m_sHUDTextQueue.Dequeue();                
                _hudData = AchievementDataCenter.Instance.GetHUDData(_sCurrID, _hudData);
                return _hudData;
            }
            else
            {
                return null;
            }            
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error in AchievementCtrl : GetHUDUnitData \n" + e.ToString());
        }
        return null;
    }

    public void StartShowHUD(bool _isStart)
    {
        // Raises OnAchievementHUD with the given flag; does nothing when no listener is
        // registered.
        if (OnAchievementHUD != null)
        {
            OnAchievementHUD(_isStart); 
        }
    }
}
