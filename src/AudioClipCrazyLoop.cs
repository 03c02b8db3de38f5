using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one short clip that is retriggered very often (coin counts, fly-ins): each Play starts
/// it on the next of a ring of AudioSources, so a new play does not cut off the ones still sounding.
/// </summary>
public class AudioClipCrazyLoop : MonoBehaviour
{
    [SerializeField]
    private AudioClip m_Clip = null;
    [SerializeField]
    private int m_iSourceCount = 4;
    [SerializeField]
    private float m_fVolume = 1f;

    private List<AudioSource> m_SourceList = new List<AudioSource>();
    private int m_iNextIndex = 0;

    public void Play()
    {
        if (m_Clip == null)
        {
            return;
        }
        while (m_SourceList.Count < Mathf.Max(1, m_iSourceCount))
        {
            m_SourceList.Add(gameObject.AddComponent<AudioSource>());
        }

        AudioSource _Next = m_SourceList[m_iNextIndex];
        m_iNextIndex = (m_iNextIndex + 1) % m_SourceList.Count;
        _Next.clip = m_Clip;
        _Next.volume = m_fVolume;
        _Next.Play();
    }
}
