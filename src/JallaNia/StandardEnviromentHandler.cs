/*
 * Switches the game's backgrounds and background music. Awake indexes each child object by its
 * name, parsed as an integer, into m_BG and fills the music pool. Init then shows background 2001
 * and plays the first track. OnChangeBG, SwitchWaveBackGround and OnChangeKingBG start transition
 * coroutines and draw tracks from the pool without repeats, refilling it when it is empty. King
 * backgrounds are loaded on first use and cached in m_KingBG. All of these share m_CurrentBG and
 * m_CurrentBGObj, which each switch reads as the outgoing background and then overwrites, so Awake
 * must run before Init.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using ValriZo;

namespace JallaNia
{
    public class StandardEnviromentHandler : IEnviromentHandler
    {
        /// <summary>
        /// Key of the background now shown, in either m_BG or m_KingBG; switches compare against it
        /// to skip repeats, and SwitchWaveBackGround derives the next key from it.
        /// </summary>
        private int m_CurrentBG;
        private GameObject m_CurrentBGObj;
        
        [SerializeField]
        private Dictionary<int, GameObject> m_BG = new Dictionary<int, GameObject>();//目前有哪些背景

        [SerializeField]
        private string[] m_BGSounds;//能被加入清單的音效陣列
        /// <summary>
        /// Each pick is removed from this pool, and the pool is refilled from m_BGSounds once
        /// empty. With three sounds, three draws give three different tracks and the fourth draw
        /// starts a fresh pool.
        /// </summary>
        private List<string> m_BGSoundList = new List<string>();//可被隨機選取的音效清單
        private string m_CurrentBGSound = string.Empty;//目前隨機選擇的音效

        //BOSSBG
        private Dictionary<int, GameObject> m_KingBG = new Dictionary<int, GameObject>();//目前有哪些背景
        /// <summary>
        /// OnChangeKingBG casts its int key to this enum to look up a dedicated track; keys not
        /// listed leave the current music playing.
        /// </summary>
        private Dictionary<FishRules.EFishEventType, string> m_KingBGSounds = new Dictionary<FishRules.EFishEventType, string>{//例外，魚王特效封裝音效
            {FishRules.EFishEventType.KING_SPIDERCRAB_BG, "01_Kingcrab_BGM"}
        };
        private void Awake()
        {
            //将所有自己制作的背景加入字典
            for (int i = 0; i < this.transform.childCount; i++)
            {
                // Every child's name must parse as an integer or int.Parse throws; two children
                // with the same number make Add throw.
                m_BG.Add(int.Parse(transform.GetChild(i).name), this.transform.GetChild(i).gameObject);
            }
            // Filling here means InitBG's first draw, which does no empty check, has entries
            // whenever m_BGSounds is non-empty.
            InitBGSound();
        }

        public override void Init()
        {
            StartCoroutine(InitBG());
        }

        public override void OnChangeBG(int bgname)
        {
            // Returning here also skips the music draw, so repeating the same key keeps the
            // current track.
            if (bgname == m_CurrentBG) // 连续传入同一个bg不做过场处理
            {
                return;
            }

            //清單空時，加入可能配置的選項
            if (m_BGSounds.Length > 0)
            {
                if (m_BGSoundList.Count <= 0)
                {
                    InitBGSound();
                }

                //從清單中隨機挑選一項背景音樂
                int _Rand = Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[_Rand];
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else //代無背景音效時給予預設
            {
                m_CurrentBGSound = "ok2_main_bgm3";
            }
            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;

            // The chosen track goes to SwitchBackGroundImage instead of to SwitchBGM, and the old
            // object is passed as the outgoing background.
            IEnumerator coroutine = SwitchBackGroundImage(m_BG[bgname], m_CurrentBGObj, 0.5f, 1.0f, m_CurrentBGSound);
            StartCoroutine(coroutine);

            // State is updated after the coroutine starts, so the coroutine already holds the
            // previous object.
            m_CurrentBG = bgname;
            m_CurrentBGObj = m_BG[bgname];
        }

        public override void OnChangeKingBG(int bgname)
        {
            if(bgname == m_CurrentBG)// 连续传入同一个bg不做过场处理
            {
                return;
            }
            // The king track changes right away, even if the background itself still has to load.
            if(m_KingBGSounds.ContainsKey((FishRules.EFishEventType)bgname))
            {
                m_CurrentBGSound = m_KingBGSounds[(FishRules.EFishEventType)bgname];
                SwitchBGM(m_CurrentBGSound);
                GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
            }
            
            if (m_KingBG.ContainsKey(bgname))// 王八缸是否已经加载
            {
                StartCoroutine(SwitchBackGroundImage(m_KingBG[bgname], m_CurrentBGObj, 0.5f, 1.0f, string.Empty));

                m_CurrentBGObj = m_KingBG[bgname];
                m_CurrentBG = bgname;
            }
            else // 加载王八缸
            {
                // The load is asynchronous, so m_CurrentBG keeps its old value until the callback
                // runs.
                SourceManager.Instance.Load("games", ((FishRules.EFishEventType)bgname).ToString(), (Object _Prefab) =>
                {
                    // If two loads for the same key are pending, the later callback returns here
                    // and creates no second copy.
                    if(m_KingBG.ContainsKey(bgname))// 王八缸是否已经加载
                    {
                        return;
                    }
                    var _King = Instantiate(_Prefab) as GameObject;
                    _King.SetActive(false);
                    // Reparenting keeps world position, and zeroing localPosition then centres the
                    // king background on this handler.
                    _King.transform.SetParent(this.transform, true);
                    _King.transform.localPosition = Vector3.zero;
                    m_KingBG.Add(bgname, _King);
                    
                    StartCoroutine(SwitchBackGroundImage(_King, m_CurrentBGObj, 0.5f, 1.0f, string.Empty));

                    m_CurrentBGObj = _King;
                    m_CurrentBG = bgname;
                });
            }
        }

        /// <summary>
        /// Yields once. The wave transition runs in a separately started coroutine, and the state
        /// below changes as soon as that coroutine starts.
        /// </summary>
        public override IEnumerator SwitchWaveBackGround(float waitTime, float waveSpeed)
        {
            //清單空時，加入可能配置的選項
            if (m_BGSounds.Length > 0)
            {
                if (m_BGSoundList.Count <= 0)
                {
                    InitBGSound();
                }

                //從清單中隨機挑選一項背景音樂
                int _Rand = Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[_Rand];
                // Unlike OnChangeBG, this path plays the track directly.
                SwitchBGM(m_CurrentBGSound);
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else //代無背景音效時給予預設
            {
                m_CurrentBGSound = "ok2_main_bgm3";
            }
            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;

            // The next key is m_CurrentBG + 1 if that background exists, otherwise 2001. From a
            // king background it is always 2001. For example, 2003 goes to 2004 if 2004 exists;
            // 2009 with no 2010 goes to 2001.
            int _NextBG = 2001;
            GameObject _CurrentBG = null;
            if (m_BG.ContainsKey(m_CurrentBG))
            {
                _CurrentBG = m_BG[m_CurrentBG];
                if (m_BG.ContainsKey(m_CurrentBG + 1))
                {
                    _NextBG = m_CurrentBG + 1;
                }
            }
            else if (m_KingBG.ContainsKey(m_CurrentBG))
            {
                _CurrentBG = m_KingBG[m_CurrentBG];
                _NextBG = 2001;
            }

            // Every Image of the incoming background gets alpha 1, whatever it was before, so it
            // enters fully opaque.
            var _EnterBGs = m_BG[_NextBG].GetComponentsInChildren<Image>();
            for(var i = 0; i < _EnterBGs.Length; i++)
            {
                _EnterBGs[i].color = new Color(_EnterBGs[i].color.r, _EnterBGs[i].color.g, _EnterBGs[i].color.b, 1.0f);
            }
            // Keys 1000, 1001 and 2017 must exist in m_BG, or the indexer throws
            // KeyNotFoundException.
            IEnumerator routine = SwitchWaveBackGroundWithMask(this.gameObject.GetComponent<RectTransform>(),
                                                               m_BG[1000].GetComponent<RectTransform>(),
                                                               m_BG[_NextBG].GetComponent<RectTransform>(),
                                                               m_BG[1001].GetComponent<RectTransform>(),
                                                               _CurrentBG.GetComponent<RectTransform>(),
                                                               m_BG[2017].GetComponent<RectTransform>(),
                                                               0.5f, 0.02f);
            StartCoroutine(routine);

            m_CurrentBG = _NextBG;
            m_CurrentBGObj = m_BG[_NextBG];
            yield return true;
        }

        /// <summary>
        /// Only the spider crab entrance is handled; other event types do nothing.
        /// </summary>
        public override void OnOceanKingEnter(FishRules.EFishEventType KingType)
        {
            // 魚王進場特效切換
            if (KingType == FishRules.EFishEventType.KING_SPIDERCRAB_ENTER)
            {
                KingSpiderCrabEnter();
            }
        }

        public override void OnOceanKingLeave(FishRules.EFishEventType KingType)
        {
            switch (KingType)
            {
                case FishRules.EFishEventType.KING_SPIDERCRAB_LEAVE:
                    KingSpiderCrabLeave();
                    break;
            }
        }

        private void KingSpiderCrabEnter()
        {
            // The effect arrives in a callback; a null result is ignored. Otherwise it is parented
            // under m_CanvasRoot, plays its sound and is despawned after 3.6 seconds.
            SourceManager.Instance.SpawnEffect("SpiderCrabBoss_Coming", delegate (GameObject _Coming)
            {
                if(_Coming != null)
                {
                    TriggerAudio("02_Kingcrab_Coming");
                    _Coming.transform.SetParent(m_CanvasRoot);
                    _Coming.transform.ResetLocal();
                    SourceManager.Instance.EffectDespawn(_Coming, 3.6f, true);
                }
            });
            // 切换为魚王专属背景
            if (!m_KingBG.ContainsKey(2005) || m_CurrentBG != 2005)
            {
                OnChangeKingBG(2005);
            }
            // 蜘蛛王入场动画
            GameClient.Instance.getSkillSystem().KingSpiderEnter();
        }
        private void KingSpiderCrabLeave()
        {
            // 蜘蛛王离场动画
            GameClient.Instance.getSkillSystem().KingSpiderLeave();
        }

        public override void OnJoinTable()
        {

        }

        IEnumerator InitBG()
        {
            //從清單中隨機挑選一項背景音樂
            if (m_BGSounds.Length > 0)
            {
                int _Rand = Random.Range(0, m_BGSoundList.Count);
                m_CurrentBGSound = m_BGSoundList[_Rand];
                m_BGSoundList.Remove(m_CurrentBGSound);
            }
            else
            {
                m_CurrentBGSound = "ok2_main_bgm3";
            }
            GameClient.Instance.getGameSystem().GameInfo().BGM = m_CurrentBGSound;
            SwitchBGM(m_CurrentBGSound);

            // Start state uses key 2001.
            m_CurrentBG = 2001;// 緩衝（海平面）
            m_CurrentBGObj = m_BG[2001];
            // Deactivating and reactivating a frame later makes Unity call OnDisable and OnEnable
            // on its components again.
            m_CurrentBGObj.SetActive(false);
            yield return null;
            m_CurrentBGObj.SetActive(true);

            // Set only after the first background is shown.
            Global.Instance.isEnviromentInit = true;

            // 检测是否需要同步转换到指定背景
            if (Global.Instance.SyncBG != -1 && Global.Instance.SyncBG == 2005)
            {
                KingSpiderCrabEnter();
            }
        }

        /// <summary>
        /// 規劃可被加入清單之音樂項目
        /// </summary>
        void InitBGSound()
        {
            // 填充背景音效池
            for (int i = 0; i < m_BGSounds.Length; i++)
            {
                // Appends entries in order, so a sound listed twice in m_BGSounds is drawn twice
                // as often.
                m_BGSoundList.Add(m_BGSounds[i]);
            }
        }
    }
}
