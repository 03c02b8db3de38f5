/*
 * Plays one or both panda sprite animations by chance after a spin result. Init subscribes to the
 * host's spin request event, and G65_FeverGame also calls CheckScatterPandaShow directly for
 * bonus-round results. Scatters or the win type pick one of five weight sets, and PlayPandaProbe
 * rolls 0–99 against their running totals.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G65_ScatterPrewin : MonoBehaviour
    {
        [SerializeField]
        private UISpriteAnimationPlus m_LeftPanda = null;
        [SerializeField]
        private UISpriteAnimationPlus m_RightPanda = null;
        

        [Header("Custom Parameter - PandaRate")]
        [SerializeField]
        private PandaRate m_BigWin = null;
        [SerializeField]
        private PandaRate m_MegaWin = null;
        [SerializeField]
        private PandaRate m_SuperWin = null;
        [SerializeField]
        private PandaRate m_GoldenWin = null;
        [SerializeField]
        private PandaRate m_ThreeScatter = null;

        #region SlotBase

        void Awake()
        {
            MainGameHostEx.s_Init += Init;
        }

        /// <summary>
        /// Detaches both host events, since Init may have attached the spin handler.
        /// </summary>
        void OnDestroy()
        {
            MainGameHostEx.s_Init -= Init;
            
            MainGameHostEx.s_Event_SpinRequest -= OnSpinRequest;
        }

        public void Init()
        {
            MainGameHostEx.s_Init -= Init;

            MainGameHostEx.s_Event_SpinRequest += OnSpinRequest;

            m_LeftPanda.gameObject.SetActive(false);
            m_RightPanda.gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks only the first reel result in the list.
        /// </summary>
        private bool OnSpinRequest(System.EventArgs Args)
        {
            SlotGameEx.SpinResultExArgs ResultArgs = Args as SlotGameEx.SpinResultExArgs;

            CheckScatterPandaShow(ResultArgs.WheelResultArgsList[0], ResultArgs.ThisWinType);

            return false;
        }

        #endregion SlotBase

        /// <summary>
        /// Nothing plays when the result has any bonus feature. Scatters take precedence over the
        /// win type. Other win types below BigWin show nothing, and GiganticWin or higher uses the
        /// golden weights.
        /// </summary>
        public void CheckScatterPandaShow(SlotGameEx.WheelBlockResultArgs ResultArgs, SlotGameEx.WinType ThisWinType)
        {
            bool HaveScatter = ResultArgs.ScatterAry != null && ResultArgs.ScatterAry.Count > 0;
            bool HaveBonus = ResultArgs.FeaturList.Count > 0;

            if (!HaveBonus)
            {
                if (HaveScatter || ThisWinType != SlotGameEx.WinType.NO_WIN)
                {
                    if (HaveScatter)
                        PlayPandaProbe(m_ThreeScatter);
                    else if (ThisWinType == SlotGameEx.WinType.BigWin)
                        PlayPandaProbe(m_BigWin);
                    else if (ThisWinType == SlotGameEx.WinType.MegaWin)
                        PlayPandaProbe(m_MegaWin);
                    else if (ThisWinType == SlotGameEx.WinType.SuperWin)
                        PlayPandaProbe(m_SuperWin);
                    else if (ThisWinType >= SlotGameEx.WinType.GiganticWin)
                        PlayPandaProbe(m_GoldenWin);
                }
            }

        }

        /// <summary>
        /// The weights add up as bands of the 0–99 roll. Left 20, right 20 and double 10 give left
        /// for 0–19, right for 20–39, both for 40–49 and nothing for 50–99.
        /// </summary>
        private void PlayPandaProbe(PandaRate RateItem)
        {

            float LeftPandaProbe = RateItem.LeftPanda;
            float RightPandaProbe = RateItem.RightPanda;
            float DoublePandaProbe = RateItem.DoublePanda;

            Random.InitState((int)Time.realtimeSinceStartup);

            int result = UnityEngine.Random.Range(0, 100);

            if (result < LeftPandaProbe)
            {
                PlayLeftPanda();
            }
            else if (result < LeftPandaProbe + RightPandaProbe)
            {
                PlayRightPanda();
            }
            else if (result < LeftPandaProbe + RightPandaProbe + DoublePandaProbe)
            {
                Random.InitState((int)Time.realtimeSinceStartup);
                int firstSide = Random.Range(0, 2);

                // For a double, a coin flip picks which side plays first, and the other follows
                // 0.5 s later through Invoke by name.
                if (firstSide == 0)
                {
                    PlayRightPanda();
                    Invoke("PlayLeftPanda", 0.5f);
                }
                else
                {
                    PlayLeftPanda();
                    Invoke("PlayRightPanda", 0.5f);
                }
            }
        }

        /// <summary>
        /// Turns the object, the component and the sprite back on and restarts the animation from
        /// its first frame.
        /// </summary>
        private void PlayLeftPanda()
        {
            PlayPandaApearAudio();
            m_LeftPanda.gameObject.SetActive(true);
            m_LeftPanda.enabled = true;
            m_LeftPanda.GetComponent<UISprite>().enabled = true;
            m_LeftPanda.ResetSpriteAnim();
            m_LeftPanda.PlaySpriteAnim();
        }

        private void PlayRightPanda()
        {
            PlayPandaApearAudio();
            m_RightPanda.gameObject.SetActive(true);
            m_RightPanda.enabled = true;
            m_RightPanda.GetComponent<UISprite>().enabled = true;
            m_RightPanda.ResetSpriteAnim();
            m_RightPanda.PlaySpriteAnim();
        }

        private void PlayPandaApearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("free_pandaappear");
        }

        /// <summary>
        /// Weights compared against a 0–99 roll; the defaults of 1 each give a 3 in 100 chance that
        /// any panda plays.
        /// </summary>
        [System.Serializable]
        public class PandaRate
        {
            public float LeftPanda = 1f;
            public float RightPanda = 1f;
            public float DoublePanda = 1f;
        }
    }
}
