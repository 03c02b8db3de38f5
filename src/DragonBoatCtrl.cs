/*
 * Singleton that asks the server for group-competition rank data through NetCnct and passes the
 * reply to subscribers through the OnGetDragonBoatData delegate. The reply callback drops failed,
 * data-less or inactive-event responses. When armed, it first shows a one-shot notification popup
 * and then invokes the delegate with the inner "data" object. A second command sends a fake spin,
 * whose reply is only checked for a failed status.
 */
using UnityEngine;
using System.Collections;
using Ark;

public class DragonBoatCtrl
{

    private static DragonBoatCtrl Instance = new DragonBoatCtrl();

    public static DragonBoatCtrl _Instance
    {
        get
        {
            return Instance;
        }
    }

    public delegate void GetDragonBoatData(JSON _DataJS);
    /// <summary>
    /// Subscribers receive the inner "data" object rather than the whole reply, and each call site
    /// checks the delegate for null first.
    /// </summary>
    public GetDragonBoatData OnGetDragonBoatData;

    private NetCnct m_Ctrl = NetCnct.Instance;


    public void SendGetDragonBoatData()
    {
        JSON DataJS = new JSON();

        m_Ctrl.SendCmd(CMD.GET_GROUP_COMPETITION_RANK, DataJS, SendGetDragonBoatDataCallBack);
    }

    /// <summary>
    /// One-shot flag: when set, the next active reply opens the notification popup, and the flag is
    /// then cleared so later replies don't reopen it.
    /// </summary>
    private bool m_isUSingNotificationNext = false;
    public void UsingNotificationNext(bool _isValue)
    {
        m_isUSingNotificationNext = _isValue;
    }

    public void SendGetDragonBoatDataCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed status is only logged, and subscribers receive nothing for that request.
        if (status != ArkClient.ResultStatus.GOOD)
        {
            ArkDebug.LogError("SendGetDragonBoatDataCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
        // The empty catch swallows any exception thrown while reading the reply or by a
        // subscriber. A subscriber that throws also stops the rest of the delegate chain.
        try
        {
            JSON dataJS = (JSON)cmdData["data"];
            if (dataJS != null)
            {
                bool isActive = dataJS.ToBoolean("is_activity_start");
                if (!isActive)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            if (m_isUSingNotificationNext)
            {
                m_isUSingNotificationNext = false;
                PopUpMessageCtrl.ShowGroupCompetitionMessage(PopUpMessageCtrl.SocialPanelMessageType.DRAGONBOAT_NOTIFICATION_MESSAGE, dataJS, true);
            }


            if (OnGetDragonBoatData != null)
            {
                OnGetDragonBoatData(dataJS);
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Sends an empty request; the reply is used only to log a failed status.
    /// </summary>
    public void SendFakeSpin()
    {
        JSON DataJS = new JSON();
        m_Ctrl.SendCmd(CMD.GROUP_COMPETITION_FAKE_SPIN, DataJS, SendFakeSpinCallBack);
    }

    public void SendFakeSpinCallBack(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.GOOD)
        {
            ArkDebug.LogError("SendGetDragonBoatDataCallBack callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
        
    }


    /// <summary>
    /// Replays the given data to subscribers after half a second. As a coroutine it has to be
    /// started from a MonoBehaviour, since this class is not one.
    /// </summary>
    public IEnumerator TestFunction(JSON _DataJS)
    {
        yield return new WaitForSeconds(0.5f);

        if(OnGetDragonBoatData != null)
        {
            OnGetDragonBoatData.Invoke(_DataJS);
        }
    }

}
