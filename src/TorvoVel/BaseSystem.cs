/*
 * Base for systems that send commands through an Ark client and hand each reply to a callback
 * chosen by a key of system name plus command id. RegisterCmd and SendCmd store callbacks in one
 * dictionary under that key, SendCmd also puts the key into the extra local data of the request,
 * and CmdCallback reads it back to pick the callback. The base constructor calls the virtual init,
 * so an override runs before the derived constructor body.
 */
using Ark;
using System.Collections.Generic;

namespace TorvoVel
{
    public abstract class BaseSystem
    {
        protected string sysname;
        private Ark.ArkClient ArkClient;
        private JSON defaultCmdData = new JSON();           //預設的指令資料
        /// <summary>
        /// Rebuilt as a new object on every SendCmd, so each request carries its own key and system
        /// name.
        /// </summary>
        private JSON CmdJSONforExtraLocalData;

        protected delegate void CallBack(JSON arkData);        //Cmd回傳時的CallBack
        private Dictionary<string, CallBack> m_callBack = new Dictionary<string, CallBack>();              //指令的回傳CallBack

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="arkClient">Ark</param>
        /// <param name="sysname">系統名稱</param>
        public BaseSystem(Ark.ArkClient arkClient, string sysname)
        {
            ArkClient = arkClient;
            this.sysname = sysname;

            init();         
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void init()
        {
            
        }
        /// <summary>
        /// 註冊指令 用於Cmd回傳的callback
        /// </summary>
        /// <param name="cmdID">指令名稱</param>
        /// <param name="CallBack">回傳的callback</param>
        /// <param name="cmdName">(optional)沒有預設system名稱  如果其他system有功能指令重複名稱就把他改掉</param>
        protected void RegisterCmd(string cmdID, CallBack CallBack, string cmdName = null)
        {
            if (cmdName == null) cmdName = sysname;
            // The key is the plain join, e.g. "guild" and "create_guild" give "guildcreate_guild";
            // registering the same key again replaces the callback.
            string Key = cmdName + cmdID;
            m_callBack[Key] = CallBack;
        }
        /// <summary>
        /// 發送指令
        /// </summary>
        /// <param name="cmdID">指令名稱</param>
        /// <param name="cmdData">(optional)指令發送的data</param>
        /// <param name="callBack">(optional)指令發送的callback</param>
        /// <param name="ExtraLocalData">(optional)指令發送的data (會回到CallBack callback中) 自定義內容</param>
        /// <param name="cmdName">(optional)系統名稱</param>
        protected void SendCmd(string cmdID, JSON cmdData = null, CallBack callBack = null, JSON ExtraLocalData = null, string cmdName = null)
        {
            string sys = cmdName;
            if (sys == null)
            {
                sys = sysname;
            }
            if (cmdData == null)
                cmdData = defaultCmdData;
            // A non-null callback replaces any registered one for this key; null keeps the
            // existing entry so replies still reach RegisterCmd's callback.
            if (callBack != null) m_callBack[sys + cmdID] = callBack;
            CmdJSONforExtraLocalData = new JSON();
            CmdJSONforExtraLocalData.fields.Add("key", sys + cmdID);
            CmdJSONforExtraLocalData.fields.Add("m_sys", sys);
            ArkClient.SendCmd(sys, cmdID, cmdData, CmdCallback, null, -1, CmdJSONforExtraLocalData);
        }
        /// <summary>
        /// Cmd的回傳
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="www"></param>
        private void CmdCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Replies whose key has no callback are dropped; setting arkData to null after the
            // call only clears this method's parameter.
            if (m_callBack.ContainsKey(extraLocalData.ToString("key")))
            {
                m_callBack[extraLocalData.ToString("key")](arkData);
                arkData = null;
            }
        }
    }
}
