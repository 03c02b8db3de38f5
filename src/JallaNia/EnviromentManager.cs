/*
 * Chooses and loads the background environment for the current level, then routes fish events to
 * its IEnviromentHandler. Start subscribes to the fish system's two event streams and calls
 * LoadLevelEnviroment; the handler comes from a child component in pk, from the m_KingTacoBG
 * object when it is set, or otherwise from a prefab loaded asynchronously by name from LevelMap.
 * Until that load completes, m_EnviromentHandler is null and incoming events are logged and
 * dropped. OnGameInit forwards the game-init action as OnJoinTable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    //背景環境管理器
    public class EnviromentManager : MonoBehaviour
    {
        private IEnviromentHandler m_EnviromentHandler;
        [SerializeField]
        private GameLogic_Lobby.GameLevel m_DefaulLevel;

        [SerializeField]
        private GameObject m_KingTacoBG;

        private ValriZo.FishSystem m_FishSystem;
        /// <summary>
        /// Maps a GameLevel name, as produced by ToString, to the prefab loaded from the games
        /// bundle; several levels share the standard background, and a level missing here throws
        /// KeyNotFoundException at lookup.
        /// </summary>
        Dictionary<string, string> LevelMap = new Dictionary<string, string>()
        {
            {"normal", "StandardStageBackGround"},
            {"vip", "StandardStageBackGround"},
            {"master", "MasterStageBackGround"},
            {"epic", "EpicStageBackGround"},
            {"pk", "PKStageBackGround"},
            {"rookie", "StandardStageBackGround"},
            {"king_taco", "KING_TACO_BG"}
        };

        void Awake()
        {
            //反射機制出錯 造成SpriteRenderer.size出現值為零的錯誤
            SpriteRenderer _SpriteRenderer = GetComponent<SpriteRenderer>();
            if (_SpriteRenderer != null)
            {
                Destroy(_SpriteRenderer);
            }

            // Subscribed in Awake, earlier than the fish events in Start, so a game-init before
            // Start still reaches OnGameInit, which ignores it while no handler exists.
            ValriZo.GameClient.Instance.getGameSystem().OnGameInitAction += OnGameInit;
        }

        void OnDestroy()
        {
            // Unsubscribes from the fish system captured in Start.
            m_FishSystem.FishEvent -= OnFishEvent;
            m_FishSystem.FishStringEvent -= FishStringEvent;

            ValriZo.GameClient.Instance.getGameSystem().OnGameInitAction -= OnGameInit;
        }

        void Start()
        {
            m_FishSystem = ValriZo.Global.Instance.GameClient().getFishSystem();
            m_FishSystem.FishEvent += OnFishEvent;
            m_FishSystem.FishStringEvent += FishStringEvent;

            // Falls back to the serialized level when no lobby instance exists.
            GameLogic_Lobby.GameLevel _Level = m_DefaulLevel;
            if (GameLogic_Lobby.Instance != null)
            {
                _Level = GameLogic_Lobby.Instance.gameLevel;
            }

            LoadLevelEnviroment(_Level);
        }

        void LoadLevelEnviroment(GameLogic_Lobby.GameLevel Level)
        {
            // The branches test the lobby's own gameLevel rather than Level; Level only selects
            // the prefab name in LevelMap.
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                // In pk the handler must already be present; GetComponentInChildren also searches
                // this object itself.
                m_EnviromentHandler = this.transform.GetComponentInChildren<IEnviromentHandler>();
                m_EnviromentHandler.Init();
            }
            else if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.king_taco)
            {
                // With m_KingTacoBG assigned, it is activated and reparented without keeping world
                // position, and its handler starts at once; without it, the level's prefab is
                // loaded.
                if (m_KingTacoBG != null)
                {
                    m_KingTacoBG.SetActive(true);
                    m_KingTacoBG.transform.SetParent(this.transform, false);
                    m_EnviromentHandler = m_KingTacoBG.GetComponent<IEnviromentHandler>();
                    m_EnviromentHandler.Init();
                }
                else
                {
                    SourceManager.Instance.Load("games", LevelMap[Level.ToString()], delegate (Object _Prefab)
                    {
                        GameObject _GameObject = Instantiate(_Prefab) as GameObject;
                        _GameObject.transform.SetParent(this.transform, false);
                        m_EnviromentHandler = _GameObject.GetComponent<IEnviromentHandler>();
                        m_EnviromentHandler.Init();
                    });
                }
                
            }
            else if (GameLogic_Lobby.Instance == null)
            {
                // Without a lobby the same choice applies: the scene's king-octopus object if
                // assigned, otherwise the prefab for the fallback level.
                if (m_KingTacoBG != null)
                {
                    m_KingTacoBG.SetActive(true);
                    m_KingTacoBG.transform.SetParent(this.transform, false);
                    m_EnviromentHandler = m_KingTacoBG.GetComponent<IEnviromentHandler>();
                    m_EnviromentHandler.Init();
                }
                else
                {
                    SourceManager.Instance.Load("games", LevelMap[Level.ToString()], delegate (Object _Prefab)
                    {
                        GameObject _GameObject = Instantiate(_Prefab) as GameObject;
                        _GameObject.transform.SetParent(this.transform, false);
                        m_EnviromentHandler = _GameObject.GetComponent<IEnviromentHandler>();
                        m_EnviromentHandler.Init();
                    });
                }
                
            }
            else
            {
                // The prefab arrives through a callback; Init is called only after the instance is
                // parented under this object.
                SourceManager.Instance.Load("games", LevelMap[Level.ToString()], delegate (Object _Prefab)
                {
                    GameObject _GameObject = Instantiate(_Prefab) as GameObject;
                    _GameObject.transform.SetParent(this.transform, false);
                    m_EnviromentHandler = _GameObject.GetComponent<IEnviromentHandler>();
                    m_EnviromentHandler.Init();
                });
            }
        }

        void OnFishEvent(string FishEvent)
        {
            if (m_EnviromentHandler == null)
            {
                Debug.LogError(GetType().Name+": OnFishEvent Enviroment Handler is null");
                return;
            }

            // Only the string events FIRE_STORM and GOLDEN_TOAD are handled; others are ignored.
            switch (FishEvent)
            {
                case "FIRE_STORM":
                    m_EnviromentHandler.OnFireStormFishEnter();
                    break;
                case "GOLDEN_TOAD":
                    m_EnviromentHandler.OnGoldenToadEnter();
                    break;
            }
        }

        void FishStringEvent(int FishEvent)
        {
            if (m_EnviromentHandler ==null)
            {
                Debug.LogError(GetType().Name + ": FishStringEvent Enviroment Handler is null");
                return;
            }

            // Integer event codes are compared against FishRules.EFishEventType values; codes
            // without a case have no effect.
            switch (FishEvent)
            {
                case (int)(FishRules.EFishEventType.FISH_EVENT_FISH_ARMY_ENTER):
                    m_EnviromentHandler.OnFishArmyEnter(FishEvent);
                    // The army entry also goes to FishMaintainer, after the handler has reacted.
                    UnitySteer2D.Behaviors.FishMaintainer.Instance.OnFishArmyEnter();
                    break;
                case (int)FishRules.EFishEventType.FISH_EVENT_CHANGE_BG1:
                case (int)FishRules.EFishEventType.FISH_EVENT_CHANGE_BG2:
                case (int)FishRules.EFishEventType.FISH_EVENT_CHANGE_BG3:
                case (int)FishRules.EFishEventType.FISH_EVENT_CHANGE_BG4:
                    m_EnviromentHandler.OnChangeBG(FishEvent);
                    break;
                case (int)FishRules.EFishEventType.BLACK_HOLE_BOSS_ENTER:
                case (int)FishRules.EFishEventType.DEEP_SEA_BOMBERMAN_ENTER:
                    // Boss entries pass the enum name, such as BLACK_HOLE_BOSS_ENTER, as a string.
                    m_EnviromentHandler.OnBossEnter(((FishRules.EFishEventType)FishEvent).ToString());
                    break;
                case (int)FishRules.EFishEventType.FISH_EVENT_CHANGE_KING_BG:
                    m_EnviromentHandler.OnChangeKingBG(FishEvent);
                    break;
                case (int)FishRules.EFishEventType.KING_SPIDERCRAB_ENTER:
                    // Both king types share OnOceanKingEnter and OnOceanKingLeave, with the type
                    // passed through so the handler can tell them apart.
                    m_EnviromentHandler.OnOceanKingEnter(FishRules.EFishEventType.KING_SPIDERCRAB_ENTER);
                    break;
                case (int)FishRules.EFishEventType.KING_SPIDERCRAB_LEAVE:
                    m_EnviromentHandler.OnOceanKingLeave(FishRules.EFishEventType.KING_SPIDERCRAB_LEAVE);
                    break;
                case (int)FishRules.EFishEventType.KING_TACO_ENTER:
                    m_EnviromentHandler.OnOceanKingEnter(FishRules.EFishEventType.KING_TACO_ENTER);
                    break;
                case (int)FishRules.EFishEventType.KING_TACO_LEAVE:
                    m_EnviromentHandler.OnOceanKingLeave(FishRules.EFishEventType.KING_TACO_LEAVE);
                    break;

            }
        }

        void OnGameInit()
        {
            if (m_EnviromentHandler != null)
            {
                m_EnviromentHandler.OnJoinTable();
            }
        }

    }
}
