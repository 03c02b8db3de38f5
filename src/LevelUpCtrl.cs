/*
 * A singleton that turns a server reply about the player's level into updates to the shared
 * UserData and the lobby UI. Both DisplayLevelUp and the reply callback of
 * SendTigerSharkLevelUpCmd parse the same "data"/"user_status" JSON into coin, gem, level and exp.
 * Both then branch on the IsLevelUp flag of the static DragonCtrl.s_LobbyDataWithFishHonter: on a
 * level-up they refresh the exp bar and show the level-up popup, and otherwise they advance the
 * bar and tell the lobby the step is finished. Each handler sets that static to null once it is
 * done.
 */
using UnityEngine;
using System;
using Ark;
using System.Collections;

public class LevelUpCtrl
{
    /// <summary>
    /// Built once during static initialization; the private constructor stops any other instance
    /// from being created.
    /// </summary>
    private static readonly LevelUpCtrl _instance = new LevelUpCtrl();
    /// <summary>
    /// Static guard, so Init clears state only on its first call in the process.
    /// </summary>
    private static bool st_bIsInit = false;

    private LvUpInfo m_LevelUpInfo = null;
    /// <summary>
    /// Lv Up
    /// </summary>
    private bool m_bIsLevelUp = false;
    //使用者資料
    private UserData m_user = UserData.Instance;
    //用以發送檔案請求
    private NetCnct m_NetCnct = NetCnct.Instance;

    private LevelUpCtrl()
    {
    }

    public static LevelUpCtrl Instance
    {
        get
        {
            return _instance;
        }
    }

    ~LevelUpCtrl()
    {

    }

    public bool IsLvUp
    {
        get
        {
            return m_bIsLevelUp;
        }
        set
        {
            m_bIsLevelUp = value;
        }
    }

    public LvUpInfo LvUpData
    {
        get
        {
            return m_LevelUpInfo;
        }
        set
        {
            m_LevelUpInfo = value;
        }
    }

    /// <summary>
    /// Calls after the first do nothing. Use Reset to clear the flag and info at any time.
    /// </summary>
    public void Init()
    {
        if (!st_bIsInit)
        {
            st_bIsInit = true;
            m_bIsLevelUp = false;
            m_LevelUpInfo = null;
        }
    }

    public void Reset()
    {
        Debug.Log("Reset  m_bIsLevelUp: " + m_bIsLevelUp );
        m_bIsLevelUp = false;
        m_LevelUpInfo = null;
    }

    #region LV事件
    private void ReceiveLevelUpInfoEventFun(System.Object sender, EventArgs e)
    {
        Debug.Log("LevelUpCtrl ReceiveLevelUpInfoEventFun");
        Debug.Log("LevelUpCtrl ReceiveLevelUpInfoEventFun - end");
    }
    #endregion
    #region Util
    // 把list value 放進 array.  
    private void SetListToArray(System.Collections.IList list, int[] array, int iCount)
    {
        // Copies only up to the smallest of list.Count, array.Length and iCount. For example, with
        // 5 items, an array of 3 and iCount 10, it fills 3 slots and leaves the rest of the array
        // as it was.
        for (int i = 0; i < list.Count && (i < array.Length && i < iCount); i++)
        {
            array[i] = Convert.ToInt32(list[i]);
        }
    }

    private void SetListToArray(System.Collections.IList list, double[] array, int iCount)
    {
        for (int i = 0; i < list.Count && (i < array.Length && i < iCount); i++)
        {
            array[i] = Convert.ToDouble(list[i]);
        }
    }
    #endregion

    public void DisplayLevelUp()
    {
        // Reads the reply that was stored on the shared static before this call, so that static
        // must already be set.
        JSON jmdata = DragonCtrl.s_LobbyDataWithFishHonter.m_ExtraDataJson;
        if (jmdata != null)
        {
            JSON data = jmdata.ToJSON("data");

            JSON userStatus = data.ToJSON("user_status");
            m_user.m_dCoinNum = userStatus.ToDouble("coin");

            // Gem is overwritten only when the key is present; otherwise the earlier value stays.
            if (userStatus.fields.ContainsKey("gem"))
            {
                m_user.m_dGemNum = userStatus.ToDouble("gem");
            }
            m_user.m_iLv = userStatus.ToInt("game_level");
            m_user.m_dExpNum = userStatus.ToDouble("exp");

            // On a level-up, the exp bounds for the new level are read first so the bar and popup
            // use them.
            if (DragonCtrl.s_LobbyDataWithFishHonter.IsLevelUp)
            {
                JSON lv = data.ToJSON("game_level_info");
                m_user.m_dExpMax = lv.ToDouble("next_exp");
                m_user.m_dExpMin = lv.ToDouble("need_exp");
                TopBarMainRoot.MonoRef.UpdateExpBarLevel(m_user.m_iLv);
                MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(m_user.m_dExpMin, m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
                PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, DragonCtrl.s_LobbyDataWithFishHonter.GetDataJS, true, true);
            }
            else
            {
                // Without a level-up, the bar continues with the min and max kept from the last
                // level info, then the lobby is told the step is finished.
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.UpdateExpBarExpContinue(m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
                }
                //沒有autio的話就直接finsh 
                //再call 一次普通的ui receive event   
                if (FishHunterLobbyMain.Instance != null)
                {
                    FishHunterLobbyMain.Instance.LvUpRewardFinish();
                }
    	    }
        }
        // Cleared even when the JSON was null, so the same reply is never handled twice.
        DragonCtrl.s_LobbyDataWithFishHonter = null;
    }

