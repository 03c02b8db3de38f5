/*
 * Drives the PK table's background images and background music. Awake stretches the root to fit
 * the camera aspect and shows one of two PK images at random. It also indexes its children by
 * their numeric names into m_BG and fills the sound pool. Awake then waits for the audio-created
 * event to call Init, which starts InitBG. Music is drawn at random from m_BGSoundList without
 * repeats until the pool is empty, and then the pool is refilled. King backgrounds are loaded on
 * demand and cached in m_KingBG. m_CurrentBG and m_CurrentBGObj record which background is shown
 * and are used by every switch.
 */
namespace JallaNia
{
    using ValriZo;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class FishPK_StandardEnviromentHandler : IEnviromentHandler
    {
        /// <summary>
        /// Holds a key of m_BG or m_KingBG; it stays -1 until a background has been chosen.
        /// </summary>
        int m_CurrentBG = -1;
        GameObject m_CurrentBGObj = null;

        [SerializeField]
        string[] m_BGSounds = null;
        public Camera m_BGCam = null;
        [SerializeField]
        Dictionary<int, GameObject> m_BG = new Dictionary<int, GameObject>();
        /// <summary>
        /// Holds the sounds not yet played in the current cycle; each draw removes its entry.
        /// </summary>
        List<string> m_BGSoundList = new List<string>();
        string m_CurrentBGSound = string.Empty;

        Dictionary<int, GameObject> m_KingBG = new Dictionary<int, GameObject>();
        Dictionary<FishRules.EFishEventType, string> m_KingBGSounds = new Dictionary<FishRules.EFishEventType, string>()
        {
            { FishRules.EFishEventType.KING_SPIDERCRAB_BG, "01_Kingcrab_BGM" },
        };

        [SerializeField]
        GameObject[] m_PKImg = null;


        void Awake()
        {
            // A 16:9 camera (aspect 1.78) gets a 1.1 horizontal stretch, and a 4:3 camera (aspect
            // 1.33) gets 1.3.
            if (m_BGCam.aspect > 1.6f)
            {
                gameObject.transform.localScale = new Vector3(1.1f, 1.0f, 1.0f);
            }
            else
            {
                gameObject.transform.localScale = new Vector3(1.3f, 1.0f, 1.0f);
            }

            // The integer Range excludes its upper bound, so this yields 0 or 1, and m_PKImg needs
            // at least two entries.
            int _Rnd = UnityEngine.Random.Range(0, 2);
            m_PKImg[_Rnd].SetActive(true);


            for (int i = 0; i < transform.childCount; i++)
            {
                // Each child name must parse as an int and be unique, or Parse or Add throws.
                m_BG.Add(int.Parse(transform.GetChild(i).name), transform.GetChild(i).gameObject);
            }

            InitBGSound();
            // Init removes itself from this event, so it runs once.
            AudioManager.Instance.OnInGameAudioCreate += Init;
        }

        public override void Init()
        {
            StartCoroutine(InitBG());
            AudioManager.Instance.OnInGameAudioCreate -= Init;
        }

        public override void OnChangeBG(int bgname)
        {
            // Asking for the background already shown does nothing, so no sound is drawn either.
            if (bgname == m_CurrentBG)
            {
                return;
            }

            if (m_BGSounds.Length > 0)
            {
                // Refills the pool once every sound has played. For example, with three sounds,
                // the fourth change refills the pool and draws from all three again.
                if (m_BGSoundList.Count <= 0)
                {
                    InitBGSound();
                }

                // The sound chosen here is passed to SwitchBackGroundImage rather than played
                // directly.
                int rnd = UnityEngine.Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[rnd];
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else
            {
                m_CurrentBGSound = "VS_main_bgm1";
            }

            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;

            // An unknown bgname throws KeyNotFoundException here, before any state has been
            // updated.
            IEnumerator _SwitchBG = SwitchBackGroundImage(m_BG[bgname], m_CurrentBGObj, 0.5f, 1, m_CurrentBGSound);
            StartCoroutine(_SwitchBG);
            m_CurrentBG = bgname;
            m_CurrentBGObj = m_BG[bgname];
        }

        public override void OnChangeKingBG(int bgname)
        {
            if (bgname == m_CurrentBG)
            {
                return;
            }

            //Check Did have this king BGM
            if (m_KingBGSounds.ContainsKey((FishRules.EFishEventType)bgname))
            {
                // The int key is cast to the event enum, and only KING_SPIDERCRAB_BG has its own
                // music, so other king backgrounds keep the current BGM.
                m_CurrentBGSound = m_KingBGSounds[(FishRules.EFishEventType)bgname];
                SwitchBGM(m_CurrentBGSound);
                GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
            }

            if (m_KingBG.ContainsKey(bgname))
            {
                // An already cached king background is reused, with an empty sound name.
                StartCoroutine(SwitchBackGroundImage(m_KingBG[bgname], m_CurrentBGObj, 0.5f, 1, String.Empty));
                m_CurrentBGObj = m_KingBG[bgname];
                m_CurrentBG = bgname;
            }
            else
            {
                // Loads the prefab whose name is the enum name of the key, then builds and shows
                // it in the callback.
                SourceManager.Instance.Load("games", ((FishRules.EFishEventType)bgname).ToString(), (bgPrefab) =>
                {
                    // If two loads for the same key overlap, the first to finish caches its
                    // instance, and later callbacks return without instantiating.
                    if (m_KingBG.ContainsKey(bgname))
                    {
                        return;
                    }

                    //進老闆BG
                    GameObject _BG = GameObject.Instantiate(bgPrefab) as GameObject;
                    _BG.SetActive(false);
                    // Keeps the world position while reparenting, then resets the local position
                    // to the parent's origin.
                    _BG.transform.SetParent(transform, true);
                    _BG.transform.localPosition = Vector3.zero;
                    m_KingBG.Add(bgname, _BG);

                    // m_CurrentBGObj is read when the load completes, so the outgoing background
                    // is whatever is current at that time.
                    StartCoroutine(SwitchBackGroundImage(_BG, m_CurrentBGObj, 0.5f, 1, String.Empty));

                    m_CurrentBGObj = _BG;
                    m_CurrentBG = bgname;
                });
            }
        }

        public override IEnumerator SwitchWaveBackGround(float waitTime, float waveSpeed)
        {
            if (m_BGSounds.Length > 0)
            {
                if (m_BGSoundList.Count <= 0)
                {
                    InitBGSound();  //從開頭再播一次
                }

                int rnd = UnityEngine.Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[rnd];
                SwitchBGM(m_CurrentBGSound);
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else
            {
                m_CurrentBGSound = "VS_main_bgm1";
            }

            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;

            // Backgrounds advance by key. From 2003 the next is 2004 if that child exists, and
            // otherwise it wraps back to 2001; a king background also returns to 2001.
            int nextBG = 2001;
            // The mask call below needs this object, so a current background must already be set,
            // as InitBG does.
            GameObject _currentBG = null;

            if (m_BG.ContainsKey(m_CurrentBG))
            {
                _currentBG = m_BG[m_CurrentBG];

                if (m_BG.ContainsKey(m_CurrentBG + 1))
                {
                    nextBG = m_CurrentBG + 1;
                }
            }
            else if (m_KingBG.ContainsKey(m_CurrentBG))
            {
                _currentBG = m_KingBG[m_CurrentBG];
                nextBG = 2001;
            }

            // Forces every Image under the incoming background to full alpha while keeping its
            // colour, so it is opaque when the wave reveals it.
            Image[] _EnterBGs = m_BG[nextBG].GetComponentsInChildren<Image>();
            for (int i = 0; i < _EnterBGs.Length; i++)
            {
                _EnterBGs[i].color = new Color(_EnterBGs[i].color.r, _EnterBGs[i].color.g, _EnterBGs[i].color.b, 1);
            }

            // The children with keys 1000, 1001 and 2017 must exist alongside nextBG, or the
            // lookups throw.
            IEnumerator routine = SwitchWaveBackGroundWithMask(gameObject.GetComponent<RectTransform>(),
                                                            m_BG[1000].GetComponent<RectTransform>(),
                                                            m_BG[nextBG].GetComponent<RectTransform>(),
                                                            m_BG[1001].GetComponent<RectTransform>(),
                                                            _currentBG.GetComponent<RectTransform>(),
                                                            m_BG[2017].GetComponent<RectTransform>(), 0.5f, 0.02f);

            StartCoroutine(routine);
            // State is updated as soon as the animation starts, not when it ends, so later calls
            // already see the new background.
            m_CurrentBG = nextBG;
            m_CurrentBGObj = m_BG[nextBG];
            // Yields once; the wave animation carries on in its own coroutine.
            yield return true;
        }

        public override void OnOceanKingEnter(FishRules.EFishEventType KingType)
        {
            if (KingType == FishRules.EFishEventType.KING_SPIDERCRAB_ENTER)
            {
                KingSpiderCrabEnter();
            }
        }

        public override void OnOceanKingLeave(FishRules.EFishEventType KingType)
        {
            if (KingType == FishRules.EFishEventType.KING_SPIDERCRAB_LEAVE)
            {
                KingSpiderCrabLeave();
            }
        }

        private void KingSpiderCrabEnter()
        {
            SourceManager.Instance.SpawnEffect("SpiderCrabBoss_Coming", (_Coming) =>
            {
                if (_Coming != null)
                {
                    TriggerAudio("02_Kingcrab_Coming");
                    // The effect is attached under the canvas root and despawned after 3.6
                    // seconds.
                    _Coming.transform.SetParent(m_CanvasRoot);
                    _Coming.transform.ResetLocal();
                    SourceManager.Instance.EffectDespawn(_Coming, 3.6f, true);
                }
            });

            // OnChangeKingBG is skipped only when 2005 is both cached and shown; in every other
            // case it loads or switches to 2005.
            if(!m_KingBG.ContainsKey(2005) || m_CurrentBG != 2005)
            {
                OnChangeKingBG(2005);
            }

            GameClient.Instance.getSkillSystem().KingSpiderEnter();
        }

        private void KingSpiderCrabLeave()
        {
            GameClient.Instance.getSkillSystem().KingSpiderLeave();
        }

        public override void OnJoinTable()
        {
        }

        IEnumerator InitBG()
        {
            // Unlike the other draws, this one has no refill check and relies on the pool that
            // Awake filled; its fallback track also differs.
            if (m_BGSounds.Length > 0)
            {
                int rnd = UnityEngine.Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[rnd];
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else
            {
                m_CurrentBGSound = "VS_main_bgm3";
            }

            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
            SwitchBGM(m_CurrentBGSound);

            m_CurrentBG = 2001;
            m_CurrentBGObj = m_BG[2001];
            // The object is deactivated for one frame and then reactivated, so its enable
            // callbacks run again.
            m_CurrentBGObj.SetActive(false);
            yield return null;

            m_CurrentBGObj.SetActive(true);

            Global.Instance.isEnviromentInit = true;

            // Once the environment is marked ready, only a synced background of 2005 is replayed,
            // as a king entry; other synced values are ignored.
            if (Global.Instance.SyncBG != -1)
            {
                if (Global.Instance.SyncBG == 2005)
                {
                    KingSpiderCrabEnter();
                }
            }
        }

        private void InitBGSound()
        {
            // Appends every configured name; this runs only in Awake or when the pool is already
            // empty, so names are not duplicated.
            for (int i = 0; i < m_BGSounds.Length; i++)
            {
                m_BGSoundList.Add(m_BGSounds[i]);
            }
        }
    }
}
