/*
 * Drives one symbol's Spine animation and sorting depth. PlayIdle, PlayStop, PlayBingo and PlayWin
 * each set a clip name, turn looping off and restart the Spine controller, and PlayIdle and
 * PlayStop also record the wheel and cell indexes. Only PlayStop registers a completion callback.
 * When that clip ends, OnScatterStopAnimComplete asks Event_StopAnimComplete whether to continue
 * and switches to the looping clip unless the handler returns false, which is the only place
 * IsLoopAnimPlaying becomes true.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G87_AnimSymCtrl : MonoBehaviour
    {
        /// <summary>
        /// Returning true, or having no subscriber, starts the loop clip after the stop clip;
        /// returning false leaves the symbol without a loop.
        /// </summary>
        public Func<G87_AnimSymCtrl, bool> Event_StopAnimComplete;

        [SerializeField]
        private SpriteRenderer m_Sprite;

        //Spine動畫控制
        [SerializeField]
        private SpineAnimationCtrl m_SpineCtrl;

        //小畫面控制，可允許沒有
        [SerializeField]
        private LittleSymbolShowCtrl m_LittleSymbolCtrl;

        /// <summary>
        /// Looked up lazily on the first SetDepth call and then reused.
        /// </summary>
        private MeshRenderer m_SpineMesh;

        [NonSerialized]
        public bool IsLoopAnimPlaying;

        /// <summary>
        /// Both stay -1 until PlayIdle or PlayStop records a position.
        /// </summary>
        private int m_WheelIndex = -1;
        private int m_SymbolIndex = -1;

        public int GetWheelIndex
        {
            get
            {
                return m_WheelIndex;
            }
        }

        public int GetSymbolIndex
        {
            get
            {
                return m_SymbolIndex;
            }
        }

        /// <summary>
        /// Sprite and Spine mesh get the same sorting order; whichever renderer is unassigned is
        /// skipped.
        /// </summary>
        public void SetDepth(int DepthValue)
        {
            if (m_Sprite != null)
            {
                m_Sprite.sortingOrder = DepthValue;
            }

            if (m_SpineCtrl != null)
            {
                if (m_SpineMesh == null)
                {
                    m_SpineMesh = m_SpineCtrl.GetComponent<MeshRenderer>();
                }

                m_SpineMesh.sortingOrder = DepthValue;
            }
        }

        public void PlayIdle(int W, int S)
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "line";
                m_SpineCtrl.IsLoop = false;
                m_SpineCtrl.SetCompleteEvent(null);
                // Uses the same "line" clip as PlayBingo but passes 0.9f instead of -1.0f to
                // ResetSpineAnima.
                m_SpineCtrl.ResetSpineAnima(0.9f);
            }

            m_WheelIndex = W;
            m_SymbolIndex = S;
            IsLoopAnimPlaying = false;
        }

        public void PlayStop(int W, int S)
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "stop";
                m_SpineCtrl.IsLoop = false;
                m_SpineCtrl.SetCompleteEvent(OnScatterStopAnimComplete);
                m_SpineCtrl.ResetSpineAnima(-1.0f);
            }

            m_WheelIndex = W;
            m_SymbolIndex = S;
            IsLoopAnimPlaying = false;
        }

        public void PlayBingo(int SymbolID = -1)
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "line";
                m_SpineCtrl.IsLoop = false;
                m_SpineCtrl.SetCompleteEvent(null);
                m_SpineCtrl.ResetSpineAnima(-1.0f);
            }

            IsLoopAnimPlaying = false;

            if (m_LittleSymbolCtrl != null)
            {
                // SymbolID, -1 by default, is passed on unchanged only when the optional
                // little-symbol control is assigned.
                m_LittleSymbolCtrl.ChangeSymbol(SymbolID);
            }
        }

        public void PlayWin()
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "Win";
                m_SpineCtrl.IsLoop = false;
                m_SpineCtrl.SetCompleteEvent(null);
                m_SpineCtrl.ResetSpineAnima(-1.0f);
            }

            IsLoopAnimPlaying = false;
        }

        private void PlayLoop()
        {
            if (m_SpineCtrl != null)
            {
                m_SpineCtrl.m_sAnimationName = "Loop";
                m_SpineCtrl.IsLoop = true;
                m_SpineCtrl.SetCompleteEvent(null);
                // The value passed to ResetSpineAnima comes from the game manager's symbol show
                // controller, not from this symbol.
                float _delayTime = G87_GameManager.Instance.SymbolShowCtrl.GetFirstScatterLoopTime();
                m_SpineCtrl.ResetSpineAnima(_delayTime);
            }

            IsLoopAnimPlaying = true;
        }

        //取得Spine道具動畫時間
        public float GetLoopTime()
        {
            if (m_SpineCtrl != null)
            {
                // Returns 0 when no Spine controller is assigned.
                return m_SpineCtrl.GetAnimationTime();
            }

            return 0.0f;
        }

        private void OnScatterStopAnimComplete(string AnimKey)
        {
            // Unregisters itself before invoking the handler.
            m_SpineCtrl.SetCompleteEvent(null);

            // Defaults to true so the loop starts when nobody is subscribed.
            bool _True = true;
            if (Event_StopAnimComplete != null)
            {
                _True = Event_StopAnimComplete(this);
            }

            if (_True) PlayLoop();
        }
    }
}
