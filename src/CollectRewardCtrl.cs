/*
 * Tracks which collect-coin events are live and drives the scene objects registered for them.
 * Sub-objects register by key through AddSubObject. ParserEventListData replaces the live-event
 * list from server JSON, then switches every registered sub-object on or off to match.
 * SendCollectCoinEverywhere posts a collect request. Its callback reads the awarded coin and the
 * new total, plays the matching sub-object's effect, stores the total, schedules a delayed top-bar
 * refresh and drops the event from the live list. The dictionary, the list and the pending refresh
 * are shared through the single eagerly created instance.
 */
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectRewardCtrl
{
    /// <summary>
    /// Created when the class is first used, so _Instance is never null. The public constructor
    /// still allows other instances, each with its own dictionary and list.
    /// </summary>
    private static CollectRewardCtrl m_Instance = new CollectRewardCtrl();

    /// <summary>
    /// Handle of the pending delayed top-bar refresh. PlayEffect stops it before starting a new
    /// one, so rapid collects refresh the bar once, with the latest total.
    /// </summary>
    private Coroutine m_UpdateTopBarCoinCor = null;

    /// <summary>
    /// The first object registered for a key stays until RemoveSubObject.
    /// </summary>
    private Dictionary<string, CollectRewardSubObject> m_SubObjectDic = new Dictionary<string, CollectRewardSubObject>();
    /// <summary>
    /// A copy of the server array, kept as sent, so it can hold duplicates.
    /// </summary>
    private List<string> m_ActiveEventList = new List<string>();

    public CollectRewardCtrl()
    {

    }

    public static CollectRewardCtrl _Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public void TestSendCollectCoinEverywhere(string _sEventKey, string _sTestData)
    {
        JSON _js = new JSON();
        _js["collect_event"] = _sEventKey;
        ArkUtility.StartAsync(TestCollectCoinEverywhereCallback(_sEventKey, _sTestData));
    }

    /// <summary>
    /// Simulates a server reply. After a 2 s wait it parses _sTestData along the same data /
    /// collect_event, collect_coin and user_info / coin path as CollectCoinEverywhereCallback. The
    /// effect and the removal use _sEventKey, not the key read from the data, and no partner event
    /// is sent.
    /// </summary>
    private IEnumerator TestCollectCoinEverywhereCallback(string _sEventKey, string _sTestData)
    {
        yield return new WaitForSeconds(2f);

        JSON _Js = new JSON();
        _Js.serialized = _sTestData;
        JSON _DataJs = _Js.ToJSON("data");

        {
            string _sTestKey = _DataJs.ToString("collect_event");

            if (false == string.IsNullOrEmpty(_sTestKey))
            {
                double _dDeltaCoin = _DataJs.ToDouble("collect_coin");

                // _DataJs now points at the nested object, so collect_coin has to be read before
                // this line.
                _DataJs = _DataJs.ToJSON("user_info");

                double _dUserCoin = _DataJs.ToDouble("coin");

                PlayEffect(_sEventKey, _dDeltaCoin, _dUserCoin);

                RemoveActiveEvent(_sEventKey);
            }
        }
    }

    public void SendCollectCoinEverywhere(string _sEventKey)
    {
        JSON _js = new JSON();
        _js["collect_event"] = _sEventKey;
        NetCnct.Instance.SendCmd(CMD.COLLECT_COIN_EVERYWHERE, _js, CollectCoinEverywhereCallback);
    }

    /// <summary>
    /// On a failed request, a null reply or a reply without collect_event it returns early. The
    /// event then stays live and its sub-object keeps its state.
    /// </summary>
    private void CollectCoinEverywhereCallback(String arkType, ArkClient.ResultStatus status, JSON arkData, String sn, ArkConnModule www, JSON extraLocalData)
    {
        // !ark.ResultStatus.OK = 網路連線能否成功
        if (ArkClient.ResultStatus.OK != status || null == arkData)
        {
            return;
        }

        if (null != arkData)
        {
            JSON _arkData = arkData.ToJSON("data");

            {
                string i_sTestKey = _arkData.ToString("collect_event");

                if (false == string.IsNullOrEmpty(i_sTestKey))
                {
                    double i_dDeltaCoin = _arkData.ToDouble("collect_coin");

                    _arkData = _arkData.ToJSON("user_info");

                    double i_dUserCoin = _arkData.ToDouble("coin");

                    PlayEffect(i_sTestKey, i_dDeltaCoin, i_dUserCoin);

                    RemoveActiveEvent(i_sTestKey);

                    LogCtrl.Instance.SendEventToPartner(LogCtrl.PARTNER_EVENT_ID.CoinEveryCollect);
                }
                else
                {
                    return;
                }
            }
        }
    }

    public int GetSubObjectDicCount
    {
        get
        {
            return m_SubObjectDic.Count;
        }
    }

    public int GetActivteEventListCount
    {
        get
        {
            return m_ActiveEventList.Count;
        }
    }

    /// <summary>
    /// Always returns true, even when coin_everywhere is missing.
    /// </summary>
    public bool ParserEventListData(JSON _JsData)
    {
        string[] _sActiveEventAry = _JsData.ToArray<string>("coin_everywhere");

        ResetActiveEventList(_sActiveEventAry);

        return true;
    }

    public bool CheckActiveStateByKey(string _sKey)
    {
        return m_ActiveEventList.Contains(_sKey);
    }

    private void CheckActiveEvent()
    {
        foreach (KeyValuePair<string, CollectRewardSubObject> _Pair in m_SubObjectDic)
        {
            if (m_ActiveEventList.Contains(_Pair.Key) == true)
            {
                SetActiveObjectByKey(_Pair.Key);
            }
            else
            {
                SetDeactiveObjectByKey(_Pair.Key);
            }
        }
    }

    private void ResetActiveEventList(string[] _sActiveEventAry)
    {
        // A missing array becomes one empty-string entry. After such a reset the list count is 1,
        // and only a sub-object registered under the empty key is switched on.
        if (null == _sActiveEventAry)
        {
            _sActiveEventAry = new string[] { String.Empty };
        }

        // Cleared before refilling, so keys absent from the new array end up deactivated by
        // CheckActiveEvent.
        m_ActiveEventList.Clear();

        for (int i = 0; i < _sActiveEventAry.Length; i++)
        {
            m_ActiveEventList.Add(_sActiveEventAry[i]);
        }

        CheckActiveEvent();
    }

    /// <summary>
    /// Only the list changes. Registered sub-objects keep their current state until the next
    /// ParserEventListData. List.Remove drops only the first occurrence, so a key sent twice stays
    /// live after one collect.
    /// </summary>
    private void RemoveActiveEvent(string _sEventKey)
    {
        if (m_ActiveEventList.Contains(_sEventKey))
        {
            m_ActiveEventList.Remove(_sEventKey);
        }
    }

    /// <summary>
    /// Registering does not switch the object on or off. The caller gets the current live flag and
    /// must apply it. A repeated key keeps the first object but still reports the flag.
    /// </summary>
    public bool AddSubObject(string _sKey, CollectRewardSubObject _CollectRewardSubObject)
    {
        if (m_SubObjectDic.ContainsKey(_sKey) == false)
        {
            m_SubObjectDic.Add(_sKey, _CollectRewardSubObject);
        }

        bool _bIsActive = m_ActiveEventList.Contains(_sKey);

        return _bIsActive;
    }

    public void RemoveSubObject(string _sKey)
    {
        if (m_SubObjectDic.ContainsKey(_sKey))
        {
            m_SubObjectDic.Remove(_sKey);
        }
    }

    private void SetActiveObjectByKey(string _sKey)
    {
        if (m_SubObjectDic.ContainsKey(_sKey))
        {
            SetActiveObject(m_SubObjectDic[_sKey]);
        }
    }

    private void SetActiveObject(CollectRewardSubObject _CollectRewardSubObject)
    {
        _CollectRewardSubObject.ActiveSubObject();
    }

    /// <summary>
    /// The effect plays only for a registered key, but the coin update does not depend on that. If
    /// the delta is 0 or less, _dUserCoin is ignored. Example: delta 200 with total 5200 sets
    /// m_dCoinNum to 5200, and the bar shows it 1.5 s later.
    /// </summary>
    private void PlayEffect(string _sKey, double _dDeltaCoin, double _dUserCoin)
    {
        if (m_SubObjectDic.ContainsKey(_sKey))
        {
            m_SubObjectDic[_sKey].PlayCollectEffect(_dDeltaCoin);
        }

        if (_dDeltaCoin > 0)
        {
            UserData.Instance.m_dCoinNum = _dUserCoin;

            if (m_UpdateTopBarCoinCor != null)
            {
                ArkUtility.StopAsyncByCoroutine(m_UpdateTopBarCoinCor);
            }

            m_UpdateTopBarCoinCor = ArkUtility.StartAsyncAndReturn(UpdateTopbarCoin());
        }
    }

    /// <summary>
    /// m_dCoinNum is read when the wait ends, not when the refresh was scheduled. If no top bar
    /// exists at that moment, the refresh is skipped.
    /// </summary>
    private IEnumerator UpdateTopbarCoin()
    {
        yield return new WaitForSeconds(1.5f);

        if (TopBarMainRoot.Instance != null)
        {
            TopBarMainRoot.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum);
        }
    }

    private void SetDeactiveObjectByKey(string _sKey)
    {
        if (m_SubObjectDic.ContainsKey(_sKey))
        {
            SetDeactiveObject(m_SubObjectDic[_sKey]);
        }
    }

    private void SetDeactiveObject(CollectRewardSubObject _CollectRewardSubObject)
    {
        _CollectRewardSubObject.DeactiveSubObject();
    }
}
