/*
 * A shared singleton asks the server to enter a normal game with a chosen bet. SendEnterNormalGame
 * packs the game id, uid and selected bet into a JSON and sends it through NetCnct's shared
 * instance. EnterNormalGameCallback is the reply handler, and it only logs that it started and
 * ended.
 */
using UnityEngine;

public class MachineSelectBetMessageCtrl
{
    static MachineSelectBetMessageCtrl _Instance = new MachineSelectBetMessageCtrl();
    public static MachineSelectBetMessageCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    NetCnct m_NetCnct = NetCnct.Instance;

    #region Send Method
    public void SendEnterNormalGame(string _sMachineID, string _iUID, int _iSelect)
    {
        Debug.Log(" == SendEnterNormalGame == ", Debug.PrintLevel.all);

        JSON data = new JSON();
        data["game_id"] = _sMachineID;
        data["uid"] = _iUID;
        // The bet selection is sent as an int under "select_bet_id", alongside the string ids.
        data["select_bet_id"] = _iSelect;

        m_NetCnct.SendCmd(CMD.ENTER_NORMAL_GAME, data, new Ark.ArkClient.ArkCallback(EnterNormalGameCallback), CmdData.LEVEL.NOMRAL, 0f);
    }

    public void EnterNormalGameCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        Debug.Log(" == EnterNormalGameCallback == Start", Debug.PrintLevel.all);

        Debug.Log(" == EnterNormalGameCallback == End", Debug.PrintLevel.all);
    }
    #endregion Send Method
}
