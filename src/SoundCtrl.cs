/*
 * Holds the game sound on/off switch in a shared instance. Setting it notifies a listener, saves
 * the value locally, copies it to the game manager, stops playing audio when switched off, and
 * mutes or unmutes the machine host.
 */
using UnityEngine;

public class SoundCtrl {
    private static SoundCtrl _Instance = new SoundCtrl();

    private bool m_SoundSwitch = true;

    /// <summary>
    /// 當切換是否開啟遊戲音效時呼叫對話框，參數代表是否開啟
    /// </summary>
    /// <param name="_isOn">If set to <c>true</c> is on.</param>
    public delegate void SoundSwitchCtelDelegate(bool _isOn);
    public SoundSwitchCtelDelegate OnSoundSwitchCtelDelegate;

    private SoundCtrl()
    {
    }

    public static SoundCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    public bool SoundSwitch
    {
        get
        {
            return m_SoundSwitch;
        }
        set
        {
            // As with the notification switch, the listener sees the old value because it runs
            // before the field is set.
            if (OnSoundSwitchCtelDelegate != null)
                OnSoundSwitchCtelDelegate(value);
            m_SoundSwitch = value;
            Local.SetInt(SaveType.SOUND_OPEN, System.Convert.ToInt16(m_SoundSwitch));
            ALLAVEX.GameManager.Instance.m_bIsSoundOn = value;

            // Switching on only unmutes the machine host; stopped music is not restarted here.
            if (false == value)
            {
                // Each audio manager, and the machine host below, is touched only when its
                // instance exists.
                if (ALLAVEX.MainGameAudioManager.Instance != null)
                {
                    ALLAVEX.MainGameAudioManager.Instance.StopAllSound();
                    ALLAVEX.MainGameAudioManager.Instance.StopCoinConutMusic();
                    ALLAVEX.MainGameAudioManager.Instance.StopFeverGameBGMusic();
                    ALLAVEX.MainGameAudioManager.Instance.StopFreeSpinMusic();
                    ALLAVEX.MainGameAudioManager.Instance.StopNormalSpinMusic();
                    ALLAVEX.MainGameAudioManager.Instance.StopSpecialSpinMusic();
                }
                if (ALLAVEX.AudioManager.Instance != null)
                {
                    ALLAVEX.AudioManager.Instance.StopMusic();
                }
            }
            if (MachineHostGeneric.Instance != null)
            {

                // Muted when the switch is false and unmuted when it is true.
                MachineHostGeneric.Instance.SetSoundMute(!value);
            
            }

        }
    }
}
