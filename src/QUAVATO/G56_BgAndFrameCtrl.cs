/*
 * Cross-fades between the main-game and free-game backgrounds, frames and wheel backgrounds with
 * alpha tweens. It also records which grow-up frame controller is current. Start makes the
 * main-game controller current. ChangeBgAndFrame fades one set in and the other out over
 * m_fChangeTime and swaps the current controller. G56_FeatureRemote reads that controller to
 * decide which frame grows.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G56_BgAndFrameCtrl : MonoBehaviour
    {
        [SerializeField]
        private float m_fChangeTime = 0.5f;

        public G56_GrowUpFrameCtrl m_MainGameGrowUpFrameCtrl;
        public G56_GrowUpFrameCtrl m_FreeGameGrowUpFrameCtrl;
        [SerializeField]
        private TweenAlpha m_MGBGAlpha;
        [SerializeField]
        private TweenAlpha m_FGBGAlpha;
        [SerializeField]
        private TweenAlpha m_MGFrameAlpha;
        [SerializeField]
        private TweenAlpha m_FGFrameAlpha;
        [SerializeField]
        private TweenAlpha m_MGWheelBGAlpha;
        [SerializeField]
        private TweenAlpha m_FGWheelBGAlpha;
        /// <summary>
        /// Set at runtime by Start and ChangeBgAndFrame, which is why it is hidden in the
        /// inspector.
        /// </summary>
        [HideInInspector]
        public G56_GrowUpFrameCtrl m_CurrentGUFrameCtrl;


        public enum ChangeType
        {
            MAIN_TO_FREE,
            FREE_TO_MAIN
        }

        // Use this for initialization
        void Start()
        {
            m_CurrentGUFrameCtrl = m_MainGameGrowUpFrameCtrl;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Both cases restart all six tweens from fixed endpoints, so calling FREE_TO_MAIN twice
        /// fades the main set in from 0.01 again.
        /// </summary>
        public void ChangeBgAndFrame(ChangeType _type)
        {
            switch (_type)
            {
                case ChangeType.FREE_TO_MAIN:
                    ObjTweenAlpha(m_FGFrameAlpha, false, m_fChangeTime);
                    ObjTweenAlpha(m_FGBGAlpha, false, m_fChangeTime);
                    ObjTweenAlpha(m_MGFrameAlpha, true, m_fChangeTime);
                    ObjTweenAlpha(m_MGBGAlpha, true, m_fChangeTime);
                    ObjTweenAlpha(m_MGWheelBGAlpha, true, m_fChangeTime);
                    ObjTweenAlpha(m_FGWheelBGAlpha, false, m_fChangeTime);
                    m_CurrentGUFrameCtrl = m_MainGameGrowUpFrameCtrl;
                    break;
                case ChangeType.MAIN_TO_FREE:
                    ObjTweenAlpha(m_FGFrameAlpha, true, m_fChangeTime);
                    ObjTweenAlpha(m_FGBGAlpha, true, m_fChangeTime);
                    ObjTweenAlpha(m_MGFrameAlpha, false, m_fChangeTime);
                    ObjTweenAlpha(m_MGBGAlpha, false, m_fChangeTime);
                    ObjTweenAlpha(m_MGWheelBGAlpha, false, m_fChangeTime);
                    ObjTweenAlpha(m_FGWheelBGAlpha, true, m_fChangeTime);
                    m_CurrentGUFrameCtrl = m_FreeGameGrowUpFrameCtrl;
                    break;
            }
        }

        /// <summary>
        /// The tween is disabled before its settings change and enabled last, so it starts with the
        /// new duration and endpoints.
        /// </summary>
        private void ObjTweenAlpha(TweenAlpha _target, bool _isShow, float _time)
        {
            _target.enabled = false;
            _target.Reset();
            _target.duration = _time;

            if (_isShow)
            {
                // The fades run between 0.01 and 1 rather than down to 0.
                _target.from = 0.01f;
                _target.to = 1f;
            }
            else
            {
                _target.from = 1f;
                _target.to = 0.01f;
            }

            _target.enabled = true;
        }
    }
}
