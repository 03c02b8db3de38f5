/*
 * Cross-fades the backgrounds and wheel art between the main game, free game and jackpot game by
 * tweening CanvasGroup alphas with DOTween. Transition fades the current type out and the
 * requested one in, and remembers the previous type so that entering the jackpot can leave the
 * underlying backdrop showing and leaving it can either keep that backdrop or swap it. The current
 * and last types are the only state, and a call with the current type does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G90_SpecialGameTransition : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_MainGameBG;
        [SerializeField] private CanvasGroup m_FreeGameBG;
        [SerializeField] private CanvasGroup m_MainWallpaper;
        [SerializeField] private CanvasGroup m_FreeWallpaper;
        [SerializeField] private CanvasGroup m_MainGameWheelBG;
        [SerializeField] private CanvasGroup m_FreeGameWheelBG;
        [SerializeField] private CanvasGroup m_JPGameBG;

        [SerializeField] private CanvasGroup m_WheelFrame;
        [SerializeField] private CanvasGroup m_WheelBlock;
        [SerializeField] private CanvasGroup m_BetUI;
        [SerializeField] private Image m_PigBG;

        private G90_Define.SGType m_CurrentType;
        private G90_Define.SGType m_LastType;
        /// <summary>
        /// Duration in seconds shared by every fade this class starts.
        /// </summary>
        [SerializeField] private float m_fTransitionTime = 0.5f;

        public void Transition(G90_Define.SGType _changeType)
        {
            if (_changeType == m_CurrentType)
                return;

            // Entering the jackpot passes true, so only the old wheel background fades and its
            // backdrop and wallpaper stay behind the jackpot.
            FadeTween(m_CurrentType, true, _changeType == G90_Define.SGType.JackpotGame);
            // True when returning from the jackpot to the type that was under it; that backdrop
            // never faded, so only its wheel background fades back in.
            FadeTween(_changeType, false, m_CurrentType == G90_Define.SGType.JackpotGame && m_LastType == _changeType);

            // Leaving the jackpot for a different type: for Main to Jackpot to Free, Free's
            // backdrop fades in fully and Main's, left showing since the jackpot began, fades out
            // here.
            if (m_CurrentType == G90_Define.SGType.JackpotGame && m_LastType != _changeType)
                FadeOutBG(m_LastType);

            m_LastType = m_CurrentType;
            m_CurrentType = _changeType;
        }

        private void FadeOutBG(G90_Define.SGType _type)
        {
            switch (_type)
            {
                case G90_Define.SGType.MainGame:
                    DOVirtual.Float(1, 0, m_fTransitionTime, (value) =>
                    {
                        m_MainGameBG.alpha = value;
                        m_MainWallpaper.alpha = value;
                    });
                    break;
                case G90_Define.SGType.FreeGame:
                    DOVirtual.Float(1, 0, m_fTransitionTime, (value) =>
                    {
                        m_FreeGameBG.alpha = value;
                        m_FreeWallpaper.alpha = value;
                    });
                    break;
                default:
                    break;
            }
        }

        private void FadeTween(G90_Define.SGType _type, bool _bFadeOut, bool _bAnotherJp)
        {
            float fstValue;
            float toValue;
            if (_bFadeOut)
            {
                fstValue = 1;
                toValue = 0;
            }
            else
            {
                fstValue = 0;
                toValue = 1;
            }

            switch (_type)
            {
                case G90_Define.SGType.MainGame:
                    DOVirtual.Float(fstValue, toValue, m_fTransitionTime, (value) =>
                    {
                        if (!_bAnotherJp)
                        {
                            m_MainGameBG.alpha = value;
                            m_MainWallpaper.alpha = value;
                        }
                        m_MainGameWheelBG.alpha = value;
                    });
                    break;
                case G90_Define.SGType.FreeGame:
                    DOVirtual.Float(fstValue, toValue, m_fTransitionTime, (value) =>
                    {
                        if (!_bAnotherJp)
                        {
                            m_FreeGameBG.alpha = value;
                            m_FreeWallpaper.alpha = value;
                        }
                        m_FreeGameWheelBG.alpha = value;
                    });
                    break;
                // The jackpot background follows the tween value while the pig background, wheel
                // block, frame and bet UI take 1 minus it, so they hide as the jackpot shows and
                // return as it fades.
                case G90_Define.SGType.JackpotGame:
                    DOVirtual.Float(fstValue, toValue, m_fTransitionTime, (value) =>
                    {
                        m_JPGameBG.alpha = value;
                        m_PigBG.color = new Color(1, 1, 1, 1 - value);
                        m_WheelBlock.alpha = 1 - value;
                        m_WheelFrame.alpha = 1 - value;
                        m_BetUI.alpha = 1 - value;
                    });
                    break;
                default:
                    break;
            }
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
