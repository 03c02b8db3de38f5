/*
 * Base for a game scene host that wires together the protocol processor, the input controller, an
 * optional audio manager and the GenericGDK sound switch. Start runs Init, which initializes the
 * components and subscribes four handlers, then raises Event_SceneStartEnd with the platform UI
 * root. OnDestroy removes the same four subscriptions. Subclasses supply GameProcessCallBack.
 */
using QUAVATO.GenericGameDataSet;
using UnityEngine;

namespace QUAVATO
{
    public abstract class GenericGameHostBase : MonoBehaviour
    {
        [SerializeField] protected GameObject m_PlatformUIRoot;
        [SerializeField] protected GG_ProtocolProcessorBase m_ProtocolProcessor;
        [SerializeField] protected GG_InputControllerBase m_IOCtrl;
        [SerializeField] protected SlotAudioManager m_SlotAudioManager;
        [SerializeField] protected GG_InGameJpSystem m_InGameJpSystem;
        protected JSON m_RecoveryData = null;

        /// <summary>
        /// Init comes first, so the handlers are subscribed before any scene-start listener reacts;
        /// with no listener the event is skipped.
        /// </summary>
        protected virtual void Start()
        {
            Init();
            if( GenericGDK.Instance.Event_SceneStartEnd != null)
                GenericGDK.Instance.Event_SceneStartEnd(m_PlatformUIRoot);
        }

        protected virtual void OnDestroy()
        {
            // Both components are dereferenced without a check here and in Init, so each must be
            // assigned. Overrides of Init and OnDestroy should call base so every subscription
            // added in Init is removed here.
            m_IOCtrl.Event_UserInput -= InputEvent;
            m_ProtocolProcessor.Event_GameProcessBack -= GameProcessCallBack;
            m_ProtocolProcessor.Event_StartGameBack -= StartGameCallBack;
            GenericGDK.Instance.Event_SetSoundSwitch -= SetAudioMute;
        }

        protected virtual void Init()
        {
            
            // Components are initialized before their events are subscribed; the audio manager is
            // optional.
            m_ProtocolProcessor.Init();
            m_IOCtrl.Init();

            if( m_SlotAudioManager != null)
                m_SlotAudioManager.Init();
            
            m_IOCtrl.Event_UserInput += InputEvent;
            m_ProtocolProcessor.Event_GameProcessBack += GameProcessCallBack;
            m_ProtocolProcessor.Event_StartGameBack += StartGameCallBack;
            GenericGDK.Instance.Event_SetSoundSwitch += SetAudioMute;
        }

        protected virtual void InputEvent(InputUIArgs _args )
        {

        }

        protected virtual void StartGameCallBack(StartGameArgs _args)
        {
            // m_InGameJpSystem is optional and is initialized only when a start-game reply
            // arrives.
            if( m_InGameJpSystem != null )
                m_InGameJpSystem.Init();
        }

        protected abstract void GameProcessCallBack(GameProcessArgs _args);

        /// <summary>
        /// Like Init, this checks m_SlotAudioManager for null, so a host without an audio
        /// manager ignores a sound-switch event.
        /// </summary>
        protected virtual void SetAudioMute(bool _active)
        {
            if( m_SlotAudioManager != null)
                m_SlotAudioManager.SetMute(_active);
        }
    }
}
