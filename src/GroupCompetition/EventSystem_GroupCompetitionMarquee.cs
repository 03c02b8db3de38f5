/*
 * Shows announcements one at a time in a sliding banner. MarqueeData is built from each JSON
 * entry. AddData queues new entries, skipping serials already queued, and starts PlayMarquee if it
 * is not running. PlayMarquee fades the background in, then for each queued item slides the text
 * in, holds it, slides it out and dequeues it until the queue is empty, then fades out. Items
 * added while it runs join the same loop. StopAndClear aborts the coroutine, resets the text
 * position and empties both lists.
 */
namespace GroupCompetition
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 跑馬燈資料
    /// </summary>
    public class MarqueeData
    {
        /// <summary>
        /// 建構子，用來創建物件。
        /// </summary>
        public MarqueeData(JSON _data)
        {
            m_sSerialID = _data.ToString("serial");
            m_iGroup = _data.ToInt("group");
            m_strPlayerName = _data.ToString("player_name");
            m_iCheerUpTime = _data.ToInt("cheer_up_time");
        }
        /// <summary>
        /// Deduplication key used by AddData.
        /// </summary>
        public string m_sSerialID = string.Empty;
        /// <summary>
        /// 顯示在【某組玩家】後面
        /// </summary>
        public int m_iGroup = -1;
        /// <summary>
        /// 玩家名稱
        /// </summary>
        public string m_strPlayerName = string.Empty;
        /// <summary>
        /// 應援時間
        /// </summary>
        public int m_iCheerUpTime;
    }

    /// <summary>
    /// 團隊競賽跑馬燈控制器
    /// </summary>
    public class EventSystem_GroupCompetitionMarquee : MonoBehaviour
    {
        [Header("Object Reference")]
        [SerializeField]
        [Tooltip("跑馬燈背景")]
        private TweenAlpha m_BackgroundTA;
        [SerializeField]
        [Tooltip("跑馬燈文字")]
        private MultLangBehaviour m_TextMultLang;

        [Header("Parameter Setting")]
        [SerializeField]
        [Tooltip("跑馬燈文字 起始位置")]
        private float m_TextPosXStart = 700;
        [SerializeField]
        [Tooltip("跑馬燈文字 進場位置")]
        private float m_TextPosXShow = 0;
        [SerializeField]
        [Tooltip("跑馬燈文字 離開位置")]
        private float m_TextPosXLeave = -700;
        [SerializeField]
        [Tooltip("跑馬燈文字 進退場時間")]
        private float m_fMoveInOutDuration = 0.5f;
        [SerializeField]
        [Tooltip("跑馬燈文字 停留時間")]
        private float m_fStayDuration = 5;

        /// <summary>
        /// While true, AddData only appends and the running loop picks the items up.
        /// </summary>
        private bool m_bIsPlaying = false;
        private float m_fDuration = 0;
        private List<MarqueeData> m_MarqueeDataList = new List<MarqueeData>();
        private List<string> m_MarqueeSerialList = new List<string>();
        private Coroutine m_MarqueeCoroutine;
        /// <summary>
        /// Format template taken from the label in Awake, before the first overwrite; {0} receives
        /// the name, {1} the team text, {2} the cheer-up time.
        /// </summary>
        private string m_defualtText = string.Empty;
        public void TriggerTestingData(JSON[] _data)
        {
            MarqueeData[] _tempMarqueeData = new MarqueeData[_data.Length];
            // 解析Data
            for (int i = 0; i < _data.Length; i++)
            {
                _tempMarqueeData[i] = new MarqueeData(_data[i]);
            }
            // 區分顯示
            AddData(_tempMarqueeData);
        }

        public void Awake()
        {
            m_defualtText = m_TextMultLang.FindLabel("MarqueeText").text;
        }

        public void AddData(MarqueeData[] _data)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                // Only serials still queued are checked; a serial is removed once shown, so the
                // same announcement can play again if sent later.
                if (m_MarqueeSerialList.Contains(_data[i].m_sSerialID))
                    continue;

                m_MarqueeDataList.Add(_data[i]);
                m_MarqueeSerialList.Add(_data[i].m_sSerialID);
            }

            // Starts on any non-empty batch, even if every item was a duplicate; the loop then
            // ends once the queue is empty.
            if (_data.Length > 0 && m_bIsPlaying == false)
            {
                if (m_MarqueeCoroutine != null)
                {
                    StopCoroutine(m_MarqueeCoroutine);
                }

                m_MarqueeCoroutine = StartCoroutine(PlayMarquee());
            }
        }

        private IEnumerator PlayMarquee()
        {
            m_bIsPlaying = true;
            yield return new WaitForEndOfFrame();

            m_BackgroundTA.ResetToBeginning(true);
            m_BackgroundTA.PlayForward();

            // Gives the background fade time to play before the first text moves in.
            yield return new WaitForSeconds(0.5f);

            while (true)
            {
                if (m_MarqueeDataList.Count <= 0)
                {
                    break;
                }
                MarqueeData _marqueeData = m_MarqueeDataList[0];
                string _name = _marqueeData.m_strPlayerName;
                // Names longer than 10 characters are cut; a 12-character name becomes its first
                // 10 plus "...".
                _name = TooLongStringCut(_name, 10);
                int _cheerUpTime = _marqueeData.m_iCheerUpTime;
                // Team text comes from the Comm set at 600 plus the group index.
                string _team = MultLang.GetText(MultLangSet.Comm, 600 + _marqueeData.m_iGroup);
                m_TextMultLang.FindLabel("MarqueeText").text = string.Format(m_defualtText, _name, _team, _cheerUpTime);

                m_fDuration = 0;
                while (true)
                {
                    yield return new WaitForEndOfFrame();

                    m_fDuration += Time.deltaTime;
                    // 跑馬燈進場
                    float _x = Mathf.Lerp(m_TextPosXStart, m_TextPosXShow, m_fDuration / m_fMoveInOutDuration);
                    Vector3 _vec = m_TextMultLang.transform.localPosition;
                    _vec.x = _x;
                    m_TextMultLang.transform.localPosition = _vec;

                    // 動畫時間到則跳出
                    if (m_fDuration / m_fMoveInOutDuration > 1)
                    {
                        break;
                    }
                }

                // 跑馬燈停留
                yield return new WaitForSeconds(m_fStayDuration);

                m_fDuration = 0;
                while (true)
                {
                    yield return new WaitForEndOfFrame();

                    m_fDuration += Time.deltaTime;
                    // 跑馬燈離場
                    float _x = Mathf.Lerp(m_TextPosXShow, m_TextPosXLeave, m_fDuration / m_fMoveInOutDuration);
                    Vector3 _vec = m_TextMultLang.transform.localPosition;
                    _vec.x = _x;
                    m_TextMultLang.transform.localPosition = _vec;

                    // 動畫時間到則跳出
                    if (m_fDuration / m_fMoveInOutDuration > 1)
                    {
                        break;
                    }
                }

                // Dequeued only after it has slid out, so AddData keeps refusing its serial while
                // it is on screen.
                m_MarqueeDataList.Remove(_marqueeData);
                m_MarqueeSerialList.Remove(_marqueeData.m_sSerialID);
            }

            // Runs only when the queue is empty.
            m_BackgroundTA.PlayReverse();
            m_bIsPlaying = false;
        }

        // 避免文字長度過長
        private string TooLongStringCut(string _target, int _length)
        {
            // Strings no longer than the limit are returned as they are.
            string _value = string.Empty;

            if (_target.Length > _length)
            {
                _value = _target.Substring(0, _length);
                _value += "...";
            }
            else
            {
                _value = _target;
            }

            return _value;
        }

        /// <summary>
        /// Can be called mid-animation; putting the text back at the start position makes the next
        /// run slide in from the right edge.
        /// </summary>
        public void StopAndClear()
        {
            // 還原文字進入位置
            Vector3 _vec = m_TextMultLang.transform.localPosition;
            _vec.x = m_TextPosXStart;
            m_TextMultLang.transform.localPosition = _vec;

            m_BackgroundTA.PlayReverse();

            if (m_MarqueeCoroutine != null)
            {
                StopCoroutine(m_MarqueeCoroutine);
                m_MarqueeCoroutine = null;
            }
            m_bIsPlaying = false;

            m_MarqueeDataList.Clear();
            m_MarqueeSerialList.Clear();
        }
    }
}
