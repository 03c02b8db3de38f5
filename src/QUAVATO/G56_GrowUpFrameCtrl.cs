/*
 * Stretches the frames above each slot wheel upward and shrinks them back, using DOTween tweens.
 * Start has each WheelTopFrame snapshot its widgets' original sizes, clip and position, and Reset
 * or RecoverFrame return them to those values. A caller fills m_GrowUpData with a growth count per
 * wheel, and GrowUpAllFrame then tweens each wheel with a positive count in proportion to it.
 * During the tweens each wheel records its root y in m_EveryFrameTopPos and compares it with its
 * neighbours' to choose which side frames and T frames show. RecoverFrame kills the growth tweens
 * by their WheelTopFrame id before tweening back.
 */
using System;
using DG.Tweening;
using QUAVATO;
using UnityEngine;

namespace QUAVATO
{
    public class G56_GrowUpFrameCtrl : MonoBehaviour
    {
        /// <summary>
        /// Widgets of one wheel's top frame, plus the original values they are restored to;
        /// serializable so arrays of them can be set up in the Inspector.
        /// </summary>
        [System.Serializable]
        public class WheelTopFrame
        {
            /// <summary>
            /// A LEFT frame never reads a left neighbour and a RIGHT frame never reads a right
            /// neighbour. So only a LEFT frame may sit at index 0, only a RIGHT frame at the last
            /// index, and a NORMAL frame needs both neighbours.
            /// </summary>
            public enum FrameType
            {
                LEFT,
                RIGHT,
                NORMAL
            }

            public FrameType m_type;
            public GameObject m_Root;
            public UISprite m_LeftFrame;
            public UISprite m_MidFreame;
            public UISprite m_RightFrame;
            /// <summary>
            /// GrowUpWheel and RecoverFrame read the T frame of any non-RIGHT wheel and of the left
            /// neighbour without a null check, so it must be set there; only the guarded reads here
            /// accept null.
            /// </summary>
            public UISprite m_TFrame;
            public UIPanel m_WheelPanel;
            public UISprite m_WheelBG;

            /// <summary>
            /// The Ori fields are filled by init at Start and are the targets of Reset and
            /// RecoverFrame, so they are kept out of the Inspector.
            /// </summary>
            [HideInInspector]
            public int OriWheelBG_H;
            [HideInInspector]
            public Vector4 OriWheelPanelClip;
            [HideInInspector]
            public Vector2 OriWheelPanelOffset;
            [HideInInspector]
            public Vector3 OriFramePos;
            [HideInInspector]
            public int OriRFrameSize_H;
            [HideInInspector]
            public int OriLFrameSize_H;
            [HideInInspector]
            public int OriTFrameSize_H;


            /// <summary>
            /// Takes whatever the widgets hold at that moment as the rest state, so any layout
            /// change made before Start becomes the baseline.
            /// </summary>
            public void init()
            {
                OriWheelBG_H = m_WheelBG.height;
                OriWheelPanelClip = m_WheelPanel.baseClipRegion;
                OriWheelPanelOffset = m_WheelPanel.clipOffset;
                OriFramePos = m_Root.transform.localPosition;
                OriRFrameSize_H = m_RightFrame.height;
                OriLFrameSize_H = m_LeftFrame.height;
                if (m_TFrame != null)
                {
                    OriTFrameSize_H = m_TFrame.height;
                }
            }

