/*
 * Sends the collect-daily-mission-reward command and reports the result through
 * m_OnCollectDailyMissionReward. SendCollectDailyMissionReward posts the reward number and event
 * through the shared EventSystemCtrl sender. The callback checks transport status, then the status
 * id, then an error code inside data, and shows popups for server-side failures. Listeners get a
 * reward and the data object on success, and two nulls on most failures.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolleZa
{
    public class EventSystem_DailyMissionCtrl
    {
        /// <summary>
        /// Captured once in the constructor, so EventSystemCtrl.Instance must exist before this
        /// object is created.
        /// </summary>
        EventSystemCtrl m_Ctrl;

        public System.Action<DailyMissionRewardData, JSON> m_OnCollectDailyMissionReward = null;

        public EventSystem_DailyMissionCtrl()
        {
            m_Ctrl = EventSystemCtrl.Instance;
        }

        public void SendCollectDailyMissionReward(int _iRewardID, string _sEvent)
        {
            JSON _SendJson = new JSON();
            _SendJson["reward_no"] = _iRewardID;
            _SendJson["event"] = _sEvent;
            m_Ctrl.CmdSender.Send(CMD.COLLECT_DAILY_MISSION_REWARD, _SendJson, CmdData.LEVEL.NOMRAL, new Ark.ArkClient.ArkCallback(CollectDailyMissionRewardCallBack), 0f);
        }

        void CollectDailyMissionRewardCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // A transport failure or a missing body calls the listener with nulls and shows no
            // popup.
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                if (m_OnCollectDailyMissionReward != null) m_OnCollectDailyMissionReward(null, null);
                return;
            }

            JSON _JStatus = arkData.ToJSON("status");
            switch (_JStatus.ToInt("id"))
            {
                case (int)ErrorCode.SUCCESS: //NORMAL
                    JSON _JData = arkData.ToJSON("data");
                    if (_JData != null)
                    {
                        // ParserError has already shown a popup and called the listener with
                        // nulls, so this only returns.
                        if (ParserError(_JData))
                        {
                            return;
                        }

                        Dictionary<string, object> _CacheData = _JData.fields;

                        //====特殊回傳資料====
                        if (_CacheData.ContainsKey("reward_info"))
                        {
                            // Listeners hear of success only when data has reward_info; without it
                            // nothing is called. The partner event is sent only when a listener is
                            // attached.
                            DailyMissionRewardData _RewardData = new DailyMissionRewardData(_JData.ToJSON("reward_info"));
                            if (m_OnCollectDailyMissionReward != null)
                            {
                                m_OnCollectDailyMissionReward(_RewardData, _JData);
                                LogCtrl.Instance.SendEventToPartner(LogCtrl.PARTNER_EVENT_ID.DailyMissionAward, string.Empty);
                            }
                        }
                    }
                    else
                    {
                        if (m_OnCollectDailyMissionReward != null) m_OnCollectDailyMissionReward(null, null);
                    }

                    break;

                // Any non-success status id shows a generic error, logs a command error, and then
                // calls the listener with nulls.
                default: //ERROR
                    {
                        string _sMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sMessage);
                    }
                    {
                        LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, (int)ErrorCode.COLLECT_DAILY_MISSION_REWARD_UNEXPECT, string.Empty, string.Empty);
                    }
                    {
                        if (m_OnCollectDailyMissionReward != null) m_OnCollectDailyMissionReward(null, null);
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Error 1 maps to the reward-expired text and error 2 to the unexpected-error text. Any
        /// other value, including 0, returns false with no popup. For example, {error:1} shows the
        /// expired message, calls the listener with nulls and returns true.
        /// </summary>
        bool ParserError(JSON _JsData)
        {
            bool _bReturn = false;
            string _sMessage = string.Empty;
            int _iError = _JsData.ToInt("error");
            if (_iError == 1)
            {
                _bReturn = true;
                _sMessage = MultLang.GetText(MultLangSet.Comm, Txt.REWARD_EXPIRED);
            }
            else if(_iError==2)
            {
                _bReturn = true;
                _sMessage = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED);
            }
            if(_bReturn)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sMessage);
                if (m_OnCollectDailyMissionReward != null) m_OnCollectDailyMissionReward(null,null);
            }
           return _bReturn;
        }
    }
}
