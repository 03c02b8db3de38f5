using System.Collections.Generic;

namespace ValriZo
{
    /// <summary>
    /// Base of the table's socket systems: each system registers under its name ("fish", "weapon"...)
    /// with the GameClient, which hands it every message tagged with that "sys"; the message's "cmd"
    /// (a push) or "ret" (the reply to a command sent) picks the handler registered here, which
    /// receives the message's "data".
    /// </summary>
    public abstract class BaseSystem
    {
        public delegate void Callback(JSON data);

        protected GameClient m_GameClient;
        protected string m_SysName;
        private Dictionary<string, Callback> m_Handlers = new Dictionary<string, Callback>();

        public BaseSystem(GameClient gameClient, string sysName)
        {
            m_GameClient = gameClient;
            m_SysName = sysName;
            gameClient.Register(sysName, this);
        }

        public virtual void Init() { }

        public virtual void Update() { }

        public virtual void OnDestroy() { }

        /// <summary>A later registration of the same cmd replaces the earlier handler.</summary>
        public void Register(string cmd, Callback callback)
        {
            m_Handlers[cmd] = callback;
        }

        /// <summary>Sends cmd with json under this system's name; false when no socket is open.</summary>
        public bool Send(string cmd, JSON json)
        {
            return m_GameClient.Send(cmd, json, m_SysName);
        }

        /// <summary>Messages whose cmd (or ret) has no handler are dropped.</summary>
        public void onMessqge(JSON json)
        {
            string cmd = json.fields.ContainsKey("cmd") ? json.ToString("cmd") : json.ToString("ret");
            Callback callback;
            if (m_Handlers.TryGetValue(cmd, out callback) && callback != null)
            {
                callback(json.ToJSON("data"));
            }
        }
    }
}
