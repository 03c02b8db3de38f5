/*
 * Plays named clips from m_CustomerAudioDic through AudioSources borrowed from a
 * GameCenterAudioSourcePool on the same GameObject, and hands each source back to the pool when it
 * stops. Every playing source has an AudioData entry in a dictionary, holding its auto-return
 * coroutine, its volume-fade coroutine and their callbacks. Stop and StopAllPlayingAudio cancel
 * those coroutines before returning the source. Non-looping clips stop by themselves after their
 * length, while looping ones play until stopped. The mute state follows SoundCtrl's sound switch
 * through a delegate added in Init and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// Audio播放控制
    /// </summary>
    public class GameCenterAudioManager : MonoBehaviour
    {
        #region - Class -
        /// <summary>
        /// ExData
        /// </summary>
        private class AudioData
        {
            // 自動回收
            public Coroutine m_AutoRecoverCoroutine = null;
            /// <summary>
            /// Runs just before an auto-returned source is stopped. A manual Stop does not call it.
            /// </summary>
            public Action m_AutoRecoverCallBack = null;

            // 音量平滑移動
            public Coroutine m_VolumeMoveCoroutine = null;
            /// <summary>
            /// Runs when a fade reaches its full duration. It is skipped if Stop or a newer fade
            /// cancels the fade first.
            /// </summary>
            public Action m_VolumeMoveCallBack = null;
        }
        #endregion
            
        #region - Private Data -
        private bool m_bIsMute = false;
        private GameCenterAudioSourcePool m_AudioSourcePool = null;

        // Ex Data
        private Dictionary<AudioSource, AudioData> m_PlayingAudioSourceExDataList = new Dictionary<AudioSource, AudioData>();
        #endregion

        #region - Public Data -
        /// <summary>
        /// Set in Init and cleared in OnDestroy. When there are two managers, the newest one
        /// overwrites it, and destroying either one clears it.
        /// </summary>
        public static GameCenterAudioManager Instance = null;
        public AudioClipDictionary m_CustomerAudioDic = new AudioClipDictionary();
        #endregion

        void Awake()
        {
            Init();
        }

        void OnDestroy()
        {
            Instance = null;
            m_CustomerAudioDic.Clear();
            SoundCtrl.Instance.OnSoundSwitchCtelDelegate -= SyncAudioMute;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            Instance = this;
            // The mute state starts from the sound switch's current value.
            m_bIsMute = !SoundCtrl.Instance.SoundSwitch;
            // Play takes its sources from this pool, so a GameCenterAudioSourcePool must be
            // present on the same GameObject.
            m_AudioSourcePool = GetComponent<GameCenterAudioSourcePool>();
            SoundCtrl.Instance.OnSoundSwitchCtelDelegate += SyncAudioMute;
        }

        /// <summary>
        /// 播放Clip
        /// </summary>
        public AudioSource Play(string AudioKey, bool _bIsLoop = false, Action _CallBack = null)
        {
            // An empty key, or a key missing from m_CustomerAudioDic, returns null and plays
            // nothing, so callers must check the result.
            if (string.IsNullOrEmpty(AudioKey))
            {
                return null;
            }

            AudioData csEx = new AudioData();
            AudioClip clip = GetDictionaryAudio(AudioKey);
            if (clip == null)
            {
                return null;
            }

            csEx.m_AutoRecoverCallBack = _CallBack;

            // Play Start
            AudioSource _AudioSource = m_AudioSourcePool.Use();
            // Every borrowed source gets its mute, loop and volume reset here, so a fade from its
            // previous use does not carry over.
            _AudioSource.mute = m_bIsMute;
            _AudioSource.clip = clip;
            _AudioSource.loop = _bIsLoop;
            _AudioSource.volume = 1f;
            _AudioSource.Play();

            // 不循環的話要自動回收
            if (_bIsLoop == false)
            {
                // Only non-looping sources are returned automatically. A looping source stays
                // tracked until Stop or StopAllPlayingAudio is called.
                csEx.m_AutoRecoverCoroutine = StartCoroutine(AutoRecoverAudioSource(_AudioSource));
            }

            // ADD
            m_PlayingAudioSourceExDataList.Add(_AudioSource, csEx);
            return _AudioSource;
        }

        /// <summary>
        /// 停止並回收
        /// </summary>
        public void Stop(AudioSource _AudioSource)
        {
            if (_AudioSource == null)
            {
                return;
            }

            // The volume is restored even for a source that is not tracked, because this line runs
            // before the tracking check.
            _AudioSource.volume = 1f;

            // 防呆
            if (m_PlayingAudioSourceExDataList.ContainsKey(_AudioSource) == false)
            {
                // Untracked sources, including ones already stopped, are ignored. A second Stop on
                // the same source therefore does not put it into the pool twice.
                return;
            }

            // Stop Auto Coroutine
            if (m_PlayingAudioSourceExDataList[_AudioSource].m_AutoRecoverCoroutine != null)
            {
                StopCoroutine(m_PlayingAudioSourceExDataList[_AudioSource].m_AutoRecoverCoroutine);
            }
            if (m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCoroutine != null)
            {
                StopCoroutine(m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCoroutine);
            }

            // The source is stopped and its clip cleared before it goes back, so the next Use
            // starts from a clean source.
            _AudioSource.Stop();
            _AudioSource.clip = null;

            // 回收
            m_AudioSourcePool.Recover(_AudioSource);

            // Remove
            m_PlayingAudioSourceExDataList.Remove(_AudioSource);
        }

        /// <summary>
        /// 停止並回收全部正在播放
        /// </summary>
        public void StopAllPlayingAudio()
        {
            // The loop does not call Stop, because Stop removes entries and would change the
            // dictionary during enumeration. The dictionary is cleared once after the loop
            // instead, and no callbacks run.
            foreach (KeyValuePair<AudioSource, AudioData> csPair in m_PlayingAudioSourceExDataList)
            {
                if (m_PlayingAudioSourceExDataList[csPair.Key].m_AutoRecoverCoroutine != null)
                {
                    StopCoroutine(m_PlayingAudioSourceExDataList[csPair.Key].m_AutoRecoverCoroutine);
                }
                if (m_PlayingAudioSourceExDataList[csPair.Key].m_VolumeMoveCoroutine != null)
                {
                    StopCoroutine(m_PlayingAudioSourceExDataList[csPair.Key].m_VolumeMoveCoroutine);
                }

                csPair.Key.Stop();
                csPair.Key.clip = null;

                m_AudioSourcePool.Recover(csPair.Key);
            }

            // Clear
            m_PlayingAudioSourceExDataList.Clear();
        }

        /// <summary>
        /// 音量平滑改變 (currvalue, targetvalue, time, action)
        /// </summary>
        public void VolumeMoveTowards(AudioSource _AudioSource, float _fA, float _fB, float _fDuration, Action _CallBack = null)
        {
            if (_AudioSource == null || m_PlayingAudioSourceExDataList.ContainsKey(_AudioSource) == false)
            {
                return;
            }

            // A new fade replaces both the callback and any running fade, so only the latest
            // fade's callback can run.
            m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCallBack = _CallBack;

            if (m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCoroutine != null)
            {
                StopCoroutine(m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCoroutine);
            }
            m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCoroutine = StartCoroutine(VolumeMoveTowards_Sub(_AudioSource, _fA, _fB, _fDuration));
        }

        /// <summary>
        /// 設置靜音
        /// </summary>
        public void SetMute(bool _bIsMute)
        {
            // This changes sources that are already playing. Sources started later pick up
            // m_bIsMute in Play.
            m_bIsMute = _bIsMute;
            foreach (KeyValuePair<AudioSource, AudioData> csPair in m_PlayingAudioSourceExDataList)
            {
                csPair.Key.mute = m_bIsMute;
            }
        }

        /// <summary>
        /// Sync Switch
        /// </summary>
        public void SyncAudioMute(bool soundOn)
        {
            // Turning sound off while unmuted mutes the sources, and sound on always unmutes them.
            // If already muted and sound is off, the sources are left as they are. Either way,
            // m_bIsMute ends as !soundOn.
            if(m_bIsMute == false && soundOn == false)
            {
                SetMute(true);
            }
            else if (soundOn)
            {
                SetMute(false);
            }

            m_bIsMute = !soundOn;
        }

        #region Private 

        /// <summary>
        /// Returns null for unknown keys instead of throwing.
        /// </summary>
        private AudioClip GetDictionaryAudio(string _sAudioKey)
        {
            if (m_CustomerAudioDic.ContainsKey(_sAudioKey))
            {
                return m_CustomerAudioDic[_sAudioKey];
            }

            return null;
        }

        /// <summary>
        /// 自動回收
        /// </summary>
        IEnumerator AutoRecoverAudioSource(AudioSource _AudioSource)
        {
            // Waits the clip's length in scaled time; for example, a 2.5 s clip is returned after
            // 2.5 s at a time scale of 1. The callback runs before Stop, while the source is still
            // tracked.
            yield return new WaitForSeconds(_AudioSource.clip.length);

            if (m_PlayingAudioSourceExDataList[_AudioSource].m_AutoRecoverCallBack != null)
            {
                m_PlayingAudioSourceExDataList[_AudioSource].m_AutoRecoverCallBack();
            }

            // Stop
            Stop(_AudioSource);
        }

        IEnumerator VolumeMoveTowards_Sub(AudioSource _AudioSource, float _fA, float _fB, float _fDuration)
        {
            _AudioSource.volume = _fA;
            float ElapsedTime = 0f;
            // The rate is 1/duration per second, and MoveTowards stops at _fB. For example, a fade
            // from 1 to 0.5 over 2 s moves 0.5 per second, reaches 0.5 after about 1 s and holds
            // there. A duration of 0 skips the loop, leaves the volume at _fA and runs the
            // callback at once.
            float Updatevalue = 1f / _fDuration;
            while (ElapsedTime < _fDuration)
            {
                _AudioSource.volume = Mathf.MoveTowards(_AudioSource.volume, _fB, Updatevalue * Time.deltaTime);
                ElapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if (m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCallBack != null)
            {
                m_PlayingAudioSourceExDataList[_AudioSource].m_VolumeMoveCallBack();
            }
        }
        #endregion

        /// <summary>
        /// 播放按鍵聲
        /// </summary>
        public void PlayButtonClickSound()
        {
            // "buttonClick" must be a key in m_CustomerAudioDic, or nothing plays.
            Play("buttonClick");
        }
    }
}
