using Ark;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// Scene host of the game centre (gem games): on start asks which games are open
    /// (ENTER_GAME_CENTER: data.game_list[{game_id}], data.lucky_winner) and adds an entrance for
    /// each, hands the scratch cards' entrance its state (data.scratch_lottery {status, msg}); plays
    /// the centre's music, which other windows can hold.
    /// </summary>
    public class GameCenterManager : GameCenterBase
    {
        public static GameCenterManager Instance = null;

        public EntranceCtrl m_EntranceCtrl;
        [SerializeField] private SLCardEntrance m_SLCardEntrance;
        [SerializeField] private LuckyWinnerUpdater m_LuckyWinnerUpdater;
        [SerializeField] private AudioCtrlManager m_AudioCtrlManager;
        [SerializeField] private string m_sBGMName = "BGM";

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            ElseBGMStartOnWindow(false);
            Send(CMD.ENTER_GAME_CENTER, new JSON(), CmdData.LEVEL.NOMRAL, EnterGameCenterCallback);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void EnterGameCenterCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.OK || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
            {
                Debug.LogError("[GameCenter] ENTER_GAME_CENTER failed: " + status);
                return;
            }
            JSON data = cmdData.ToJSON("data");
            JSON[] games = data.ToArray<JSON>("game_list");
            for (int i = 0; games != null && i < games.Length; i++)
            {
                m_EntranceCtrl.AddItem(games[i].ToString("game_id"));
            }
            if (m_SLCardEntrance != null && data.fields.ContainsKey("scratch_lottery"))
            {
                m_SLCardEntrance.Root(data.ToJSON("scratch_lottery"));
            }
            if (m_LuckyWinnerUpdater != null && data.fields.ContainsKey("lucky_winner"))
            {
                m_LuckyWinnerUpdater.SetData(data.ToJSON("lucky_winner"));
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
