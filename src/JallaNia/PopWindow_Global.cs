using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// Scene-wide holder of the shared pop-up panels.
    /// </summary>
    public class PopWindow_Global : MonoBehaviour
    {
        static PopWindow_Global inst = null;
        public GameObject UIMaskPanel;                         // 遮罩，只擋UI螢幕
        public Msg_behavior_advance MSGPanel;                  // Msg_behavior型面板
        public GameObject WarningPanel;                        // 警告面板
        public GameObject SignalPanel;                         // 暫時先放 訊號連接力
        public UI_SignalPanel UISignalPanel;                  // 訊號面板
        public GameObject DailyRankPannel;

        public static PopWindow_Global Instance
        {
            get
            {
                return inst;
            }
        }

        void Awake()
        {
            // The last Awake wins. OnDestroy clears the instance only if no other one has taken
            // over since.
            inst = this;
        }

        void OnDestroy()
        {
            if (inst == this)
                inst = null;
        }
    }
}
