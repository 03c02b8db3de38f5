using Ark;
using UnityEngine;

namespace TournamentCenter
{
    /// <summary>
    /// Scene host of the tournament centre: on start asks for the centre's state
    /// (ENTER_TOURNAMENT_CENTER: data.pk{enable, notify_count}, data.arena{enable, notify_count},
    /// data.fish{status, notify_count}, data.free_pass) and sets the entrances and the free-pass
    /// panel from it; plays the centre's music, which other windows can hold.
    /// </summary>
    public class TournamentCenterManager : TournamentCenterBase
    {
        public static TournamentCenterManager Instance = null;

        [SerializeField] private TournamentEntrance m_Entrance;
        [SerializeField] private TournamentFreePass m_FreePass;
        [SerializeField] private AudioCtrlManager m_AudioCtrlManager;
        [SerializeField] private string m_sBGMName = "BGM";

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            ElseBGMStartOnWindow(false);
            ReqCenterInfo();
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>Also the free-pass panel's way to ask again after collecting.</summary>
        private void ReqCenterInfo()
        {
            Send(CMD.ENTER_TOURNAMENT_CENTER, new JSON(), CmdData.LEVEL.NOMRAL, ReqCenterInfoCallback);
        }

        private void ReqCenterInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.OK || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
            {
                Debug.LogError("[TournamentCenter] ENTER_TOURNAMENT_CENTER failed: " + status);
                return;
            }
            JSON data = cmdData.ToJSON("data");
            if (m_Entrance != null)
            {
                JSON pk = data.ToJSON("pk") ?? new JSON();
                JSON arena = data.ToJSON("arena") ?? new JSON();
                JSON fish = data.ToJSON("fish") ?? new JSON();
                m_Entrance.SetPKEntrace(pk.ToBoolean("enable"), pk.ToInt("notify_count"));
                m_Entrance.SetArenaEntrace(arena.ToBoolean("enable"), arena.ToInt("notify_count"));
                m_Entrance.SetFishEntrance(fish.ToInt("status"), fish.ToInt("notify_count"));
            }
            if (m_FreePass != null && data.fields.ContainsKey("free_pass"))
            {
                m_FreePass.Init(data.ToJSON("free_pass"), ReqCenterInfo);
            }
        }

        /// <summary>True while another window plays its own music: the centre's stops until false.</summary>
        public void ElseBGMStartOnWindow(bool _bOtherMusic)
        {
            if (m_AudioCtrlManager != null)
            {
                m_AudioCtrlManager.PlayMusic(m_sBGMName, !_bOtherMusic, true);
            }
        }
    }
}
