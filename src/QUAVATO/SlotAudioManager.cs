/*
 * Plays named audio clips through Unity AudioSources. One-shot sounds normally borrow a source
 * from the sibling AudioSourcePool, while looping or non-pool sounds get a dedicated source per
 * clip key on this GameObject. Every source started by Play is tracked with its coroutines,
 * callbacks and pool flag until Stop or StopAllPlayingAudio releases it. One-shot sounds release
 * themselves after the clip length, running the caller's callback first. Init must run before a
 * pooled Play, since it sets the static Instance and fetches the pool.
 */
using QUAVATO.SlotGameEx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    [RequireComponent(typeof(AudioSourcePool))]
    public class SlotAudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set only by Init and cleared in OnDestroy, so it is null before Init runs.
        /// </summary>
        public static SlotAudioManager Instance = null;

        public float CurVolume { get { return m_fVolume; } }

        /// <summary>
        /// Seeded from SlotGameDataEx in Init, applied to each source as Play starts it, and pushed
        /// to all tracked sources by SetMute.
        /// </summary>
        private bool m_bIsMute = false;

        private AudioSourcePool m_AudioSourcePool;  //AudioSource池子
        /// <summary>
        /// Used by Play whenever the caller passes a negative volume.
        /// </summary>
        private float m_fVolume = 1F;

        /// <summary>
        /// Lookup checks this dictionary before m_CustomerAudioDic, so a key present in both
        /// resolves to the common clip.
        /// </summary>
        public AudioClipDictionary m_CommonAudioDic = new AudioClipDictionary();
        public AudioClipDictionary m_CustomerAudioDic = new AudioClipDictionary();


        /// <summary>
        /// Holds one AudioSource per clip key, created on first non-pool use and reused afterwards;
        /// entries are only dropped in OnDestroy.
        /// </summary>
        private Dictionary<string, AudioSource> m_AudioSourceNonPoolDic = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Holds each source between Play and Stop. Stop, VolumeMoveTowards and the auto-recover
        /// callback all act only on sources found here.
        /// </summary>
        private Dictionary<AudioSource, AudioExData> m_PlayingAudioSourceExDataDic = new Dictionary<AudioSource, AudioExData>();

        private void OnDestroy()
        {
            Instance = null;
            m_CommonAudioDic.Clear();
            m_CustomerAudioDic.Clear();
            m_AudioSourceNonPoolDic.Clear();
            m_PlayingAudioSourceExDataDic.Clear();
        }

        public void Init()
        {
            m_bIsMute = SlotGameDataEx.m_bIsMute;
            Instance = this;
            m_AudioSourcePool = GetComponent<AudioSourcePool>();
        }

        /// <summary>
        /// Returns null when the pool is used, because Play hands back only non-pool sources.
        /// </summary>
        public AudioSource PlayOnce(string AudioKey, Action _CallBack = null, bool _bUsePool = true)
        {
            return Play(AudioKey, false, -1, _CallBack, _bUsePool);
        }

        public AudioSource PlayOnceWithVolume(string AudioKey, float fVolume, Action _CallBack = null, bool _bUsePool = true)
        {
            return Play(AudioKey, false, fVolume, _CallBack, _bUsePool);
        }

        /// <summary>
        /// Looping forces non-pool, so this returns the dedicated source, which is the handle
        /// needed to Stop it later; it returns null for an empty key or unknown clip.
        /// </summary>
        public AudioSource PlayLoop(string AudioKey)
        {
            return Play(AudioKey, true);
        }



        /// <summary>
        /// Volume is reset to 1 even for untracked sources, because it happens before the tracking
        /// check.
        /// </summary>
        public void Stop(AudioSource _AudioSource)
        {
            if (_AudioSource == null)
                return;

            _AudioSource.volume = 1;
            if (!m_PlayingAudioSourceExDataDic.ContainsKey(_AudioSource))
                return;

            // Cancelling auto-recover keeps it from calling Stop later on a source that may
            // already be reused.
            if (m_PlayingAudioSourceExDataDic[_AudioSource].m_AutoRecoverCoroutine != null)
                StopCoroutine(m_PlayingAudioSourceExDataDic[_AudioSource].m_AutoRecoverCoroutine);

            if (m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCoroutine != null)
                StopCoroutine(m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCoroutine);

            // Pooled sources go back to the pool; non-pool ones stay in m_AudioSourceNonPoolDic
            // for the same key.
            if (m_PlayingAudioSourceExDataDic[_AudioSource].m_bUsePool)
                m_AudioSourcePool.Recover(_AudioSource);

            _AudioSource.Stop();
            _AudioSource.clip = null;

            m_PlayingAudioSourceExDataDic.Remove(_AudioSource);
            // This clears only the local parameter, so the caller still holds its reference.
            _AudioSource = null;
        }

        public void StopAllPlayingAudio()
        {
            // The dictionary is cleared once after the loop rather than per entry, which keeps the
            // enumeration valid. Unlike Stop, this loop does not reset volume.
            foreach (KeyValuePair<AudioSource, AudioExData> item in m_PlayingAudioSourceExDataDic)
            {
                if (m_PlayingAudioSourceExDataDic[item.Key].m_AutoRecoverCoroutine != null)
                    StopCoroutine(m_PlayingAudioSourceExDataDic[item.Key].m_AutoRecoverCoroutine);

                if (m_PlayingAudioSourceExDataDic[item.Key].m_VolumeMoveCoroutine != null)
                    StopCoroutine(m_PlayingAudioSourceExDataDic[item.Key].m_VolumeMoveCoroutine);

                item.Key.Stop();
                item.Key.clip = null;
                if (m_PlayingAudioSourceExDataDic[item.Key].m_bUsePool)
                    m_AudioSourcePool.Recover(item.Key);
            }

            m_PlayingAudioSourceExDataDic.Clear();
        }
        /// <summary>
        /// 将AudioSource的音量大小从 A 平滑移动至 B
        /// </summary>
        /// <param name="_AudioSource"></param>
        /// <param name="_fA"></param>
        /// <param name="_fB"></param>
        /// <param name="_fDuration"></param>
        public void VolumeMoveTowards(AudioSource _AudioSource, float _fA, float _fB, float _fDuration, Action _CallBack = null)
        {
            if (_AudioSource == null || !m_PlayingAudioSourceExDataDic.ContainsKey(_AudioSource))
                return;

            // The newest call replaces the callback, and any running fade is stopped, so only the
            // latest fade ends with a callback.
            m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCallBack = _CallBack;
            if (m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCoroutine != null)
                StopCoroutine(m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCoroutine);

            m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCoroutine =
                StartCoroutine(VolumeMoveTowards_Sub(_AudioSource, _fA, _fB, _fDuration));
        }

        /// <summary>
        /// 调节静音
        /// </summary>
        /// <param name="_bIsMute"></param>
        public void SetMute(bool _bIsMute)
        {
            m_bIsMute = _bIsMute;

            List<AudioSource> PlayingList = new List<AudioSource>(m_PlayingAudioSourceExDataDic.Keys);
            for (int i = 0; i < PlayingList.Count; i++)
            {
                // Idle sources are skipped here; Play applies the flag when it next starts them.
                PlayingList[i].mute = m_bIsMute;
            }
        }

        /// <summary>
        /// 调节音量
        /// </summary>
        /// <param name="_fVolume"></param>
        public void SetVolume(float _fVolume)
        {
            m_fVolume = _fVolume;

            List<AudioSource> PlayingList = new List<AudioSource>(m_PlayingAudioSourceExDataDic.Keys);
            for (int i = 0; i < PlayingList.Count; i++)
            {
                // Overwrites any volume given to PlayOnceWithVolume and the current value of a
                // running fade.
                PlayingList[i].volume = m_fVolume;
            }
        }

        private AudioSource Play(string AudioKey, bool _bIsLoop = false, float _fVolume = -1, Action _CallBack = null, bool _bUsePool = true)
        {
            // Loops skip auto-recover, which is the path that returns pooled sources, so they must
            // use a dedicated source.
            if (_bIsLoop)
                _bUsePool = false;

            if (string.IsNullOrEmpty(AudioKey))
                return null;

            AudioExData _AudioExData = new AudioExData();
            var audioClip = GetDictionaryAudio(AudioKey);

            if (audioClip == null)
                return null;

            _AudioExData.m_AutoRecoverCallBack = _CallBack;
            _AudioExData.m_bUsePool = _bUsePool;

            AudioSource _AudioSource = null;
            if (_bUsePool)
                _AudioSource = m_AudioSourcePool.Use(); //从AudioSource池子里获取一个空的
            else
            {
                // Reusing the per-key source cuts off whatever that key was already playing.
                _AudioSource = UseNonPoolAudioSource(AudioKey);
                Stop(_AudioSource);
            }

            // Any negative value, such as the -1 from PlayOnce, selects m_fVolume; 0 stays silent.
            if (_fVolume < 0)
                _fVolume = m_fVolume;

            _AudioSource.mute = m_bIsMute;
            _AudioSource.clip = audioClip;
            _AudioSource.loop = _bIsLoop;
            _AudioSource.volume = _fVolume;
            _AudioSource.Play();

            // Loops get no auto-recover coroutine and play until Stop or StopAllPlayingAudio.
            if (!_bIsLoop)
                _AudioExData.m_AutoRecoverCoroutine = StartCoroutine(AutoRecoverAudioSource(_AudioSource));

            // Add throws if this source is already tracked. A non-pool source is keyed by
            // AudioKey, so it is stopped above before being reused for the same key.
            m_PlayingAudioSourceExDataDic.Add(_AudioSource, _AudioExData);


            //非池子循环音乐返回AudioSource
            if (_bUsePool)
                return null;
            else
                return _AudioSource;
        }

        /// <summary>
        /// An unknown key yields null, so Play returns null without touching any source.
        /// </summary>
        private AudioClip GetDictionaryAudio(string _sAudioKey)
        {
            if (m_CommonAudioDic.ContainsKey(_sAudioKey))
                return m_CommonAudioDic[_sAudioKey];
            else if (m_CustomerAudioDic.ContainsKey(_sAudioKey))
                return m_CustomerAudioDic[_sAudioKey];

            return null;
        }

        private IEnumerator AutoRecoverAudioSource(AudioSource _AudioSource)
        {
            // WaitForSeconds counts scaled time, so Time.timeScale stretches or shortens this
            // wait.
            yield return new WaitForSeconds(_AudioSource.clip.length);
            // The callback runs before Stop, while the source is still tracked.
            if (m_PlayingAudioSourceExDataDic.ContainsKey(_AudioSource)
                 && m_PlayingAudioSourceExDataDic[_AudioSource].m_AutoRecoverCallBack != null)
                m_PlayingAudioSourceExDataDic[_AudioSource].m_AutoRecoverCallBack();

            Stop(_AudioSource);
        }

        private IEnumerator VolumeMoveTowards_Sub(AudioSource _AudioSource, float _fA, float _fB, float _fDuration)
        {
            _AudioSource.volume = _fA;

            float ElapsedTime = 0;
            // Rate is one volume unit per duration. For A=0, B=1 and duration 2, volume rises by
            // 0.5 per second and reaches 1 at 2 s. For A=1, B=0.5, it reaches 0.5 after 1 s and
            // holds. A zero duration gives infinity, skips the loop, and leaves the volume at A.
            float Updatevalue = 1.0f / _fDuration;

            while (ElapsedTime < _fDuration)
            {
                _AudioSource.volume = Mathf.MoveTowards(_AudioSource.volume, _fB, Updatevalue * Time.deltaTime);
                ElapsedTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            // Stop cancels this coroutine, so the entry still exists when the fade finishes
            // normally.
            if (m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCallBack != null)
            {
                m_PlayingAudioSourceExDataDic[_AudioSource].m_VolumeMoveCallBack();
            }
        }

        private AudioSource UseNonPoolAudioSource(string _sAudioClipName)
        {
            AudioSource _AudioSource = null;
            if (!m_AudioSourceNonPoolDic.ContainsKey(_sAudioClipName))
            {
                _AudioSource = gameObject.AddComponent<AudioSource>();
                m_AudioSourceNonPoolDic.Add(_sAudioClipName, _AudioSource);
            }
            else
                _AudioSource = m_AudioSourceNonPoolDic[_sAudioClipName];

            return _AudioSource;
        }


        /// <summary>
        /// Per-playback bookkeeping stored in m_PlayingAudioSourceExDataDic and discarded by Stop.
        /// </summary>
        private class AudioExData
        {
            public Coroutine m_AutoRecoverCoroutine;
            public Action m_AutoRecoverCallBack;

            public Coroutine m_VolumeMoveCoroutine;
            public Action m_VolumeMoveCallBack;

            public bool m_bUsePool = true;
        }

    }
}
