/*
 * Holds one shared instance that asks the server for announcements and turns the reply into
 * AnnouncementMessageData items for the announcement panel. SeneGetAnnouncementData sends the
 * language and platform; GetAnnouncementDataCallback parses the reply, sets the carousel time, and
 * either shows the panel or raises OnAnnouncementSwitch with false when there is nothing to show.
 * StartMachine looks up a machine icon by name in the lobby menu and starts it remotely.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementMessageCtrl
{
    /// <summary>
    /// Created by the static initializer; m_NetCnct reads NetCnct.Instance once, when this instance
    /// is built.
    /// </summary>
    static AnnouncementMessageCtrl _Instanct = new AnnouncementMessageCtrl();
    public static AnnouncementMessageCtrl Instance { get { return _Instanct; } }

    NetCnct m_NetCnct = NetCnct.Instance;

    /// <summary>
    /// Seconds per carousel page; replaced on each successful reply, falling back to 4 when the
    /// server sends 0.
    /// </summary>
    public float m_fCarouselTime = 4f;

    #region Announcement Event
    /// <summary>
    /// Raised with false when a reply has no data or no announcements; listeners are checked for
    /// null before each call.
    /// </summary>
    public delegate void AnnouncementSwitch(bool _isEnable);
    /// <summary>
    /// False == 關閉
    /// </summary>
    public AnnouncementSwitch OnAnnouncementSwitch;


    /// <summary>
    /// Holds a machine name set only through the constructor and read back through sHRCMachineName.
    /// </summary>
    public class HRCAutoOpenMachine
    {
        string m_sHRCMachineName = string.Empty;

        public HRCAutoOpenMachine(string _sHRCMachineName)
        {
            m_sHRCMachineName = _sHRCMachineName;
        }

        public string sHRCMachineName
        {
            get
            {
                return m_sHRCMachineName;
            }
        }
    }

    public HRCAutoOpenMachine m_HRCAutoOpenMachine;

    #endregion

    #region Send:GetAnnouncementData
    public void SeneGetAnnouncementData()
    {
        // Defaults to android, so device types not listed in the switch are reported as android.
        string sDevice = "android";
        DeviceInfo.Type enumeType = DeviceInfo.GetDeviceType();
        switch (enumeType)
        {
            case DeviceInfo.Type.Android:
                sDevice = "android";
                break;
            case DeviceInfo.Type.Android_Ouya:
                sDevice = "android";
                break;
            case DeviceInfo.Type.IPhone:
                sDevice = "ios";
                break;
            case DeviceInfo.Type.Ipad:
                sDevice = "ios";
                break;
            case DeviceInfo.Type.Facebook:
                sDevice = "facebook";
                break;
        }

        JSON _cmdData = new JSON();

        // The language code comes from LanguageCtrl in its server form; the device is one of
        // android, ios or facebook.
        _cmdData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();

        _cmdData["device"] = sDevice;

        // Sent through the NetCnct captured at construction; the reply goes to
        // GetAnnouncementDataCallback.
        m_NetCnct.SendCmd(CMD.GET_ANNOUNCEMENT, _cmdData, GetAnnouncementDataCallback, CmdData.LEVEL.IGNORE_BUT_RETRY);
    }

    public void GetAnnouncementDataCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // A failed request is only logged; OnAnnouncementSwitch is not raised.
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            Ark.ArkDebug.LogError("GetAnnouncementDataCallback callback: sArkType=" + sArkType
                                  + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        // Any exception while parsing is logged and swallowed, so a malformed reply opens no panel
        // and raises no event.
        try
        {
            // 的確有拿到訊息
            List<AnnouncementMessageData> _MessageDataList = new List<AnnouncementMessageData>();
            AnnouncementMessageData _MessageData = null;

            JSON _jsonData = cmdData.ToJSON("data");
            // A reply without a data object turns announcements off.
            if (_jsonData == null)
            {
                Debug.LogError("GetAnnouncementDataCallback Data is null");
                if (OnAnnouncementSwitch != null) { OnAnnouncementSwitch(false); }
                return;
            }

            JSON[] _json_AnnouncementAry = _jsonData.ToArray<JSON>("announcement_data");

            // A carousel_time of 0 counts as unset and restores the 4 second default.
            if (_jsonData.ToFloat("carousel_time") != 0)
            {
                m_fCarouselTime = _jsonData.ToFloat("carousel_time");
            }
            else
            {
                m_fCarouselTime = 4f;
            }

            // A null or empty list skips the panel and raises the switch with false.
            if (_json_AnnouncementAry != null && _json_AnnouncementAry.Length > 0)
            {
                for (int i = 0; i < _json_AnnouncementAry.Length; i++)
                {
                    JSON _json_Announcement = _json_AnnouncementAry[i];
                    // A new item per entry, added to the list even when its type is unknown, so
                    // items keep the server's order.
                    _MessageData = new AnnouncementMessageData();

                    #region Announcy Type
                    //==Announcy Type
                    _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NONE;
                    // The type is upper-cased first, so matching ignores case; unknown types map
                    // to NONE.
                    switch (_json_Announcement.ToString("type").ToUpper())
                    {
                        case "MACHINE":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.MACHINE;
                            break;
                        case "WEB":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.WEB;
                            break;
                        case "PRODUCT":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.PRODUCT;
                            break;
                        case "SCRATCH_LOTTERY":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.SCRATCH_LOTTERY;
                            break;
                        case "HR_LOBBY":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.HR_LOBBY;
                            break;
                        case "FISH_HUNTER_LOBBY":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.FISH_HUNTER_LOBBY;
                            break;
                        case "TOURNAMENT_LOBBY":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.TOURNAMENT_LOBBY;
                            break;
                        case "GAME_CENTER_LOBBY":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.GAME_CENTER_LOBBY;
                            break;
                        case "MYSTERY_STORE":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.MYSTERY_STORE;
                            break;
                        case "PIGGY_BANK":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.PIGGY_BANK;
                            break;
                        case "DRAGON_BOAT":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.DRAGON_BOAT;
                            break;
                        case "NOVICE_LOGIN_MISSION":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION;
                            break;
					case "NOVICE_LOGIN_MISSION_2":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LOGIN_MISSION_2;
                            break;
                        case "NOVICE_LEVEL_MISSION":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NOVICE_LEVEL_MISSION;
                            break;
                        case "FIFA_WORLD_CUP":
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.FIFA_WORLD_CUP;
                            break;
                        default:
                            _MessageData.m_AnnounceType = AnnouncementMessageData.AnnouncementType.NONE;
                            break;
                    }
                    #endregion

                    #region Button Position
                    //==Button Position
                    _MessageData.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_CENTER;
                    // Unlike the type, btn_pos is matched case-sensitively; BOTTOM_LEFT maps to
                    // the BOTTON_LEFT member and any other value to BOTTOM_CENTER.
                    switch (_json_Announcement.ToString("btn_pos"))
                    {
                        case "BOTTOM_RIGHT":
                            _MessageData.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_RIGHT;
                            break;
                        case "BOTTOM_LEFT":
                            _MessageData.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTON_LEFT;
                            break;
                        default:
                            _MessageData.m_BtnPos = AnnouncementMessageData.ButtonPosition.BOTTOM_CENTER;
                            break;
                    }
                    #endregion

                    #region Url
                    // Url
                    _MessageData.m_sBtnMsg = _json_Announcement.ToString("btn_msg");
                    _MessageData.m_sPicUrl = _json_Announcement.ToString("pic_url");
                    _MessageData.m_sWebUrl = _json_Announcement.ToString("web_url");
                    _MessageData.m_iMachineName = _json_Announcement.ToString("machine_name");

                    // These fields take the entry's strings as they are, with no checks.
                    _MessageData.m_sID = _json_Announcement.ToString("announce_id");

                    
                    #endregion


                    _MessageDataList.Add(_MessageData);
                }

                // While a scene is loading, the parsed list is dropped: no panel opens and the
                // switch event is not raised.
                if (LoadSceneManager.Instance.NowState != SceneState.Loading)
                {
                    PopUpMessageCtrl.ShowToolPanelMessage(PopUpMessageCtrl.ToolPanelType.ANNOUNCEMENT_MESSAGE, _MessageDataList, true);
                }
            }
            else
            {
                if (OnAnnouncementSwitch != null) { OnAnnouncementSwitch(false); }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    #endregion

    public void CleanData()
    {
    }

    #region Test Function
    public void TestFunction(AnnouncementMessageData.AnnouncementType _Type)
    {
        AnnouncementMessageData _MessageData = null;
    }
    #endregion

    #region Machine
    public void StartMachine(string _sMachineName)
    {
        // Does nothing when no icon matches the name.
        MachineIcon _MachineIcon = GetMachine(_sMachineName);

        if (_MachineIcon != null)
        {
            // Reached only with a non-null icon, which GetMachine returns only when MonoRef
            // exists.
            MachineIconMenuManager.MonoRef.RemoteStartMachine(_MachineIcon.m_MachineData);
            _MachineIcon.IsAutoStart = true;
        }
        
    }
    MachineIcon GetMachine(string _iMachineName) 
    {
        MachineIcon _MachineIcon = null;
        MachineIcon[] _MachineIconAry = null;

        // Returns null when the menu manager or its icon builder is missing.
        if (MachineIconMenuManager.MonoRef != null && MachineIconMenuManager.MonoRef.m_MachineIconBuilder != null)
        {
            _MachineIconAry = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.m_MachineIconAry;

            if (_MachineIconAry != null && _MachineIconAry.Length > 0)
            {
                // Scans every icon without stopping, so with duplicate names the last match wins;
                // a null or empty array gives null.
                for (int i = 0; i < _MachineIconAry.Length; i++)
                {
                    if (_MachineIconAry[i] != null && _MachineIconAry[i].m_sMachineName == _iMachineName)
                    {
                        _MachineIcon = _MachineIconAry[i];
                    }
                }
            }

            return _MachineIcon;
        }
        else
        {
            return null;
        }
        
    }
    #endregion

}
