/*
 * Plays a frame-by-frame sprite animation on an NGUI UISprite whose frames can come from several
 * atlases. BuildSpriteList or SetList fills a list of atlas-index and sprite-name pairs. Play,
 * PlayReverse and PlayRange pass a start index, an exclusive end index and a loop flag to
 * SetAnimationStart, and FixedUpdate then advances one frame each time the timer passes the
 * current interval. Frame events keyed by index fire just before their frame is drawn.
 * AnimationFinished ends playback, marks the clip as played and raises Event_PlayFinished, and the
 * original atlas and sprite name can be stored and put back around playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace QUAVATO
{
    public class UIMultiAtlasAnimation : MonoBehaviour
    {
        //動畫事件
        public System.Action<UIMultiAtlasAnimation> Event_PlayFinished;
        /// <summary>
        /// Handlers keyed by frame index. FixedUpdate invokes the entry for a frame just before
        /// drawing it, and AddAnimationEvent and DeleteAnimationEvent combine or remove handlers
        /// per key.
        /// </summary>
        public Dictionary<int, Action<UIMultiAtlasAnimation>> Event_PlayFrameIndex = new Dictionary<int, Action<UIMultiAtlasAnimation>>();

        #region 可指定參數
        /// <summary>
        /// Frames per second. FrameRate turns this into seconds per frame, and ChangeFramePerSecond
        /// ignores values of zero or less.
        /// </summary>
        [SerializeField] private int m_FramePerSecond = 30;
        public bool IsLoop = true;
        /// <summary>
        /// Number of extra passes after the first when looping, with -1 repeating without limit.
        /// With 2, the clip plays three times before finishing.
        /// </summary>
        [HideInInspector] public int LoopTimes = -1;

        /// <summary>
        /// When above zero, replaces the interval before the first frame of each new loop; the
        /// normal interval returns on the following tick.
        /// </summary>
        [HideInInspector][Tooltip("延遲下一次Loop的時間")] public float DelayToNextLoop;
        /// <summary>
        /// When above zero, each loop restarts at this frame instead of the start index, clamped to
        /// the last frame. Zero or less keeps the start index.
        /// </summary>
        [HideInInspector][Tooltip("LOOP後總是從第N張開始播放而不是看StartFrame")][SerializeField] private int m_LoopFrameOnStart = -1;
        /// <summary>
        /// Only sprites whose names begin with this prefix become frames, and an empty prefix takes
        /// every sprite in every atlas. PlayReverse and PlayRange do nothing while it is empty.
        /// </summary>
        [SerializeField] private string m_SpriteNamePrefix = string.Empty;


        /// <summary>
        /// When set, each drawn frame calls MakePixelPerfect so the sprite takes that frame's
        /// native size.
        /// </summary>
        public bool IsFixedSpriteSize;

        /// <summary>
        /// Once playback has finished, SetAnimationStart refuses to start again until Reset clears
        /// the played flag.
        /// </summary>
        public bool IsCantPlayAgain;
        /// <summary>
        /// Starts Play automatically each time the component is enabled.
        /// </summary>
        [SerializeField] private bool m_IsEnableToPlay;
        /// <summary>
        /// First frame used by Play, and the exclusive end frame of PlayReverse.
        /// </summary>
        public int StartFrameIndex;
        #endregion

        #region 本來就有的參數內容
        /// <summary>
        /// Atlases the frames are drawn from; each frame's AtlasID is an index into this array.
        /// </summary>
        [SerializeField] private UIAtlas[] m_Atlas;
        private UISprite m_Sprite;
        /// <summary>
        /// Atlas and sprite name captured before playback so that ResetToOriginSprite can put them
        /// back.
        /// </summary>
        private UISpriteAtlasData m_OriginSpite;

        /// <summary>
        /// Frame count, kept equal to the list size by BuildSpriteList, SetList and ResetList.
        /// </summary>
        private int m_MaxFrames;
        private int m_FrameIndex;
        private bool m_IsPlaying;

        /// <summary>
        /// Exclusive: reaching this index after advancing ends the pass.
        /// </summary>
        private int m_EndIndex;
        private int m_StartIndex;
        private int m_NowLoopTimes;
        #endregion

        #region FixedUpdate版本

        //耗時
        private float m_Rate;
        //是否循環
        private bool m_BeLoop;
        //反向
        private bool m_IsReverse;
        /// <summary>
        /// Set by AnimationFinished, including when Stop is called, and cleared only by Reset.
        /// </summary>
        private bool m_IsPlayed;

        /// <summary>
        /// Replaced with a fresh instance on every start and set to null on finish.
        /// </summary>
        private Timer m_Timer;

        private List<MultiSpriteData> m_List = new List<MultiSpriteData>();

        public int NowFrameIndex
        {
            get { return m_FrameIndex; }
        }

        public int MaxFrames
        {
            get { return m_MaxFrames; }
        }

        public bool IsPlaying
        {
            get { return m_IsPlaying; }
        }

        public bool IsPlayed
        {
            get
            {
                return m_IsPlayed;
            }
        }

        public float FrameRate
        {
            get
            {
                // Seconds per frame despite the name: 30 frames per second gives about 0.0333.
                return (1f / m_FramePerSecond);
            }
        }


        public float AnimationTotalTime
        {
            get
            {
                // Counts one interval more than the frame count, so 10 frames at 30 fps give
                // 11/30, about 0.367 seconds.
                return ((m_MaxFrames + 1) * FrameRate);
            }
        }

        public UISprite TargetSprite
        {
            get { return m_Sprite; }
        }

        public MultiSpriteData FirstSpriteData
        {
            // Null while the list is empty.
            get { return (m_List.Count > 0 ? m_List[0] : null); }
        }

        //初始化
        void OnEnable()
        {
            // Init must run first so that the sprite and atlas array exist before Play draws a
            // frame.
            Init();
            if (m_IsEnableToPlay)
            {
                Play();
            }
        }

        void OnDestroy()
        {
            // Stops the DoPlay coroutine if one is running.
            StopAllCoroutines();
        }

        void Init()
        {
            // Searches this object and its children, and adds a UISprite to this object when none
            // is found.
            m_Sprite = GetComponentInChildren<UISprite>();
            if (m_Sprite == null)
            {
                m_Sprite = gameObject.AddComponent<UISprite>();
            }
            // A null array is left alone, while an empty one is filled with the sprite's current
            // atlas so frames can be taken from it.
            if (m_Atlas != null && m_Atlas.Length == 0)
            {
                m_Atlas = new UIAtlas[1];
                m_Atlas[0] = m_Sprite.atlas;
            }
        }

        public void Reset()
        {
            m_IsPlayed = false;
            // Clears the stored original so the next SetOriginSprite call captures the sprite
            // again.
            SetOriginSpriteIsNull();
        }

        //一秒撥放幾次?
        public void ChangeFramePerSecond(int FramePerSec)
        {
            if (FramePerSec > 0)
            {
                m_FramePerSecond = FramePerSec;
            }
        }

        public void SetNowFrameIndex(int FrameIndex)
        {
            m_FrameIndex = FrameIndex;
        }


        public void SetOriginSprite()
        {
            if (m_Sprite == null) { Init(); }
            // Captures only once; later calls keep the first stored atlas and name until it is
            // cleared.
            if (m_OriginSpite == null)
            {
                m_OriginSpite = new UISpriteAtlasData(m_Sprite.atlas, m_Sprite.spriteName);
            }
        }

        public void SetOriginSprite(UIAtlas atlas, string spriteNameValue)
        {
            m_OriginSpite = new UISpriteAtlasData(atlas, spriteNameValue);
        }

        public void ResetToOriginSprite()
        {
            if (m_OriginSpite != null)
            {
                m_Sprite.atlas = m_OriginSpite.AtlasData;
                m_Sprite.spriteName = m_OriginSpite.SpriteName;
                m_Sprite.MakePixelPerfect();
                // Cleared after restoring, so a second call changes nothing.
                m_OriginSpite = null;
            }
        }

        public void SetOriginSpriteIsNull()
        {
            m_OriginSpite = null;
        }

        /// <summary>
        /// 若不作動畫內容改變
        /// </summary>
        /// <param name="AtlasAry"></param>
        public void ResetAtlas(UIAtlas[] AtlasAry)
        {
            if (AtlasAry != null)
            {
                // Copies the array so later changes by the caller don't alter the frame source.
                // The frame list is not rebuilt, so existing AtlasID values must still match the
                // new array.
                m_Atlas = (UIAtlas[])AtlasAry.Clone();
            }
        }

        /// <summary>
        /// 若不作動畫內容改變
        /// </summary>
        /// <param name="Name"></param>
        public void ResetSpriteName(string Name)
        {
            m_SpriteNamePrefix = Name;
            // Rebuilding right away keeps the frame list in step with the new prefix.
            BuildSpriteList();
        }

        public void SetList(List<MultiSpriteData> _List)
        {
            if (_List == null)
            {
                return;
            }
            m_List.Clear();
            // Takes a copy of the caller's list. Each entry's AtlasID must be a valid index into
            // the current atlas array.
            m_List = new List<MultiSpriteData>(_List);
            m_MaxFrames = m_List.Count;
        }

        public void ResetList()
        {
            m_List.Clear();
            m_MaxFrames = 0;
        }

        public void SetStartIndex(int Index)
        {
            m_FrameIndex = Index;
        }

        public void AddAnimationEvent(int _key, Action<UIMultiAtlasAnimation> _event)
        {
            if (!Event_PlayFrameIndex.ContainsKey(_key))
            {
                Event_PlayFrameIndex.Add(_key, _event);
            }
            else
            {
                // Combines the handlers for an existing key instead of replacing them.
                Event_PlayFrameIndex[_key] += _event;
            }
        }
        public void DeleteAnimationEvent(int _key, Action<UIMultiAtlasAnimation> _event)
        {
            if (Event_PlayFrameIndex.ContainsKey(_key))
            {
                Event_PlayFrameIndex[_key] -= _event;
                if (Event_PlayFrameIndex[_key] == null)
                {
                    // Drops the key once its last handler is gone.
                    Event_PlayFrameIndex.Remove(_key);
                }
            }
        }

        public void Stop()
        {
            m_IsPlaying = false;
            // Ends the same way as a natural finish, so Event_PlayFinished fires and IsPlayed
            // becomes true.
            AnimationFinished();
        }

        public void Play(bool IsPlayFromFirstIndex = true)
        {
            // An empty list is built from the atlases and prefix on first play.
            if (m_List.Count == 0) { BuildSpriteList(); }
            if (IsPlayFromFirstIndex)
            {
                m_FrameIndex = StartFrameIndex;
            }
            // The end index is the frame count, so a pass runs from StartFrameIndex up to the last
            // frame.
            SetAnimationStart(m_FrameIndex, m_MaxFrames, IsLoop, false);
        }

        public void PlayReverse(bool IsPlayFromFirst = true)
        {
            if (m_SpriteNamePrefix.Length == 0) { return; }
            if (m_List.Count == 0) { BuildSpriteList(); }
            if (IsPlayFromFirst)
            {
                // Starts at the last frame and counts down. The end index is exclusive, so with
                // StartFrameIndex 0 a pass ends after frame 1 is shown.
                m_FrameIndex = m_MaxFrames - 1;
            }
            SetAnimationStart(m_FrameIndex, StartFrameIndex, IsLoop, true);
        }

        public void PlayRange(int StartIndex, int EndIndex, bool BeLoop)
        {
            if (m_SpriteNamePrefix.Length == 0) { return; }
            if (m_List.Count == 0) { BuildSpriteList(); }
            // EndIndex is exclusive, so PlayRange(2, 5, false) shows frames 2, 3 and 4.
            SetAnimationStart(StartIndex, EndIndex, BeLoop, false);
        }

        public void BuildSpriteList()
        {
            m_List.Clear();
            for (int i = 0; i < m_Atlas.Length; i++)
            {
                UIAtlas Atlas = m_Atlas[i];
                if (Atlas == null)
                {
                    continue;
                }

                List<UISpriteData> Data_List = Atlas.spriteList;
                for (int j = 0, Total = Data_List.Count; j < Total; j++)
                {
                    UISpriteData Data = Data_List[j];
                    if (string.IsNullOrEmpty(m_SpriteNamePrefix) || Data.name.StartsWith(m_SpriteNamePrefix))
                    {
                        MultiSpriteData A = new MultiSpriteData(i, Data.name);
                        m_List.Add(A);
                    }
                }
            }
            // A single matching sprite is doubled so the list still has two frames to cycle.
            if (m_List.Count == 1)
            {
                m_List.Add(m_List[0]);
            }

            // Frames are ordered by sprite name, not by atlas, so names across all atlases need
            // numbering that sorts as text; for example, frame_10 sorts before frame_2.
            m_List.Sort((a, b) => { return a.SpriteName.CompareTo(b.SpriteName); });

            m_MaxFrames = m_List.Count;
        }

        void SetAnimationStart(int StartIndex, int EndIndex, bool BeLoop, bool IsReverse = false)
        {
            // A finished clip with IsCantPlayAgain set is ignored until Reset.
            if (IsCantPlayAgain && m_IsPlayed) { return; }

            //耗時
            m_Rate = FrameRate;
            m_StartIndex = StartIndex;
            m_FrameIndex = StartIndex;
            m_EndIndex = EndIndex;
            //是否循環
            m_BeLoop = BeLoop;
            //反向
            m_IsReverse = IsReverse;
            m_NowLoopTimes = 0;

            m_Timer = new Timer();
            m_Timer.Reset();

            m_Timer.AddTime(m_Rate - 0.000001f);


            m_Sprite.enabled = false;

            // The start frame is drawn at once, and the first advancing FixedUpdate tick fires its
            // event and draws it again before moving on.
            SetSprite();

            m_Sprite.enabled = true;
            m_IsPlaying = true;

        }

        void FixedUpdate()
        {
            // Each tick spends one interval from the timer, so at most one frame advances per
            // FixedUpdate call.
            if (m_IsPlaying && (m_Timer.IsAbove(m_Rate, false)))
            {
                m_Timer.AddTime(-m_Rate);

                // An index outside the list, for example one set through SetNowFrameIndex, ends
                // playback instead of being drawn.
                if (m_FrameIndex >= m_MaxFrames || m_FrameIndex < 0)
                {
                    AnimationFinished();
                    return;
                }
                if (m_List.Count == 0)
                {
                    Debug.LogError("[UIMultiAtlasAnimation Error]" + gameObject.name + "'s List count is ZERO! ");
                    AnimationFinished();
                    return;
                }
                // The event for a frame runs before that frame is drawn.
                if (Event_PlayFrameIndex.Count > 0 && Event_PlayFrameIndex.ContainsKey(m_FrameIndex) && Event_PlayFrameIndex[m_FrameIndex] != null)
                {
                    Event_PlayFrameIndex[m_FrameIndex](this);
                }
                SetSprite();

                if (!m_IsReverse)
                {
                    m_FrameIndex++;
                }
                else
                {
                    m_FrameIndex--;
                }

                // Example: with 10 frames, Play from 0 gives an end of 10. Frames 0 to 9 are
                // shown, then the index reaches 10 and the pass either ends or loops.
                if (m_FrameIndex == m_EndIndex)
                {
                    if (!m_BeLoop)
                    {
                        AnimationFinished();
                    }
                    else
                    {
                        //loop
                        if ((LoopTimes == -1) || (m_NowLoopTimes < LoopTimes))
                        {
                            // Counts repeats: with LoopTimes 2 the counter goes to 1, then 2, and
                            // the third arrival at the end finishes the clip.
                            m_NowLoopTimes++;

                            if (m_LoopFrameOnStart <= 0)
                            {
                                m_FrameIndex = m_StartIndex;
                            }
                            else
                            {
                                m_FrameIndex = m_LoopFrameOnStart;
                                if (m_FrameIndex >= m_MaxFrames)
                                {
                                    m_FrameIndex = m_MaxFrames - 1;
                                }
                            }

                            if (DelayToNextLoop > 0)
                            {
                                // Only the wait before the next drawn frame grows, because the
                                // else branch below restores FrameRate on the following tick.
                                m_Rate = DelayToNextLoop;
                            }

                        }
                        else
                        {
                            AnimationFinished();
                        }
                    }
                }
                else
                {
                    // This also picks up ChangeFramePerSecond changes made during playback.
                    m_Rate = FrameRate;
                }

            }
        }

        void SetSprite()
        {
            if (m_FrameIndex >= m_List.Count) { return; }
            MultiSpriteData Data = m_List[m_FrameIndex];
            // AtlasID is an index into m_Atlas as it stood when the list was built or set.
            UIAtlas CurrentAtlas = m_Atlas[Data.AtlasID];

            if (m_Sprite == null)
            {
                Init();
            }

            m_Sprite.atlas = CurrentAtlas;
            m_Sprite.spriteName = Data.SpriteName;

            if (IsFixedSpriteSize)
            {
                m_Sprite.MakePixelPerfect();
            }
        }

        void AnimationFinished()
        {
            m_IsPlayed = true;
            m_IsPlaying = false;
            // With the timer dropped, a new start is needed to play again; FixedUpdate reads the
            // timer only while playing.
            m_Timer = null;
            if (Event_PlayFinished != null)
            {
                Event_PlayFinished(this);
            }
        }
        #endregion
        #region 非FixedUpdate版本
        /// <summary>
        /// Coroutine alternative that steps frames with WaitForSeconds instead of the FixedUpdate
        /// timer. It runs only while m_IsPlaying is already true. It ignores LoopTimes,
        /// DelayToNextLoop and frame events, and calls AnimationFinished when its loop ends.
        /// </summary>
        IEnumerator DoPlay(int StartIndex, int EndIndex, bool BeLoop, bool IsReverse = false)
        {
            // The interval is fixed at start, so later frame-rate changes don't affect a running
            // coroutine.
            float _Rate = (1f / m_FramePerSecond);
            m_FrameIndex = StartIndex;
            while (m_IsPlaying)
            {
                if (m_FrameIndex >= m_MaxFrames || m_FrameIndex < 0)
                {
                    break;
                }

                SetSprite();

                if (!IsReverse)
                {
                    m_FrameIndex++;
                }
                else
                {
                    m_FrameIndex--;
                }

                if (m_FrameIndex == EndIndex)
                {
                    if (!BeLoop)
                    {
                        break;
                    }
                    // Looping restarts at StartIndex without counting passes.
                    m_FrameIndex = StartIndex;
                }

                yield return new WaitForSeconds(_Rate);
            }
            AnimationFinished();
        }
        #endregion
    }
}
