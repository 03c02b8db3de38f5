/*
 * Plays, stops, pauses, fades and mutes two groups of clips, sounds and music, through AudioCtrl
 * components that it adds to its own GameObject. Awake reads the global switch from SoundCtrl,
 * subscribes SyncAudioMute to its change delegate and builds one AudioCtrl per configured clip;
 * OnDestroy unsubscribes. Callers pick a clip either by position or by a name looked up in a
 * parallel name list. The shared m_AudioMute flag gates most calls: sound calls return early while
 * muted, but music still starts, with its control muted.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioCtrlManager : MonoBehaviour
{
    public List<AudioClip> m_SoundClips;
    public List<AudioClip> m_MusicClips;
    /// <summary>
    /// Filled by BuildAudioSource in clip order, so m_SoundAudioCtrls[i] plays m_SoundClips[i].
    /// Both control lists must already exist before Awake, because BuildAudioSource only calls Add
    /// on them.
    /// </summary>
    public List<AudioCtrl> m_SoundAudioCtrls;
    public List<AudioCtrl> m_MusicAudioCtrls;
    /// <summary>
    /// Parallel to the clip lists: the name at position i selects the control at position i, so
    /// names must follow clip order. For example, with names {"click","hit"}, PlaySound("hit")
    /// resolves to index 1.
    /// </summary>
    public List<string> m_SoundNames;
    public List<string> m_MusicNames;
    /// <summary>
    /// True while the global sound switch is off; SyncAudioMute keeps it in step.
    /// </summary>
    public bool m_AudioMute = false;
    void Awake()
    {
        // Read before subscribing, so the starting state matches the switch even if no change
        // event ever fires.
        m_AudioMute = !SoundCtrl.Instance.SoundSwitch;
		SoundCtrl.Instance.OnSoundSwitchCtelDelegate += new SoundCtrl.SoundSwitchCtelDelegate(SyncAudioMute);
        BuildAudioSource();
    }

    void OnDestroy()
    {
        m_SoundClips = null;
        m_MusicClips = null;
        m_SoundAudioCtrls = null;
        m_MusicAudioCtrls = null;

		// A freshly created delegate still removes the earlier subscription, because delegate
		// equality compares target and method. Without this, the SoundCtrl delegate would keep a
		// reference to this destroyed component.
		SoundCtrl.Instance.OnSoundSwitchCtelDelegate -= new SoundCtrl.SoundSwitchCtelDelegate(SyncAudioMute);
	}

    /// <summary>
    /// Adds one AudioCtrl per clip to this GameObject, sounds first and then music, and registers
    /// each one so that list indexes match clip indexes.
    /// </summary>
    private void BuildAudioSource()
    {
        for (int i=0; i<m_SoundClips.Count; ++i)
        {
            AudioCtrl currentAudioCtrl = gameObject.AddComponent<AudioCtrl>();
            currentAudioCtrl.setAudioClip(m_SoundClips[i], AudioCtrl.Type.Sound);
            m_SoundAudioCtrls.Add(currentAudioCtrl);
        }

        for (int i = 0; i < m_MusicClips.Count; ++i)
        {
            AudioCtrl currentAudioCtrl = gameObject.AddComponent<AudioCtrl>();
            currentAudioCtrl.setAudioClip(m_MusicClips[i], AudioCtrl.Type.Music);
            m_MusicAudioCtrls.Add(currentAudioCtrl);
        }
    }
    
    /// <summary>
    /// Resolves the name through m_SoundNames. When play is false the sound is stopped instead, and
    /// loop chooses PlayLoop over Play.
    /// </summary>
    public void PlaySound(string name, bool play = true, bool loop = false)
    {
        if (m_AudioMute)
            return;

        int index = m_SoundNames.IndexOf(name);

        // Rejects -1, the IndexOf miss, and names with no matching control, e.g. a third name when
        // only two sound clips were built.
        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound name not in list");
            return;
        }

        if (play)
        {
            if (loop)
                m_SoundAudioCtrls[index].PlayLoop();
            else
                m_SoundAudioCtrls[index].Play();
        }
        else
            m_SoundAudioCtrls[index].Stop();
    }

    /// <summary>
    /// Plays any clip at the given volume and pitch. With no sound controls it adds a new one.
    /// Otherwise it loads the clip into the AudioCtrl returned by GetComponent, the first one on
    /// this object, and lists it if missing. Playback then goes to index 0 through the
    /// five-argument overload, which still applies the mute check.
    /// </summary>
    public void PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (null == m_SoundAudioCtrls || m_SoundAudioCtrls.Count == 0)
        {
            AudioCtrl currentAudioCtrl = gameObject.AddComponent<AudioCtrl>();
            currentAudioCtrl.setAudioClip(clip, AudioCtrl.Type.Sound);
            m_SoundAudioCtrls.Add(currentAudioCtrl);
        }
        else
        {
            AudioCtrl currentAudioCtrl = gameObject.GetComponent<AudioCtrl>();
            currentAudioCtrl.setAudioClip(clip, AudioCtrl.Type.Sound);
            if (!m_SoundAudioCtrls.Contains(currentAudioCtrl))
            {
                m_SoundAudioCtrls.Add(currentAudioCtrl);
            }
        }
        PlaySound(0, true, false, volume, pitch);
    }

    /// <summary>
    /// Shorthand that forwards to the full overload with volume and pitch of 1 and no looping.
    /// </summary>
    public void PlaySound(int index, bool play = true)
    {
        PlaySound(index, play, false, 1.0f, 1.0f);
    }

    public void PlaySound(int index, bool play, bool loop)
    {
        PlaySound(index, play, loop, 1.0f, 1.0f);
    }

    /// <summary>
    /// Shared index path for sounds. It returns early while muted, so nothing starts and nothing is
    /// stopped.
    /// </summary>
    public void PlaySound(int index, bool play, bool loop, float volume, float pitch)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound name not in list");
            return;
        }

        if (play)
        {
            if (loop)
                m_SoundAudioCtrls[index].PlayLoop(volume, pitch);
            else
                m_SoundAudioCtrls[index].Play(volume, pitch);
        }
        else
            m_SoundAudioCtrls[index].Stop();
    }

    /// <summary>
    /// While muted the call is dropped, not queued, so the volume is never applied.
    /// </summary>
    public void SetSoundVolume(int index, float volume)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound is not in list");
            return;
        }

        m_SoundAudioCtrls[index].SetVolume(volume);
    }

    public void PauseSound(string name)
    {
        if (m_AudioMute)
            return;

        int index = m_SoundNames.IndexOf(name);

        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound name not in list");
            return;
        }

        m_SoundAudioCtrls[index].Pause();
    }

    public void PauseSound(int index)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound name not in list");
            return;
        }

        m_SoundAudioCtrls[index].Pause();
    }
    
    /// <summary>
    /// Music is exclusive: StopAllMusic runs first, so starting one track stops every other. The
    /// track starts even while muted, but SetMute copies m_AudioMute onto it before playing, so
    /// SyncAudioMute can unmute it later.
    /// </summary>
    public void PlayMusic(string name, bool play = true, bool loop=false)
    {
        int index = m_MusicNames.IndexOf(name);

        if (index == -1 || index>= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        if (play)
        {
            StopAllMusic();
            m_MusicAudioCtrls[index].SetMute(m_AudioMute);
            if (loop)
                m_MusicAudioCtrls[index].PlayLoop();
            else
                m_MusicAudioCtrls[index].Play();
        }
        else
            m_MusicAudioCtrls[index].Stop();
    }

    /// <summary>
    /// Index form of the name overload, with the same order: stop the others, set mute, then play.
    /// </summary>
    public void PlayMusic(int index, bool play, bool loop=false)
    {
        if (index==-1|| index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        if (play)
        {
            StopAllMusic();
            m_MusicAudioCtrls[index].SetMute(m_AudioMute);
            if (loop)
                m_MusicAudioCtrls[index].PlayLoop();
            else
                m_MusicAudioCtrls[index].Play();
        }
        else
            m_MusicAudioCtrls[index].Stop();
    }

    /// <summary>
    /// Same as the name overload above, but passes volume and pitch on to Play or PlayLoop.
    /// </summary>
    public void PlayMusic(string name, bool play, float volume, float pitch, bool loop = false)
    {
        int index = m_MusicNames.IndexOf(name);

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        if (play)
        {
            StopAllMusic();
            m_MusicAudioCtrls[index].SetMute(m_AudioMute);
            if (loop)
                m_MusicAudioCtrls[index].PlayLoop(volume, pitch);
            else
                m_MusicAudioCtrls[index].Play(volume, pitch);
        }
        else
            m_MusicAudioCtrls[index].Stop();
    }

    public void PlayMusic(int index, bool play, float volume, float pitch = 1f, bool loop = false)
    {
        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        if (play)
        {
            StopAllMusic();
            m_MusicAudioCtrls[index].SetMute(m_AudioMute);;
            if (loop)
                m_MusicAudioCtrls[index].PlayLoop(volume, pitch);
            else
                m_MusicAudioCtrls[index].Play(volume, pitch);
        }
        else
            m_MusicAudioCtrls[index].Stop();
    }

    /// <summary>
    /// Hands the fade to the AudioCtrl and then applies the current mute flag. Unlike PlayMusic, it
    /// does not stop other tracks first.
    /// </summary>
    public void FadeInMusic(string name , float duration, float from, float to = 1f, bool loop = false)
    {
        int index = m_MusicNames.IndexOf(name);

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].FadeIn(duration, from, to, loop);
        m_MusicAudioCtrls[index].SetMute(m_AudioMute);
    }

    public void FadeInMusic(int index, float duration, float from, float to, bool loop = false)
    {
        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].FadeIn(duration, from, to, loop);
        m_MusicAudioCtrls[index].SetMute(m_AudioMute);
    }

    /// <summary>
    /// Skipped while muted. Only the chosen track fades.
    /// </summary>
    public void FadeOutMusic (int index, float duration)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].FadeOut(duration);
    }

    /// <summary>
    /// Uses the AudioCtrl's CoroutineFadeOut rather than the FadeOut that music uses.
    /// </summary>
    public void FadeOutSound(int index, float duration)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_SoundAudioCtrls.Count)
        {
            Debug.LogWarning("Sound name not in list");
            return;
        }

        m_SoundAudioCtrls[index].CoroutineFadeOut(duration);
    }

    /// <summary>
    /// Pausing is skipped while muted, like fading out and setting volume.
    /// </summary>
    public void PauseMusic(string name)
    {
        if (m_AudioMute)
            return;

        int index = m_MusicNames.IndexOf(name);

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].Pause();
    }

    public void PauseMusic(int index)
    {
        if (m_AudioMute)
            return;

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].Pause();
    }

    public void StopAllMusic()
    {
        // An empty or missing list is a no-op.
        if (null == m_MusicAudioCtrls || m_MusicAudioCtrls.Count == 0)
            return;

        for (int i=0; i<m_MusicAudioCtrls.Count; ++i)
        {
            // Null entries are skipped. Unity's null check also matches destroyed components, so
            // the loop keeps going past them.
            if (null == m_MusicAudioCtrls[i])
                continue;
            m_MusicAudioCtrls[i].Stop();
        }
    }
    /// <summary>
    /// 改变静音状态
    /// </summary>
    public void SetMuteAllMusic(bool mute)
    {
        if (null == m_MusicAudioCtrls || m_MusicAudioCtrls.Count == 0)
            return;

        for (int i = 0; i < m_MusicAudioCtrls.Count; ++i)
        {
            if (null == m_MusicAudioCtrls[i])
                continue;

            // Muting applies only to tracks that are playing. Every other track is unmuted, and so
            // is every track when mute is false. For example, with A playing and B stopped,
            // SetMuteAllMusic(true) mutes A and unmutes B.
            if (mute == true && m_MusicAudioCtrls[i].IsPlaying)
            {
                m_MusicAudioCtrls[i].SetMute(mute);
            }
            else
            {
                m_MusicAudioCtrls[i].SetMute(false);
            }   
        }
    }

    public void StopAllSound()
    {
        if (null == m_SoundAudioCtrls || m_SoundAudioCtrls.Count == 0)
            return;

        for (int i = 0; i < m_SoundAudioCtrls.Count; ++i)
        {
            if (null == m_SoundAudioCtrls[i])
                continue;
            m_SoundAudioCtrls[i].Stop();
        }
    }

	/// <summary>
	/// 关掉音效与开启音效
	/// </summary>
	public void SyncAudioMute(bool soundOn)
	{
		// Turning sound off mutes music but stops sounds outright. Turning it on only unmutes
		// music, so stopped sounds stay stopped until played again.
		if (soundOn == false)
		{
			SetMuteAllMusic(true);
            StopAllSound();
        }
		else
        {
            SetMuteAllMusic(false);
        }
        // Set after the loops; from here on, gated sound calls return early while the switch is
        // off.
        m_AudioMute = !soundOn;
    }

	/// <summary>
	/// 判断音效是否正在播放 暂停也算播放中
	/// </summary>
	public bool IsSoundPlay(string name)
	{
		// Returns false while muted without asking the control. This is consistent with
		// StopAllSound having run when muting began.
		if (m_AudioMute)
			return false;

		int index = m_SoundNames.IndexOf(name);

		if (index == -1 || index >= m_SoundAudioCtrls.Count)
		{
			Debug.LogWarning("IsSoundPlay Sound name not in list");
			return false;
		}
		return m_SoundAudioCtrls[index].IsPlaying;

	}
	/// <summary>
	/// 判断音效是否正在播放 暂停也算播放中
	/// </summary>
	public bool IsSoundPlay(int index)
	{
		if (m_AudioMute)
			return false;

		if (index == -1 || index >= m_SoundAudioCtrls.Count)
		{
			Debug.LogWarning("Sound name not in list");
			return false;
		}
		return m_SoundAudioCtrls[index].IsPlaying;
	}

    /// <summary>
    /// 正在播放中的音乐允许单独调整音量
    /// </summary>
    public void SetMusiceVolume(string name,float volume)
    {
        // Dropped while muted, like the other volume calls.
        if (m_AudioMute)
            return;

        int index = m_MusicNames.IndexOf(name);

        if (index == -1 || index >= m_MusicAudioCtrls.Count)
        {
            Debug.LogWarning("Music name not in list");
            return;
        }

        m_MusicAudioCtrls[index].SetVolume(volume);
    }
	/// <summary>
	/// 正在播放中的音乐允许单独调整音量
	/// </summary>
	public void SetMusiceVolume(int index, float volume)
	{
		if (m_AudioMute)
			return;

		if (index == -1 || index >= m_MusicAudioCtrls.Count)
		{
			Debug.LogWarning("Music name not in list");
			return;
		}

		m_MusicAudioCtrls[index].SetVolume(volume);
	}



}