            /// <summary>
            /// Snaps back without tweening and shows the T frame again. It hides every side frame
            /// except the outer one of a LEFT or RIGHT wheel, which is left as it was.
            /// </summary>
            public void Reset()
            {
                m_WheelBG.height = OriWheelBG_H;
                m_WheelPanel.baseClipRegion = OriWheelPanelClip;
                m_WheelPanel.clipOffset = OriWheelPanelOffset;
                m_Root.transform.localPosition = OriFramePos;
                m_RightFrame.height = OriRFrameSize_H;
                m_LeftFrame.height = OriLFrameSize_H;
                if (m_TFrame != null)
                {
                    m_TFrame.height = OriTFrameSize_H;
                    m_TFrame.gameObject.SetActive(true);
                }

                if (m_type != FrameType.LEFT)
                {
                    m_LeftFrame.gameObject.SetActive(false);
                }

                if (m_type != FrameType.RIGHT)
                {
                    m_RightFrame.gameObject.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Growth count per wheel, filled by the caller before GrowUpAllFrame or RecoverFrame. A
        /// count of 0 or less leaves that wheel alone, and the array's length bounds the
        /// RecoverFrame loop.
        /// </summary>
        [HideInInspector]
        public int[] m_GrowUpData;
        [SerializeField]
        private GameObject m_FeatureFrameRoot;
        [SerializeField]
        private WheelTopFrame[] m_AllWheelFrame;
        [HeaderAttribute("Parameter")]
        [SerializeField]
        private Vector3 m_FrameGrowPos;
        [SerializeField]
        private int m_iNormalFrameGrowUp_H;
        [SerializeField]
        private int m_iTFrameGrowUp_H;
        /// <summary>
        /// Height step for the outer side frame of the row (left frame of a LEFT wheel, right frame
        /// of a RIGHT wheel); inner side frames use m_iNormalFrameGrowUp_H.
        /// </summary>
        [SerializeField]
        private int m_iSpecialFrameGrowUp_H;
        [SerializeField]
        private int m_iWheelBG_H;
        [SerializeField]
        private float m_fWheelPenal_H;
        [SerializeField]
        private Vector2 m_WheelOffSet;
        [SerializeField]
        private float m_fDuration = 0.5f;
        [SerializeField]
        private float m_fRecoverDuration = 0.1f;

        /// <summary>
        /// Current root y of each growing wheel, written on every tween update; wheels not grown
        /// since the array was last recreated keep 0. It is recreated with five zeros by Start,
        /// ResetAllFrame and RecoverFrame.
        /// </summary>
        private float[] m_EveryFrameTopPos;


        /// <summary>
        /// Snapshots are taken here, before any growth, so Reset and RecoverFrame have their
        /// targets.
        /// </summary>
        void Start()
        {
            for (int i = 0; i < m_AllWheelFrame.Length; i++)
            {
                m_AllWheelFrame[i].init();
            }

            m_EveryFrameTopPos = new float[5];
        }

        void Update()
        {

        }

        /// <summary>
        /// Restores every wheel at once. Clearing the top positions keeps old heights out of the
        /// next round's neighbour comparisons.
        /// </summary>
        public void ResetAllFrame()
        {
            for (int i = 0; i < m_AllWheelFrame.Length; i++)
            {
                m_AllWheelFrame[i].Reset();
            }

            m_EveryFrameTopPos = new float[5];
        }

        /// <summary>
        /// Starts every wheel's tween in the same call so they advance together; each wheel's
        /// neighbour checks read positions written by the other tweens.
        /// </summary>
        public void GrowUpAllFrame()
        {
            for (int i = 0; i < m_AllWheelFrame.Length; i++)
            {
                GrowUpWheel(i);
            }
        }

        public void RecoverFrame()
        {
            for (int i = 0; i < m_GrowUpData.Length; i++)
            {
                // Stops this wheel's growth tween, found through the WheelTopFrame id set by
                // SetId, so it no longer writes sizes during the recovery tween.
                DG.Tweening.DOTween.Kill(m_AllWheelFrame[i]);
                if (m_GrowUpData[i] <= 0)
                    continue;

                var _target = m_AllWheelFrame[i];
                WheelTopFrame _preTarget = null;
                // A copy of i for the closure, which runs on later frames; a for-loop variable is
                // shared across iterations.
                var wheelNo = i;
                if (i - 1 >= 0)
                {
                    _preTarget = m_AllWheelFrame[(i - 1)];
                }
                
                // Starts from the current, possibly half-grown, state, so recovery stays smooth
                // even when growth was cut off midway.
                Vector4 _curetWheelPanelClip = _target.m_WheelPanel.baseClipRegion;
                Vector2 _curetWheelOffset = _target.m_WheelPanel.clipOffset;
                int _curetWheelBGH = _target.m_WheelBG.height;
                Vector3 _curetFramePos = _target.m_Root.transform.localPosition;
                int _curetRFrameSizeH = _target.m_RightFrame.height;
                int _curetLFrameSizeH = _target.m_LeftFrame.height;
                int _curetTFrameSizeH = 0;
                if (_target.m_TFrame != null)
                {
                    _curetTFrameSizeH = _target.m_TFrame.height;
                }

                DG.Tweening.DOVirtual.Float(0, 1, m_fRecoverDuration, delegate(float _value)
                {
                    _target.m_WheelPanel.baseClipRegion = _curetWheelPanelClip + (_target.OriWheelPanelClip - _curetWheelPanelClip) * _value;
                    _target.m_WheelPanel.clipOffset = _curetWheelOffset + (_target.OriWheelPanelOffset - _curetWheelOffset) * _value;
                    // Integer heights lerp as start + (int)(delta * t). For example, start 300,
                    // original 200 and t 0.5 give 250, and t 1 lands exactly on the original.
                    _target.m_WheelBG.height = _curetWheelBGH + (int)((_target.OriWheelBG_H - _curetWheelBGH) * _value);
                    _target.m_Root.transform.localPosition = _curetFramePos + (_target.OriFramePos - _curetFramePos) * _value;
                    _target.m_LeftFrame.height = _curetLFrameSizeH + (int)((_target.OriLFrameSize_H - _curetLFrameSizeH) * _value);
                    _target.m_RightFrame.height = _curetRFrameSizeH + (int)((_target.OriRFrameSize_H - _curetRFrameSizeH) * _value);
                    if (_target.m_TFrame != null)
                    {
                        _target.m_TFrame.height = _curetTFrameSizeH + (int)((_target.OriTFrameSize_H - _curetTFrameSizeH) * _value);
                    }

                    // On the last update this wheel and its left neighbour show their T frames
                    // again, undoing the hiding done in GrowUpWheel, and inner side frames are
                    // hidden.
                    if (_value >= 1f)
                    {
                        if (_preTarget != null)
                        {
                            _preTarget.m_TFrame.gameObject.SetActive(true);
                            Debug.Log("pre :" + wheelNo, Debug.PrintLevel.all);
                        }

                        if (_target.m_TFrame != null)
                        {
                            _target.m_TFrame.gameObject.SetActive(true);
                            Debug.Log("cur :" + wheelNo, Debug.PrintLevel.all);
                        }

                        if (_target.m_type != WheelTopFrame.FrameType.LEFT)
                        {
                            _target.m_LeftFrame.gameObject.SetActive(false);
                        }

                        if (_target.m_type != WheelTopFrame.FrameType.RIGHT)
                        {
                            _target.m_RightFrame.gameObject.SetActive(false);
                        }
                    }
                });
            }

            // Clears the top positions right after scheduling the recovery tweens, so the next
            // growth round starts with no neighbour data.
            m_EveryFrameTopPos = new float[5];
        }

        /// <summary>
        /// Tweens one wheel's frame upward by m_GrowUpData[_index] units. Start values are read
        /// now, not from the Ori snapshot, so a second call without a reset grows from the current
        /// size.
        /// </summary>
        public void GrowUpWheel(int _index)
        {
            if (m_GrowUpData[_index] <= 0)
                return;

            var _target = m_AllWheelFrame[_index];
            Vector4 _oriWheelPanelClip = _target.m_WheelPanel.baseClipRegion;
            Vector2 _oriWheelOffset = _target.m_WheelPanel.clipOffset;
            int _oriWheelBGH = _target.m_WheelBG.height;
            Vector3 _oriFramePos = _target.m_Root.transform.localPosition;
            int _oriRFrameSizeH = _target.m_RightFrame.height;
            int _oriLFrameSizeH = _target.m_LeftFrame.height;
            int _oriTFrameSizeH = 0;
            if (_target.m_TFrame != null)
            {
                _oriTFrameSizeH = _target.m_TFrame.height;
            }

            // If the left neighbour is not growing, this wheel's left frame becomes the border, so
            // the neighbour's T frame is hidden and this wheel's left frame is shown.
            if (_target.m_type != WheelTopFrame.FrameType.LEFT)
            {
                if (m_GrowUpData[_index - 1] <= 0)
                {
                    m_AllWheelFrame[(_index - 1)].m_TFrame.gameObject.SetActive(false);
                    _target.m_LeftFrame.gameObject.SetActive(true);
                }
            }

            // A non-RIGHT wheel swaps its T frame for its right frame at the start; the tween may
            // swap them back once it is level with its right neighbour.
            if (_target.m_type != WheelTopFrame.FrameType.RIGHT)
            {
                _target.m_TFrame.gameObject.SetActive(false);
                _target.m_RightFrame.gameObject.SetActive(true);
            }
            

            // Runs t from 0 to 1 over m_fDuration. The tween is tagged with this WheelTopFrame
            // through SetId so RecoverFrame can kill it.
            DG.Tweening.DOVirtual.Float(0, 1, m_fDuration,
                delegate (float _value)
                {
                    // Growth units reached so far. For example, count 2 at t 0.25 gives 0.5, so
                    // with m_iNormalFrameGrowUp_H at 100 an inner side frame is 50 taller.
                    float tiemValue = m_GrowUpData[_index] * _value;
                    _target.m_Root.transform.localPosition = _oriFramePos + m_FrameGrowPos * tiemValue;
                    // Published so the neighbouring wheels' tweens can compare heights in their
                    // own updates.
                    m_EveryFrameTopPos[_index] = _target.m_Root.transform.localPosition.y;
                    // Only side frames that are shown get stretched; a hidden one keeps its height
                    // until Reset or RecoverFrame.
                    if (_target.m_LeftFrame.gameObject.activeSelf)
                    {
                        if (_target.m_type == WheelTopFrame.FrameType.LEFT)
                        {
                            _target.m_LeftFrame.height = _oriLFrameSizeH + (int)(m_iSpecialFrameGrowUp_H * tiemValue);
                        }
                        else
                        {
                            _target.m_LeftFrame.height = _oriLFrameSizeH + (int)(m_iNormalFrameGrowUp_H * tiemValue);
                        }
                    }

                    if (_target.m_RightFrame.gameObject.activeSelf)
                    {
                        if (_target.m_type == WheelTopFrame.FrameType.RIGHT)
                        {
                            _target.m_RightFrame.height = _oriRFrameSizeH + (int)(m_iSpecialFrameGrowUp_H * tiemValue);
                        }
                        else
                        {
                            _target.m_RightFrame.height = _oriRFrameSizeH + (int)(m_iNormalFrameGrowUp_H * tiemValue);
                        }
                    }

                    if (_target.m_TFrame != null)
                    {
                        _target.m_TFrame.height = _oriTFrameSizeH + (int)(m_iTFrameGrowUp_H * tiemValue);
                    }

                    // Only the fourth clip component grows, which is the height in NGUI's x, y,
                    // width, height layout; the clip moves through clipOffset instead.
                    _target.m_WheelPanel.baseClipRegion = _oriWheelPanelClip + new Vector4(0, 0, 0, m_fWheelPenal_H) * tiemValue;
                    _target.m_WheelPanel.clipOffset = _oriWheelOffset + m_WheelOffSet * tiemValue;
                    _target.m_WheelBG.height = _oriWheelBGH + (int)(m_iWheelBG_H * tiemValue);

                    // With the right neighbour: while this wheel is higher, its right frame is the
                    // border and the neighbour's left frame is hidden. When the two are level, the
                    // T frame spans the gap and both side frames are hidden. The activeSelf checks
                    // make each switch run only while a piece to be turned off is still on.
                    if (_target.m_type != WheelTopFrame.FrameType.RIGHT)
                    {
                        if (m_EveryFrameTopPos[_index] > m_EveryFrameTopPos[_index + 1])
                        {
                            if (m_AllWheelFrame[_index + 1].m_LeftFrame.gameObject.activeSelf ||
                                _target.m_TFrame.gameObject.activeSelf)
                            {
                                _target.m_TFrame.gameObject.SetActive(false);
                                _target.m_RightFrame.gameObject.SetActive(true);
                                m_AllWheelFrame[_index + 1].m_LeftFrame.gameObject.SetActive(false);
                            }
                        }
                        else if(m_EveryFrameTopPos[_index] == m_EveryFrameTopPos[_index + 1])
                        {
                            if (m_AllWheelFrame[_index + 1].m_LeftFrame.gameObject.activeSelf ||
                                _target.m_RightFrame.gameObject.activeSelf)
                            {
                                _target.m_TFrame.gameObject.SetActive(true);
                                _target.m_RightFrame.gameObject.SetActive(false);
                                m_AllWheelFrame[_index + 1].m_LeftFrame.gameObject.SetActive(false);
                            }
                        }
                    }

                    // Same rules for the left neighbour. While this wheel is higher, its left
                    // frame shows and the neighbour's right and T frames are hidden. When level,
                    // the neighbour's T frame shows and both side frames between them are hidden.
                    if (_target.m_type != WheelTopFrame.FrameType.LEFT)
                    {
                        if (m_EveryFrameTopPos[_index] > m_EveryFrameTopPos[_index - 1])
                        {
                            if (m_AllWheelFrame[_index - 1].m_RightFrame.gameObject.activeSelf || 
                                m_AllWheelFrame[_index - 1].m_TFrame.gameObject.activeSelf)
                            {
                                m_AllWheelFrame[_index - 1].m_TFrame.gameObject.SetActive(false);
                                _target.m_LeftFrame.gameObject.SetActive(true);
                                m_AllWheelFrame[_index - 1].m_RightFrame.gameObject.SetActive(false);
                            }
                        }
                        else if (m_EveryFrameTopPos[_index] == m_EveryFrameTopPos[_index - 1])
                        {
                            if (m_AllWheelFrame[_index - 1].m_RightFrame.gameObject.activeSelf ||
                                _target.m_LeftFrame.gameObject.activeSelf)
                            {
                                m_AllWheelFrame[_index - 1].m_TFrame.gameObject.SetActive(true);
                                _target.m_LeftFrame.gameObject.SetActive(false);
                                m_AllWheelFrame[_index - 1].m_RightFrame.gameObject.SetActive(false);
                            }
                        }
                    }
                }).SetId(_target);
        }
    }
}
