/*
 * Routes the player when a mission's "go" button is pressed, using the action fields parsed into
 * ActivityMissionItemData. OnMissionAction logs the click first, then switches on sAction. Slot
 * actions set static machine state in DragonCtrl and load the machine scene. Lobby and fish
 * actions load the matching lobby unless the player is already there, backpack opens the bag
 * window on a given tab, and store opens coin purchase. A level gate or an unknown machine id ends
 * with a popup instead of a scene change.
 */
using UnityEngine;

namespace SolleZa
{
    public class EventSystemCommonClass
    {
        //===================================《TOP ACTIVITY》==================================
        #region //===========《ActivityMission》===========
        public static void OnMissionAction(ActivityMissionItemData _Data)
        {
            // Logged before any check, so the click is recorded even when the action is empty or
            // blocked.
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENT_ACTIVITY_MISSION_CLICK_GO_BTN, string.Empty, string.Empty, true);


            if (!string.IsNullOrEmpty(_Data.sAction))
            {
                switch (_Data.sAction)
                {
                    case "slot":
                        // An index of 0 from GetMachineIDIndex is treated as a machine this client
                        // does not have. In that case an update prompt shows and nothing loads.
                        if (DragonCtrl.GetMachineIDIndex(_Data.sGameID) == 0)
                        {                             
                            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.UPDATE_APP));
                            return;
                        }

                        // Game ids containing "_high" need the high-roller unlock level. For
                        // example, with an unlock level of 30, a level 25 player sees the
                        // unlock-at message with 30 filled in.
                        if (_Data.sGameID.Contains("_high") && UserData.Instance.m_iLv < ArgsCtrl.Instance.m_iHRCUnlockLv)
                        {
                            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, string.Format(MultLang.GetText(Txt.GAME_BET_CHOISE_UNLOCK_AT), ArgsCtrl.Instance.m_iHRCUnlockLv));
                            return;
                        }

                        if (_Data.sGameID.Contains("_high"))
                        {
                            DragonCtrl.State = DragonCtrl.DragonState.RICH_LOBBY;
                        }
                        else
                        {
                            DragonCtrl.State = DragonCtrl.DragonState.LOBBY;
                        }
                        // These statics are set before LoadScene. The machine id is also passed to
                        // LoadScene, and both the initial and the chosen bet start at the
                        // mission's bet id.
                        DragonCtrl.s_sNowMachineID = _Data.sGameID;
                        DragonCtrl.s_sNowMachineName = _Data.sGameName;
                        DragonCtrl.s_iInitBetID = _Data.iBetID;
                        DragonCtrl.s_iChooseBetID = _Data.iBetID;
                        DragonCtrl.s_NowMachineFeverState = DragonCtrl.FeverState.NONE;                                              

                        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, DragonCtrl.s_sNowMachineID);

                        break;
                    case "lobby":
                        // Only "normal" and "highroller" are handled; any other lobby type does
                        // nothing.
                        if (_Data.sType.Equals("normal"))
                        {
                            //already in low roller
                            if (DragonCtrl.State != DragonCtrl.DragonState.LOBBY)
                            {                                
                                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true, string.Empty);
                            }
                            else
                            {
                                PopUpMessageCtrl.DestroyAllPopUpMessage();
                            }
                        }
                        else if (_Data.sType.Equals("highroller"))
                        {
                            // This is the same level gate used for "_high" slot games.
                            if (UserData.Instance.m_iLv >= ArgsCtrl.Instance.m_iHRCUnlockLv)
                            {
                                //already in high roller
                                if (DragonCtrl.State != DragonCtrl.DragonState.RICH_LOBBY)
                                {
                                    LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby, true, string.Empty);
                                }
                                else
                                {
                                    PopUpMessageCtrl.DestroyAllPopUpMessage();
                                }
                            }
                            else
                            {
                                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, string.Format(MultLang.GetText(Txt.GAME_BET_CHOISE_UNLOCK_AT), ArgsCtrl.Instance.m_iHRCUnlockLv));
                            }
                        }
                        break;
                    case "backpack":
                        // The page from action_data is passed to the bag window under the
                        // default_tap key.
                        JSON _JsObj = new JSON();
                        _JsObj["default_tap"] = _Data.sPage;
                        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, _JsObj, true, true, true);
                        break;
                    case "fish":
                        // For "lobby" or "fishing_boat" outside the fish lobby, the scene loads
                        // and the break skips the rest. Inside the fish lobby, control falls
                        // through to the checks below, where the else branch clears popups.
                        if (_Data.sType.Equals("lobby") || _Data.sType.Equals("fishing_boat"))
                        {
                            if (DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
                            {                               
                                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby, true, string.Empty);
                                break;
                            }
                        }
                        if (_Data.sType.Equals("gashapon"))
                        {
                            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY && FH_LobbyRightRoot.Instance != null)
                            {
                                FH_LobbyRightRoot.Instance.OnClickCachaponBtn();
                            }
                            else
                            {
                                // Outside the fish lobby, the gashapon request is stored for after
                                // the load. The flash-sale auto popup count is set to 1, and a
                                // FishHunterData is created if needed so that bUseCachaponItem can
                                // be set.
                                BuyCtrl.Instance.m_iFHFlashSaleAutoPopUpCount = 1;
                                if (DragonCtrl.sFishHunterData == null)
                                {
                                    DragonCtrl.sFishHunterData = new FishHunterData();
                                }
                                DragonCtrl.sFishHunterData.bUseCachaponItem = true;
                                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby, true, string.Empty);
                            }
                        }
                        else
                        {
                            // Reached for every fish type other than gashapon, including lobby or
                            // fishing_boat when the player is already in the fish lobby.
                            PopUpMessageCtrl.DestroyAllPopUpMessage();
                        }
                        break;
                    case "store":
                        // Popups are closed before the coin purchase is triggered.
                        PopUpMessageCtrl.DestroyAllPopUpMessage();
                        MonoSingleton<TopBarMainRoot>.Instance.TriggerBuyCoin();
                        break;

                    default:

                        break;
                }
            }
        }
        #endregion
    }
}