    #region TigerShark機台發送升等指令

    /// <summary>
    /// Sends RESOLVE_TABLE_GAME with a fixed game_id; the reply is handled in
    /// GetTigerSharkLevelUpCallBack.
    /// </summary>
    public void SendTigerSharkLevelUpCmd()
    {
        JSON param = new JSON();
        param["game_id"] = 304;
        m_NetCnct.SendCmd(CMD.RESOLVE_TABLE_GAME, param, GetTigerSharkLevelUpCallBack, CmdData.LEVEL.IGNORE);
    }

    private void GetTigerSharkLevelUpCallBack(string sArkType, Ark.ArkClient.ResultStatus status,
                                                  JSON cmdData, string sSN, ArkConnModule www,
                                                  JSON extraLocalData)
    {
        // The reply is wrapped in the shared static so that IsLevelUp, GetDataJS and GetBalance
        // read this response.
        DragonCtrl.s_LobbyDataWithFishHonter = new LobbyDataWithFishHonter();
        DragonCtrl.s_LobbyDataWithFishHonter.m_ExtraDataJson = cmdData;
        
        JSON jmdata = cmdData;
        if (jmdata != null)
        {
            JSON data = jmdata.ToJSON("data");

            JSON userStatus = data.ToJSON("user_status");
            m_user.m_dCoinNum = userStatus.ToDouble("coin");

            if (userStatus.fields.ContainsKey("gem"))
            {
                m_user.m_dGemNum = userStatus.ToDouble("gem");
            }
            m_user.m_iLv = userStatus.ToInt("game_level");
            m_user.m_dExpNum = userStatus.ToDouble("exp");

            if (DragonCtrl.s_LobbyDataWithFishHonter.IsLevelUp)
            {
                JSON lv = data.ToJSON("game_level_info");
                m_user.m_dExpMax = lv.ToDouble("next_exp");
                m_user.m_dExpMin = lv.ToDouble("need_exp");
                TopBarMainRoot.MonoRef.UpdateExpBarLevel(m_user.m_iLv);
                MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(m_user.m_dExpMin, m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
                PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, DragonCtrl.s_LobbyDataWithFishHonter.GetDataJS, true, true);

                // Difference between the coin just stored and GetBalance. For example, coin 1500
                // with balance 1000 passes 500 to the coin display.
                double levelReward = UserData.Instance.m_dCoinNum - DragonCtrl.s_LobbyDataWithFishHonter.GetBalance;
                MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(levelReward, false);
               

                // The popup's finish callback goes to the first host found, and LobbyHost is
                // checked before RichLobbyHost.
                if(LobbyHost.MonoRef != null)
                {
                    LvUpMessage.s_FinishCallback += LobbyHost.MonoRef.LvUpMessageFin;
                }
                else if (RichLobbyHost.MonoRef != null)
                {
                    LvUpMessage.s_FinishCallback += RichLobbyHost.MonoRef.LvUpMessageFin;
                }
            }
            else
            {
                if (TopBarMainRoot.MonoRef != null)
                {
                    TopBarMainRoot.MonoRef.UpdateExpBarExpContinue(m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
                }
				

                //沒有autio的話就直接finsh 
                //再call 一次普通的ui receive event   
                if (LobbyHost.MonoRef != null)
                {
                    LobbyHost.MonoRef.LvUpMessageFin();
                }
                else if (RichLobbyHost.MonoRef != null)
                {
                    RichLobbyHost.MonoRef.LvUpMessageFin();
                }
                else if( FishHunterLobbyMain.Instance != null){
                    FishHunterLobbyMain.Instance.LvUpRewardFinish();
                }
                
            }
        }
        // Cleared after the reply is handled so a later DisplayLevelUp does not reuse it.
        DragonCtrl.s_LobbyDataWithFishHonter = null;
    }
    #endregion

}
