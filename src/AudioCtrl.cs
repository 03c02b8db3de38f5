using System.Collections;
using UnityEngine;

/// <summary>
/// Player for one clip, one per clip on the owner (AudioCtrlManager builds one per sound and per
/// music clip): its own AudioSource, play once or looped, pause, stop, volume, mute and timed
/// fades.
/// </summary>
public class AudioCtrl : MonoBehaviour
{
    public enum Type
    {
        Sound,
        Music,
    }

    private AudioSource m_Source;
    private Coroutine m_FadeCoroutine;

    public bool IsPlaying { get { return m_Source != null && m_Source.isPlaying; } }

    public void setAudioClip(AudioClip clip, Type type)
    {
        if (m_Source == null)
        {
            m_Source = gameObject.AddComponent<AudioSource>();
        }
        m_Source.clip = clip;
    }

    public void Play() { Play(1f, 1f); }

    public void PlayLoop() { PlayLoop(1f, 1f); }

    public void Play(float volume, float pitch) { Begin(volume, false); }

    public void PlayLoop(float volume, float pitch) { Begin(volume, true); }

    public void Pause()
    {
        if (m_Source != null)
            m_Source.Pause();
    }

    public void Stop()
    {
        StopFade();
        if (m_Source != null)
            m_Source.Stop();
    }

    public void SetVolume(float volume)
    {
        if (m_Source != null)
            m_Source.volume = volume;
    }

    public void SetMute(bool mute)
    {
        if (m_Source != null)
            m_Source.mute = mute;
    }

    /// <summary>Starts the clip at volume "from" and ramps it to "to" over duration seconds.</summary>
    public void FadeIn(float duration, float from, float to, bool loop)
    {
        Begin(from, loop);
        StopFade();
        m_FadeCoroutine = StartCoroutine(Fade(duration, from, to, false));
    }

    /// <summary>Ramps the volume to zero over duration seconds, then stops the clip.</summary>
    public void FadeOut(float duration)
    {
        if (m_Source == null)
            return;
        StopFade();
        m_FadeCoroutine = StartCoroutine(Fade(duration, m_Source.volume, 0f, true));
    }

    public void CoroutineFadeOut(float duration)
    {
        FadeOut(duration);
    }

    private void Begin(float volume, bool loop)
    {
        if (m_Source == null)
            return;
        StopFade();
        m_Source.volume = volume;
        m_Source.loop = loop;
        m_Source.Play();
    }

    private void StopFade()
    {
        if (m_FadeCoroutine != null)
        {
            StopCoroutine(m_FadeCoroutine);
            m_FadeCoroutine = null;
        }
    }

    private IEnumerator Fade(float duration, float from, float to, bool stopAtEnd)
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            m_Source.volume = Mathf.Lerp(from, to, duration > 0f ? t / duration : 1f);
            yield return null;
        }
        m_Source.volume = to;
        m_FadeCoroutine = null;
        if (stopAtEnd)
            m_Source.Stop();
    }
}
