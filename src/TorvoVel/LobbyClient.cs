using Ark;

namespace TorvoVel
{
    /// <summary>
    /// The client of the social (lobby) server: an ArkClient carrying the player's Ark identity with
    /// the social server's address as its game URL, the lobby systems built on it (guild, play
    /// together) and the play-together socket. One per session.
    /// </summary>
    public class LobbyClient
    {
        private static LobbyClient s_Instance;
        public static LobbyClient Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new LobbyClient();
                }
                return s_Instance;
            }
        }

        public LobbySystems LobbySystems = new LobbySystems();
        public ArkSocketClient lobby_SocketClient;
        public bool isLobbyClientinit = false;

        private ArkClient m_ArkClient;

        /// <summary>Copies the signed-in identity of the game's client; an empty URL keeps its game URL.</summary>
        public void ArkClone(ArkClient _source, string _sServerUrl)
        {
            m_ArkClient = new ArkClient();
            CopyIdentity(_source);
            m_ArkClient.GameUrl = string.IsNullOrEmpty(_sServerUrl) ? _source.GameUrl : _sServerUrl;
        }

        /// <summary>Builds the lobby systems on the cloned client.</summary>
        public void Init()
        {
            LobbySystems.GuildSystem = new GuildSystem(m_ArkClient);
            LobbySystems.PlayTogetherSystem = new PlayTogetherSystem(m_ArkClient, lobby_SocketClient);
            isLobbyClientinit = true;
        }

        /// <summary>Takes the game client's new token after a relogin.</summary>
        public void RefreshToken(ArkClient _source)
        {
            CopyIdentity(_source);
            if (LobbySystems.PlayTogetherSystem != null)
            {
                LobbySystems.PlayTogetherSystem.ReNewClient(m_ArkClient);
            }
        }

        public ArkSocketClient CraeteArkSocketClient()
        {
            lobby_SocketClient = new ArkSocketClient(m_ArkClient);
            return lobby_SocketClient;
        }

        private void CopyIdentity(ArkClient _source)
        {
            m_ArkClient.ArkId = _source.ArkId;
            m_ArkClient.ArkToken = _source.ArkToken;
            m_ArkClient.AutoId = _source.AutoId;
            m_ArkClient.FromType = _source.FromType;
            m_ArkClient.FromId = _source.FromId;
            m_ArkClient.FromToken = _source.FromToken;
        }
    }
}
