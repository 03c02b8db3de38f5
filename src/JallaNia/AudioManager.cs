/*
 * Central audio player: at start-up it instantiates an audio prefab whose AudioStocker turns clips
 * into named AudioSources, then plays, stops and mutes sound effects, music and character death
 * voices by name. Every play call checks the mute flags and whether loading has finished. Before
 * loading, sounds are dropped, but one music request is remembered and replayed in the load
 * callback. Sound, music and voice mutes are written to PlayerPrefs. A temporary mute lets only
 * the clips named in m_AllowPlayAudioSource through and forces music off. The current track is
 * tracked in m_PlayingBGM, which PlayBGM, SwitchBGM, StopMusic and the mute setters all read or
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Sound clip name to its AudioSource; starts empty and is replaced by the AudioStocker's
        /// dictionary once loading finishes, so every lookup before then misses.
        /// </summary>
        private SortedDictionary<string, AudioSource> m_SoundSource = new SortedDictionary<string, AudioSource>();
        private SortedDictionary<string, AudioSource> m_BGMSource = new SortedDictionary<string, AudioSource>();
        /// <summary>
        /// Pool of extra sources for the treasure bowl sound, each on its own GameObject; a source
        /// goes back into the queue once its clip has had time to finish.
        /// </summary>
        private Queue<AudioSource> m_TreasureBowls;

        /// <summary>
        /// Source last started by PlayBGM or SwitchBGM; null until then and after StopMusic.
        /// PlayBGM skips a key whose source is this one.
        /// </summary>
        private AudioSource m_PlayingBGM = null;
        /// <summary>
        /// Set when PlayBGM is called before loading; m_Key, m_fVolume and m_bLoop then hold that
        /// request for the load callback, and only the latest such request is kept.
        /// </summary>
        private bool m_BGMQueue = false;
        private string m_Key;
        private float m_fVolume;
        private bool m_bLoop;

        /// <summary>
        /// Sound key for the treasure bowl; InitLanguage switches it to the English clip for any
        /// language other than CHT and CHS.
        /// </summary>
        private string m_treasureSound = "Cake_atk_ch";
        [NonSerialized]
        public bool m_bBGMIsMute;
        [NonSerialized]
        public bool m_bSoundIsMute;

        /// <summary>
        /// While true, the play methods ignore every key not among the m_AllowPlayAudioSource
        /// values. Setting it directly skips the music mute bookkeeping in SetTempSoundMute.
        /// </summary>
        [NonSerialized]
        public bool m_bTempSoundIsMute = false;
        /// <summary>
        /// The music mute from before the temporary mute, which ending it brings back.
        /// </summary>
        private bool m_bBGMMuteBeforeTemp = false;
        [NonSerialized]
        public bool m_bVoiceIsMute;

        /// <summary>
        /// Only the values are read, by ContainsValue; the integer keys just keep the entries
        /// distinct.
        /// </summary>
        [NonSerialized]
        private Dictionary<int, string> m_AllowPlayAudioSource = new Dictionary<int, string>();

        public int m_FlashFishCount = 0;

        /// <summary>
        /// Set in the load callback only when the prefab has an AudioStocker; until then every play
        /// and stop method returns early.
        /// </summary>
        private bool m_bAudioLoaded = false;

        /// <summary>
        /// Becomes CH or EN in InitLanguage and is appended to the type name in PlayDeadVoice.
        /// </summary>
        private string m_Language = string.Empty;

        public Action OnInGameAudioCreate = null;

        /// <summary>
        /// Type name plus language suffix mapped to candidate voice clip keys, one of which
        /// PlayDeadVoice picks at random.
        /// </summary>
        private Dictionary<string, string[]> m_DeadVoiceDict = new Dictionary<string, string[]>();


        /// <summary>
        /// 單例模式 (?
        /// </summary>
        private static AudioManager m_Instance = null;
        /// <summary>
        /// Creates a new GameObject with this component on first use when none exists; AddComponent
        /// runs Awake at once, so the new instance starts loading its audio straight away.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject go = new GameObject();
                    m_Instance = go.AddComponent<AudioManager>();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 一開始執行
        /// </summary>
        void Awake()
        {
            // A second manager destroys its own object and keeps the first as the instance;
            // returning here also skips LoadAudio, so only one audio prefab is created.
            if (m_Instance != null && m_Instance != this)
            {
                GameObject.Destroy(this.gameObject);
                return; //只能有一個SrcMgr
            }
            m_Instance = this;

            this.gameObject.name = this.GetType().Name;
            LoadAudio();


            // Everything starts muted until InitMute sets sound and music from the lobby setting.
            // StopAllSound does nothing yet because loading has not finished.
            this.SetSoundMute(true);
            this.SetBGMMute(true);

            // Passing false leaves the saved VoiceMute preference as it was, which InitMute later
            // reads back.
            SetVoiceMute(true, false);

            m_TreasureBowls = new Queue<AudioSource>();
        }

        /// <summary>
        /// void Awake() 結束後執行
        /// </summary>
        void Start()
        {
            // Language is read before the voice table is used. Dictionary.Add throws on a repeated
            // key, and Start runs once per component, which keeps these Add calls from repeating.
            InitLanguage();
            InitAllowPlayAudioSource();
            InitDeadVoiceDict();
            // 沒有需初始化, 避免遊戲內聲音、音樂無法控制
            if (SceneLoading.instance == null)
            {
                InitMute();
            }
        }

        /// <summary>
        /// void OnDestroy
        /// </summary>
        void OnDestroy()
        {
            // Only the live instance clears the static reference, so a destroyed duplicate leaves
            // the working manager in place.
            if (m_Instance == this)
            {
                m_Instance = null;
            }
            // After loading these are the same dictionary objects the AudioStocker hands out, so
            // clearing them empties them for it too.
            m_SoundSource.Clear();
            m_BGMSource.Clear();
        }

        void LoadAudio()
        {
            // The callback receives the prefab; instantiating it and running AudioStocker.Init
            // builds one AudioSource per clip.
            SourceManager.Instance.Load("games", "InGameAudio", (prefab) =>
            {
                GameObject audioObj = Instantiate(prefab);
                if (audioObj == null)
                {
                    return;
                }

                //取得 AudioStocker
                AudioStocker audioStocker = audioObj.GetComponent<AudioStocker>();
                if (audioStocker != null)
                {
                    m_bAudioLoaded = true;
                    audioStocker.Init();
                    // Init must run before these getters, since it is what fills the dictionaries.
                    m_SoundSource = audioStocker.GetSoundSource();
                    m_BGMSource = audioStocker.GetBGMSource();

                    // Replays the music request that PlayBGM stored while loading was unfinished;
                    // m_bAudioLoaded is already true, so this call plays the track instead of
                    // queueing it again.
                    if (m_BGMQueue)
                    {
                        m_BGMQueue = false;
                        PlayBGM(m_Key, m_fVolume, m_bLoop);
                    }
                }

                // Listeners are told even when the prefab had no AudioStocker and nothing was
                // loaded.
                if (OnInGameAudioCreate != null)
                {
                    OnInGameAudioCreate();
                }

            }
            );
        }

        void InitAllowPlayAudioSource()
        {
            // Clips that may still play during a temporary mute.
            m_AllowPlayAudioSource.Add(0, "Jackpot_start");
            m_AllowPlayAudioSource.Add(1, "Jackpot_BGM01");
            m_AllowPlayAudioSource.Add(2, "Jackpot_BGM02");
            m_AllowPlayAudioSource.Add(3, "GoldenToad_Panel_Player");
        }

        void InitLanguage()
        {
            if (LanguageManager.Instance != null)
            {
                m_Language = LanguageManager.Instance.GetLanguage();
                // CHT and CHS both map to the CH assets; every other language uses EN. Without a
                // LanguageManager the defaults stay: the CH treasure sound and no suffix.
                m_treasureSound = (m_Language == "CHT" || m_Language == "CHS") ? "Cake_atk_ch" : "Cake_atk_en";
                m_Language = (m_Language == "CHT" || m_Language == "CHS") ? "CH" : "EN";
            }
        }
        void InitDeadVoiceDict()
        {
            // Each key is a name plus CH or EN; the array items are sound keys looked up in
            // m_SoundSource at play time, so a name with no matching clip plays nothing.
            m_DeadVoiceDict.Add("enumType_OctopusCH", new string[] { "cha08_13_ch", "cha08_14_ch" });
            m_DeadVoiceDict.Add("enumType_OctopusEN", new string[] { "cha08_13_en", "cha08_14_en" });
            m_DeadVoiceDict.Add("enumType_AnglerFishCH", new string[] { "cha04_12_ch", "cha04_13_ch" });
            m_DeadVoiceDict.Add("enumType_AnglerFishEN", new string[] { "cha04_12_en", "cha04_13_en" });
            m_DeadVoiceDict.Add("enumType_SeaTurtleCH", new string[] { "cha24_14_ch", "cha24_15_ch" });
            m_DeadVoiceDict.Add("enumType_SeaTurtleEN", new string[] { "cha24_14_ch", "cha24_15_ch" });
            m_DeadVoiceDict.Add("enumType_SawtoothSharkCH", new string[] { "cha_13_15_ch", "V5.cha04_14_ch" });
            m_DeadVoiceDict.Add("enumType_SawtoothSharkEN", new string[] { "cha13_15_en", "V5.cha04_14_en" });
            m_DeadVoiceDict.Add("enumType_MantaRayCH", new string[] { "Common.cha03_15_ch", "Common.cha03_14_ch" });
            m_DeadVoiceDict.Add("enumType_MantaRayEN", new string[] { "Common.cha03_15_en", "Common.cha03_14_en" });
            m_DeadVoiceDict.Add("enumType_GiantButterflyCH", new string[] { "V13.cha04_14_ch", "V2.cha09_15_ch" });
            m_DeadVoiceDict.Add("enumType_GiantButterflyEN", new string[] { "V2.cha09_14_en", "V2.cha09_15_en" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantButterflyCH", new string[] { "cha21_13_ch" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantButterflyEN", new string[] { "cha21_13_en" });
            m_DeadVoiceDict.Add("enumType_GiantNemoCH", new string[] { "V5.cha06_14_ch", "V5.cha06_15_ch" });
            m_DeadVoiceDict.Add("enumType_GiantNemoEN", new string[] { "cha10_22_en", "V5.cha06_14_en" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantNemoCH", new string[] { "V9.cha03_15_ch" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantNemoEN", new string[] { "cha22_12_en" });
            m_DeadVoiceDict.Add("enumType_GiantPufferFishCH", new string[] { "V4.cha05_14_ch", "V4.cha05_15_ch" });
            m_DeadVoiceDict.Add("enumType_GiantPufferFishEN", new string[] { "V4.cha05_14_ch", "Common.cha01_15_en" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantPufferFishCH", new string[] { "V5.cha08_14_ch" });
            m_DeadVoiceDict.Add("enumType_GoldenGiantPufferFishEN", new string[] { "cha08_19_en", "V2.cha05_15_en" });
            m_DeadVoiceDict.Add("enumType_SharkCH", new string[] { "cha19_15_ch", "cha19_14_ch" });
            m_DeadVoiceDict.Add("enumType_SharkEN", new string[] { "cha19_14_en", "cha19_15_en" });
            m_DeadVoiceDict.Add("enumType_GoldenSharkCH", new string[] { "V6.cha03_14_ch", "V6.cha03_15_ch" });
            m_DeadVoiceDict.Add("enumType_GoldenSharkEN", new string[] { "V6.cha03_14_en", "V6.cha03_15_en" });
            m_DeadVoiceDict.Add("enumType_KillerWhaleCH", new string[] { "V8.cha03_15_ch" });
            m_DeadVoiceDict.Add("enumType_KillerWhaleEN", new string[] { "cha15_12_en" });
            m_DeadVoiceDict.Add("enumType_GoldenKillerWhaleCH", new string[] { "V15.cha03_14_ch", "V15.cha03_15_ch" });
            m_DeadVoiceDict.Add("enumType_GoldenKillerWhaleEN", new string[] { "V2.cha06_14_en", "V2.cha06_14_en" });
            m_DeadVoiceDict.Add("enumType_SmallJellyFishCH", new string[] { "cha18_14_ch" });
            m_DeadVoiceDict.Add("enumType_SmallJellyFishEN", new string[] { "cha02_13_en" });
            m_DeadVoiceDict.Add("enumType_HumpbackWhaleCH", new string[] { "V8.cha06_15_ch" });
            m_DeadVoiceDict.Add("enumType_HumpbackWhaleEN", new string[] { "cha12_15_en" });
            m_DeadVoiceDict.Add("enumType_LobsterKingCH", new string[] { "V9.cha04_14_ch" });
            m_DeadVoiceDict.Add("enumType_LobsterKingEN", new string[] { "V2.cha07_14_en" });
            m_DeadVoiceDict.Add("enumType_TreasureBowlCH", new string[] { "v_moneybag" });
            m_DeadVoiceDict.Add("enumType_TreasureBowlEN", new string[] { "v_moneybag" });
            m_DeadVoiceDict.Add("enumType_CakeFishCH", new string[] { "Cake_die" });
            m_DeadVoiceDict.Add("enumType_CakeFishEN", new string[] { "Cake_die" });
            m_DeadVoiceDict.Add("enumType_FireStormCH", new string[] { "drill_title" });
            m_DeadVoiceDict.Add("enumType_FireStormEN", new string[] { "drill_title" });
        }
        public void InitMute()
        {
            if (GameLogic_Lobby.Instance != null)
            {
                // Sound and music both follow the lobby's single sound switch; without a lobby
                // both are turned on.
                SetSoundMute(!GameLogic_Lobby.Instance.GetLobbySoundOn());
                SetBGMMute(!GameLogic_Lobby.Instance.GetLobbySoundOn());
            }
            else
            {
                SetSoundMute(false);
                SetBGMMute(false);
            }

            if (PlayerUIManager.Instance != null)
            {
                // Any stored value other than true counts as false, and a missing key defaults to
                // false.
                string switchstr = PlayerPrefs.GetString("VoiceMute", "false") == "true" ? "true" : "false";
                PlayerUIManager.Instance.SetMuteVoice(switchstr == "true" ? true : false);
            }
        }

        /// <summary>
        /// Returns the clip length in seconds, or -1 for an unknown key, which includes every key
        /// before loading finishes.
        /// </summary>
        public float GetSoundLength(string sKey)
        {
            AudioSource _Source;
            if (m_SoundSource.TryGetValue(sKey, out _Source))
            {
                return _Source.clip.length;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Holds a key only from a PlayBGM call made before loading finished; other ways of
        /// starting music do not set it.
        /// </summary>
        public string GetBGMKey() { return m_Key; }

        /// <summary>
        /// 播放音效(單次)
        /// </summary>
        public void PlayOneShot(string sKey, float fVolume = 1)
        {
            // The same checks open every play method: sound mute, loading, then the temporary
            // mute's allow list.
            if (m_bSoundIsMute || !m_bAudioLoaded) { return; }
            if (m_bTempSoundIsMute)
            {
                if (!m_AllowPlayAudioSource.ContainsValue(sKey))
                {
                    return;
                }
            }
            AudioSource _Source;
            if (m_SoundSource.TryGetValue(sKey, out _Source))
            {
                // PlayOneShot layers a new copy on the shared source without stopping one already
                // playing, and fVolume scales the source's own volume rather than replacing it.
                _Source.PlayOneShot(_Source.clip, fVolume);
            }
        }

        /// <summary>
        /// 播放新音效(單次但是自動回收物件)
        /// </summary>
        public void PlaySoundTreasureBowls(float fVolume = 1)
        {
            // Runs as a coroutine so the source can be returned to the pool after the clip's
            // length has passed.
            StartCoroutine(PlaySoundTreasureBowl(fVolume));
        }

        private IEnumerator PlaySoundTreasureBowl(float fVolume = 1)
        {
            if (m_bSoundIsMute || !m_bAudioLoaded) { yield break; }
            if (m_bTempSoundIsMute)
            {
                if (!m_AllowPlayAudioSource.ContainsValue(m_treasureSound))
                {
                    yield break;
                }
            }

            AudioSource _Source;
            // A free pooled source is reused; otherwise a new GameObject gets a source with the
            // same clip as the shared treasure entry. Example: three calls close together with an
            // empty pool make three objects, and later calls reuse them once they are queued
            // again.
            if (m_TreasureBowls.Count > 0)
            {
                _Source = m_TreasureBowls.Dequeue();
            }
            else
            {
                AudioSource _SrcSource;
                if (m_SoundSource.TryGetValue(m_treasureSound, out _SrcSource))
                {
                    GameObject _gameObject = new GameObject();
                    _gameObject.name = "TresurebowlSound";
                    AudioSource _Audio = _gameObject.AddComponent<AudioSource>();
                    _Audio.clip = _SrcSource.clip;
                    _Source = _Audio;
                }
                else
                {
                    yield break;
                }
            }

            // Volume is set only when this call starts the source.
            if (!_Source.isPlaying)
            {

                _Source.volume = fVolume;
                _Source.Play();
            }

            // Waits for the clip's length before queueing the source, so it is not handed out
            // again while this play would still be running.
            yield return new WaitForSeconds(_Source.clip.length);
            m_TreasureBowls.Enqueue(_Source);
            yield break;
        }

        public void PlaySoundNoOverlapping(string sKey, bool bLoop = false, float fVolume = 1)
        {
            if (m_bSoundIsMute || !m_bAudioLoaded) { return; }
            if (m_bTempSoundIsMute)
            {
                if (!m_AllowPlayAudioSource.ContainsValue(sKey))
                {
                    return;
                }
            }
            AudioSource _Source;
            // A source already playing is left alone, so repeated calls neither restart it nor
            // change its volume or loop.
            if (m_SoundSource.TryGetValue(sKey, out _Source) && _Source.isPlaying == false)
            {
                _Source.volume = fVolume;
                _Source.loop = bLoop;
                _Source.Play();
            }
        }

        public void PlaySound(string sKey, bool bLoop = false, float fVolume = 1)
        {
            if (m_bSoundIsMute || !m_bAudioLoaded) { return; }
            if (m_bTempSoundIsMute)
            {
                if (!m_AllowPlayAudioSource.ContainsValue(sKey))
                {
                    return;
                }
            }
            AudioSource _Source;
            if (m_SoundSource.TryGetValue(sKey, out _Source))
            {
                _Source.volume = fVolume;
                _Source.loop = bLoop;
                // Play on a source already playing starts it over from the beginning, unlike
                // PlayOneShot.
                _Source.Play();
            }
        }

        public void PlayDeadVoice(string sKey, float Volume = 1.0f)
        {
            // Only the voice mute is checked here; PlayOneShot then applies the sound mute, the
            // loading check and the temporary-mute allow list as well.
            if (m_bVoiceIsMute) { return; }
            if (this.m_Language == string.Empty)
            {
                this.InitLanguage();
            }

            string[] voice;
            // Example: sKey enumType_Shark with language EN looks up enumType_SharkEN;
            // Random.Range with integers excludes the upper bound, so a two-item array yields
            // index 0 or 1. If the language is still unset, the key has no suffix and nothing
            // plays.
            if (m_DeadVoiceDict.TryGetValue(sKey + m_Language, out voice))
            {
                int voice_idx = UnityEngine.Random.Range(0, voice.Length);
                this.PlayOneShot(voice[voice_idx], 1);
            }
        }


        /// <summary>
        /// 停止指定音效
        /// </summary>
        public void StopSound(string sKey)
        {
            if (!m_bAudioLoaded) { return; }
            AudioSource _Source;
            if (m_SoundSource.TryGetValue(sKey, out _Source) && _Source.isPlaying)
            {
                _Source.Stop();
            }
        }
        /// <summary>
        /// 停止所有音效
        /// </summary>
        public void StopAllSound()
        {
            if (!m_bAudioLoaded) { return; }
            // Covers every named sound source, including voices and clips allowed during a
            // temporary mute; the pooled treasure bowl sources are not in this dictionary and keep
            // playing.
            foreach (AudioSource _Source in m_SoundSource.Values)
            {
                if (_Source.isPlaying)
                {
                    _Source.Stop();
                }
            }
        }

        /// <summary>
        /// 停止所有說話聲 以防移動玩家  
        /// </summary>
        public void StopAllVoice()
        {
            if (!m_bAudioLoaded) { return; }
            // Flattens the voice names of both languages; names listed more than once are simply
            // stopped again, and names with no source are skipped.
            List<string> AllSrtsFromDeadVoiceDic = new List<string>();
            foreach (string keyTakeString in m_DeadVoiceDict.Keys)
            {
                foreach (string nameString in m_DeadVoiceDict[keyTakeString])
                {
                    AllSrtsFromDeadVoiceDic.Add(nameString);
                }
            }

            for (int i = 0; i < AllSrtsFromDeadVoiceDic.Count; i++)
            {
                AudioSource _Source;
                if (m_SoundSource.TryGetValue(AllSrtsFromDeadVoiceDic[i], out _Source) && _Source.isPlaying)
                {
                    _Source.Stop();
                }
            }


        }


        /// <summary>
        /// 播放音樂
        /// </summary>
        public void PlayBGM(string sKey, float fVolume, bool bLoop = true)
        {
            // While music is muted the request is dropped, not queued, so unmuting falls back to
            // the choice made in SetBGMMute.
            if (m_bBGMIsMute)
            {
                return;
            }
            if (!m_bAudioLoaded)
            {
                // Before loading, m_BGMSource is still empty, so the lookup below misses and only
                // the stored request remains for the load callback.
                m_BGMQueue = true;
                m_Key = sKey;
                m_fVolume = fVolume;
                m_bLoop = bLoop;
            }
            AudioSource _Source;
            // Asking for the track already in m_PlayingBGM does nothing, so its volume and loop
            // setting are not changed.
            if (m_BGMSource.TryGetValue(sKey, out _Source) && m_PlayingBGM != _Source)
            {
                _Source.volume = fVolume;
                _Source.loop = bLoop;
                _Source.Play();
                m_PlayingBGM = _Source;
            }
        }
        /// <summary>
        /// 停止音樂
        /// </summary>
        public void StopBGM(string sKey)
        {
            if (!m_bAudioLoaded) { return; }
            AudioSource _Source;
            if (m_BGMSource.TryGetValue(sKey, out _Source) && _Source.isPlaying)
            {
                // m_PlayingBGM is not cleared here, even when the stopped source is the current
                // one; StopMusic is the method that clears it.
                _Source.Stop();
            }
        }
        /// <summary>Stops the music that is playing; the next PlayBGM starts it again.</summary>
        public void StopMusic()
        {
            if (m_PlayingBGM != null)
            {
                m_PlayingBGM.Stop();
                m_PlayingBGM = null;
            }
        }
        /// <summary>
        /// 轉換音樂
        /// </summary>
        public void SwitchBGM(string sKey, float fVolume = 1f, bool bLoop = true)
        {
            if (m_bBGMIsMute || !m_bAudioLoaded)
            {
                return;
            }
            // Both fades and the stop of the old track last one second.
            float _delay = 1f;
            if (m_PlayingBGM != null)
            {
                // The old source is kept in a local so the fade and the delayed stop keep acting
                // on it after m_PlayingBGM is reassigned below.
                AudioSource currentBGM = m_PlayingBGM;
                // The fade-out starts at full volume whatever the track's volume was, while the
                // new track fades from 0 to 1.
                DOVirtual.Float(1f, 0f, _delay, (float percentage) =>
                {
                    currentBGM.volume = percentage;
                });
                StartCoroutine(this.StopBGM(_delay, currentBGM));
            }
            AudioSource _Source;
            if (m_BGMSource.TryGetValue(sKey, out _Source))
            {
                DOVirtual.Float(0f, 1f, _delay, (float percentage) =>
                {
                    _Source.volume = percentage;
                });
                _Source.loop = bLoop;
                _Source.Play();
                m_PlayingBGM = _Source;
            }
        }

        /// <summary>
        /// Stops the given source after the delay; SwitchBGM uses it to end the faded-out track.
        /// </summary>
        private IEnumerator StopBGM(float delay, AudioSource audio)
        {
            yield return new WaitForSeconds(delay);
            audio.Stop();
        }

        /// <summary>
        /// 是否靜音
        /// </summary>
        public void SetSoundMute(bool isMute)
        {
            m_bSoundIsMute = isMute;
            // The stored string is true or false, the same form InitMute expects for VoiceMute.
            PlayerPrefs.SetString("SoundMute", m_bSoundIsMute ? "true" : "false");
            if (m_bSoundIsMute)
            {
                // 停止所有音效
                this.StopAllSound();
            }
        }
        /// <summary>
        /// 是否靜音
        /// </summary>
        public void SetBGMMute(bool isMute)
        {
            m_bBGMIsMute = isMute;
            PlayerPrefs.SetString("MusicMute", m_bBGMIsMute ? "true" : "false");

            // Unmuting plays the current track again if there is one; with none, it plays the game
            // info's BGM key, or else picks a lobby default and writes the chosen key into the
            // game info.
            if (isMute == false)
            {
                if (m_PlayingBGM != null)
                {
                    m_PlayingBGM.Play();
                }
                else if (ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM != null)
                {
                    this.PlayBGM(ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM, 1);
                }
                else if (GameLogic_Lobby.Instance != null)
                {

                    // Only the king_taco level gets its own track; all other levels and the
                    // no-lobby case use the same main track.
                    if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.king_taco)
                    {
                        ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = "01_Kingoctopus_BGM";
                        this.PlayBGM("01_Kingoctopus_BGM", 1);
                    }
                    else
                    {
                        ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = "ok2_main_bgm3";
                        this.PlayBGM("ok2_main_bgm3", 1);
                    }

                }
                else
                {
                    ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM = "ok2_main_bgm3";
                    this.PlayBGM("ok2_main_bgm3", 1);
                }
            }
            else
            {
                if (m_PlayingBGM != null)
                {
                    // Pause rather than Stop keeps m_PlayingBGM set, so unmuting can play it
                    // again.
                    m_PlayingBGM.Pause();
                }
            }
        }

        public void SetVoiceMute(bool isMute, bool UpdateRecord = true)
        {
            m_bVoiceIsMute = isMute;

            // When false, the preference keeps its stored value, as Awake relies on.
            if (UpdateRecord)
            {
                PlayerPrefs.SetString("VoiceMute", m_bVoiceIsMute ? "true" : "false");
            }

            if (m_bVoiceIsMute)
            {
                this.StopAllVoice();
            }
        }
        public void SetTempSoundMute(bool isMute)
        {
            // Records the user's music mute only on the change into a temporary mute, so a second
            // true call cannot store the forced mute itself. Example: music on, temp mute on saves
            // false; temp mute off then calls SetBGMMute(false) and music plays again, while a
            // user who had muted music stays muted.
            if (isMute && !m_bTempSoundIsMute)
            {
                m_bBGMMuteBeforeTemp = m_bBGMIsMute;
            }
            this.m_bTempSoundIsMute = isMute;

            if (m_bTempSoundIsMute)
            {
                // Stops everything, including allowed clips already playing; after that only
                // allowed keys can start.
                this.StopAllSound();
            }
            else
            {
                // Ending the temporary mute keeps the user's own sound mute. Music stays muted
                // while the temporary mute lasts, then goes back to the user's own mute.
                SetSoundMute(m_bSoundIsMute);
            }
            SetBGMMute(m_bTempSoundIsMute || m_bBGMMuteBeforeTemp);
        }
    }

}
