/*
 * Shows queued system messages one at a time in a single panel, which is hidden by moving it to a
 * far-away position rather than by deactivating it. UpdateSystemMsg pushes a localized text and
 * its type onto two parallel queues. Update calls SystemMsgShow whenever nothing is showing, and
 * each display schedules the ShowTimeOut coroutine, which hides the panel and only then dequeues
 * the head. The two skill message types also run a per-second countdown in Update, and
 * OnShowTimeOut or SetCloseSkillShootMsg can end a display early.
 */
using DG.Tweening;
using JallaNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class SystemMsgManager : MonoBehaviour
    {
        [SerializeField] private GameObject m_Msg;
        [SerializeField] private Image m_MsgBg;
        [SerializeField] private Text m_MsgContent;
        [SerializeField] private RequestMsgHandler m_RequestMsgHandler;

        private static SystemMsgManager m_Instance;

        /// <summary>
        /// Type from the latest UpdateSystemMsg call, set even when that message is then dropped;
        /// GetMsgType uses it only when the type queue is empty.
        /// </summary>
        private ESystemMsgType m_NewMsgType;
        /// <summary>
        /// Cap on queued messages, counting the one on screen, which stays at the head until it is
        /// hidden.
        /// </summary>
        private int m_QueueMax = 5;
        /// <summary>
        /// Parallel to m_TypeQueue: every enqueue and dequeue touches both, so the head type
        /// belongs to the head text.
        /// </summary>
        private Queue<string> m_MsgQueue;
        private Queue<ESystemMsgType> m_TypeQueue;
        private bool m_IsMsgShow = false;
        private static bool m_IsTableReady = false;
        private Vector3 m_originalContextPos = Vector3.zero;
        private Vector3 m_OriginalContextSize = Vector3.one;

        private const float m_StayTime = 30.0f;
        /// <summary>
        /// Whole second last written into the countdown text, compared each frame with the
        /// truncated timer.
        /// </summary>
        private int m_LastTime;
        private float m_StayTimer = 0;
        private float m_skillCardStayTime = 30.0f;
        /// <summary>
        /// Pending hide coroutine; every schedule stops the old one first, so at most one hide is
        /// pending and a stale timer cannot dequeue a later message.
        /// </summary>
        private Coroutine StopMsgTime;
        private Transform m_MsgTrans;
        private Vector3 m_ShowPos = new Vector3(0, -160, 0);
        private Vector3 m_HidePos = new Vector3(10000, 0, 0);        

        private bool m_IsCloseSkillShootMsg = false;

        public bool IsTableReady { get { return m_IsTableReady; } }

        /// <summary>
        /// Returns the head message's type, which is the type on screen while a message shows;
        /// otherwise returns the last requested type.
        /// </summary>
        public ESystemMsgType GetMsgType()
        {
            if(m_TypeQueue.Count > 0)
            {
                return m_TypeQueue.Peek();
            }
            return m_NewMsgType;
        }

        /// <summary>
        /// Lazily creates a persistent host when no instance exists; an instance placed in a scene
        /// registers itself in Awake instead.
        /// </summary>
        public static SystemMsgManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("__SystemMsgManager__").AddComponent<SystemMsgManager>();
                    DontDestroyOnLoad(m_Instance.gameObject);
                }
                return m_Instance;
            }
        }

        void Awake()
        {
            if (m_Instance == null)
                m_Instance = this;

            // Kept active so that hiding works by position; its authored position becomes
            // m_ShowPos before the panel is parked at m_HidePos.
            m_Msg.SetActive(true);
            m_MsgTrans = m_Msg.transform;
            m_ShowPos = m_MsgTrans.localPosition;
            m_MsgTrans.localPosition = m_HidePos;
        }

        void Start()
        {
            m_MsgQueue = new Queue<string>();
            m_TypeQueue = new Queue<ESystemMsgType>();
            // Saved so ShowTimeOut can undo the half scale and zero position that SystemMsgShow
            // applies.
            m_originalContextPos = m_MsgContent.transform.localPosition;
            m_OriginalContextSize = m_MsgContent.transform.localScale;
        }

        void OnDestroy()
        {
            m_MsgQueue.Clear();
            m_TypeQueue.Clear();
            if (StopMsgTime != null) { StopCoroutine(StopMsgTime); }
            m_Instance = null;

        }

        void Update()
        {
            if (m_MsgQueue == null)
            {
                return;
            }

            // SystemMsgShow only peeks; the head leaves both queues in ShowTimeOut, after the
            // hide.
            if (m_IsMsgShow == false && m_MsgQueue.Count > 0)
            {
                m_IsMsgShow = true;
                SystemMsgShow();
            }

            if (m_IsMsgShow && m_TypeQueue.Peek() == ESystemMsgType.SkillShootMsg)
            {
                // Replaces the 31-second hide with a 0.2-second one and clears the flag so this
                // fires once.
                if(m_IsCloseSkillShootMsg)
                {
                    OnShowTimeOut(0.2f);
                    m_IsCloseSkillShootMsg = false;
                }

                if(m_StayTimer > 0)
                {
                    m_StayTimer -= Time.deltaTime;
                }

                // Below zero the timer is pinned to 0 and the text shows 0; after that the
                // truncated timer matches m_LastTime and the text stops changing.
                if (m_StayTimer < 0)
                {
                    m_StayTimer = 0;
                    m_LastTime = 0;
                    string contextStr = LanguageManager.Instance.GetStaticString("SYS_MOUSE_PRESS").Replace("\\n", "\n");
                    m_MsgContent.text = string.Format(contextStr, m_LastTime);
                }

                // Rewrites the text once per whole-second change, formatting the previous value
                // before updating it: at 29.98 seconds the text is set with 30 and m_LastTime
                // becomes 29.
                if (m_LastTime != (int)m_StayTimer)
                {
                    string contextStr = LanguageManager.Instance.GetStaticString("SYS_MOUSE_PRESS").Replace("\\n", "\n");
                    m_MsgContent.text = string.Format(contextStr, m_LastTime);
                    m_LastTime = (int)m_StayTimer;
                }
            }
            else  if (m_IsMsgShow && m_TypeQueue.Peek() == ESystemMsgType.SkillCardMsg)
            {
                if (m_StayTimer > 0)
                {
                    m_StayTimer -= Time.deltaTime;
                }

                if (m_StayTimer < 0)
                {
                    m_StayTimer = 0;
                    m_LastTime = 0;
                    string contextStr = LanguageManager.Instance.GetStaticString("Skill_Card_Count_Down").Replace("\\n", "\n");
                    m_MsgContent.text = string.Format(contextStr, m_LastTime);
                }

                if (m_LastTime != (int)m_StayTimer)
                {
                    string contextStr = LanguageManager.Instance.GetStaticString("Skill_Card_Count_Down").Replace("\\n", "\n");
                    m_MsgContent.text = string.Format(contextStr, m_LastTime);
                    m_LastTime = (int)m_StayTimer;
                }
            }
        }

        /// <summary>
        /// Needs TableLoader ready and Start already run. Duplicates are judged on the resolved
        /// text, so two keys that yield the same string count as one; a duplicate, including the
        /// message on screen, or a sixth entry is dropped.
        /// </summary>
        public void UpdateSystemMsg(string KeyWorld, ESystemMsgType Type = ESystemMsgType.NormaldMsg)
        {
            if (!TableLoader.Instance.IsTableReady)
            {
                Debug.LogError("TableLoader Not Ready !");
                return;
            }

            string SysMsg = LanguageManager.Instance.GetStaticString(KeyWorld);
            m_NewMsgType = Type;
            if (m_MsgQueue.Count < m_QueueMax)
            {
                if(m_MsgQueue.Contains(SysMsg))
                {
                    return;
                }

                m_MsgQueue.Enqueue(SysMsg);
                m_TypeQueue.Enqueue(Type);
            }
            else
            {
                Debug.LogError("m_MsgQueue > 5 !");
                return;
            }
        }      

        void SystemMsgShow()
        {
            string SysMsg = null;

            switch (m_TypeQueue.Peek())
            {
                case ESystemMsgType.NormaldMsg:
                    {
                        SysMsg = m_MsgQueue.Peek();
                        m_MsgContent.text = SysMsg;
                        // Text is drawn at half scale, so half its preferred width is its visible
                        // width, plus 50 of padding: a preferred width of 400 gives a 250-wide
                        // background. The width is measured after the text is assigned, so it
                        // reflects this message.
                        float defHeight = 70.0f;
                        float contextWidth = m_MsgContent.preferredWidth*0.5f + 50.0f;
                        m_MsgContent.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        m_MsgContent.transform.localPosition = Vector3.zero;
                        m_MsgContent.rectTransform.sizeDelta = new Vector2(m_MsgContent.preferredWidth, defHeight);
                        m_MsgBg.rectTransform.sizeDelta = new Vector2(contextWidth, defHeight);
                        m_MsgTrans.localPosition = m_ShowPos;
                        m_MsgBg.DOFade(1, 0.5f).SetEase(Ease.InCubic);
                        m_MsgContent.DOFade(1, 0.5f).SetEase(Ease.InCubic);

                        if (StopMsgTime != null) { StopCoroutine(StopMsgTime); }
                        StopMsgTime = StartCoroutine(ShowTimeOut(2f));
                    }
                    break;
                case ESystemMsgType.SkillShootMsg:
                    {
                        SysMsg = m_MsgQueue.Peek();
                        // The queued text is overwritten at once by the localized countdown
                        // string, starting at 30, and that string is what is shown and measured.
                        m_MsgContent.text = SysMsg;
                        m_StayTimer = m_StayTime;
                        m_LastTime = (int)m_StayTimer;
                        string contextStr = LanguageManager.Instance.GetStaticString("SYS_MOUSE_PRESS").Replace("\\n", "\n");
                        m_MsgContent.text = string.Format(contextStr, (int)m_StayTimer);
                        m_MsgContent.supportRichText = true;
                        float defHeight = 100.0f;
                        // Half the preferred width plus 30, capped at 1130: a preferred width of
                        // 2400 gives 1230, which is cut to 1130.
                        float contextWidth = m_MsgContent.preferredWidth * 0.5f + m_StayTime;
                        contextWidth = Mathf.Min(contextWidth, 1130);
                        m_MsgContent.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        m_MsgContent.transform.localPosition = Vector3.zero;                        
                        m_MsgContent.rectTransform.sizeDelta = new Vector2(m_MsgContent.preferredWidth, defHeight);
                        m_MsgBg.rectTransform.sizeDelta = new Vector2(contextWidth, defHeight);
                        m_MsgTrans.localPosition = m_ShowPos;
                        m_MsgBg.color = new Color(1, 1, 1, 1);
                        m_MsgContent.color = new Color(1, 1, 1, 1);
    
                        if (StopMsgTime != null) { StopCoroutine(StopMsgTime); }
                        // Hides one second after the countdown reaches 0, unless Update closes the
                        // message early.
                        StopMsgTime = StartCoroutine(ShowTimeOut(31f));
                    }
                    break;
                case ESystemMsgType.SkillCardMsg:
                    {
                        SysMsg = m_MsgQueue.Peek();
                        m_MsgContent.text = SysMsg;
                        // Uses the adjustable card stay time; the hide fires one second after it.
                        m_StayTimer = m_skillCardStayTime;
                        m_LastTime = (int)m_StayTimer;
                        string contextStr = LanguageManager.Instance.GetStaticString("Skill_Card_Count_Down").Replace("\\n", "\n");
                        m_MsgContent.text = string.Format(contextStr, (int)m_StayTimer);
                        m_MsgContent.supportRichText = true;
                        // Height follows the rendered text, while the width padding still adds the
                        // 30 from m_StayTime.
                        float defHeight = m_MsgContent.preferredHeight;
                        float contextWidth = m_MsgContent.preferredWidth * 0.5f + m_StayTime;
                        contextWidth = Mathf.Min(contextWidth, 1130);
                        m_MsgContent.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        m_MsgContent.transform.localPosition = Vector3.zero;
                        m_MsgContent.rectTransform.sizeDelta = new Vector2(m_MsgContent.preferredWidth, defHeight);
                        m_MsgBg.rectTransform.sizeDelta = new Vector2(contextWidth, defHeight);
                        m_MsgTrans.localPosition = m_ShowPos;
                        m_MsgBg.color = new Color(1, 1, 1, 1);
                        m_MsgContent.color = new Color(1, 1, 1, 1);

                        if (StopMsgTime != null) { StopCoroutine(StopMsgTime); }
                        StopMsgTime = StartCoroutine(ShowTimeOut(m_skillCardStayTime + 1f));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Affects the next skill-card message shown; one already counting down keeps the timer it
        /// started with.
        /// </summary>
        public void SetSkillCardStayTime(float time)
        {
            m_skillCardStayTime = time;
        }

        /// <summary>
        /// Replaces any pending hide with one after the given delay; when it fires, it hides the
        /// panel and removes whatever message is then at the head.
        /// </summary>
        public void OnShowTimeOut(float delayTime = 2f)
        {
            if (StopMsgTime != null) { StopCoroutine(StopMsgTime); }
            StopMsgTime = StartCoroutine(ShowTimeOut(delayTime));
        }

        /// <summary>
        /// Read only by Update while a skill-shoot message shows; if set at another time, it
        /// persists and closes the next skill-shoot message 0.2 seconds after it appears.
        /// </summary>
        public void SetCloseSkillShootMsg(bool isClose)
        {
            m_IsCloseSkillShootMsg = isClose;
        }

        /// <summary>
        /// After the delay, hides the panel by alpha and position, turns rich text off, drops the
        /// head from both queues, restores the text transform and clears m_IsMsgShow so Update
        /// shows the next message.
        /// </summary>
        IEnumerator ShowTimeOut(float delayTime = 2f)
        {
            yield return new WaitForSeconds(delayTime);
            m_MsgBg.color = new Color(1, 1, 1, 0);
            m_MsgContent.color = new Color(1, 1, 1, 0);
            m_MsgContent.supportRichText = false;
            m_MsgTrans.localPosition = m_HidePos;
            if(m_MsgQueue.Count > 0) m_MsgQueue.Dequeue();
            if(m_TypeQueue.Count > 0) m_TypeQueue.Dequeue();
            m_IsMsgShow = false;
            m_MsgContent.transform.localPosition = m_originalContextPos;
            m_MsgContent.transform.localScale = m_OriginalContextSize;
            StopMsgTime = null;
        }
    }
}
