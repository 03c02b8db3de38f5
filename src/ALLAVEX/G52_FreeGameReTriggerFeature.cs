/*
 * Shows the free-game board with a spin count and a multiplier that come from feature data.
 * PlayFeature only stores the array. Start hooks OpenFGBoard and CloseFGBoard to the award
 * controller's events, and OnDestroy unhooks them. OpenFGBoard reads the stored array, so
 * PlayFeature must run before the award controller raises its display event. It picks the Chinese
 * board for simplified or traditional Chinese and the US board for any other language, fills in
 * the values, and locks the start button for four seconds. CloseFGBoard hides the board for the
 * current language.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// 免費遊戲增加免費遊戲次數
    /// </summary>
    public class G52_FreeGameReTriggerFeature : FeatureRemote
    {
        [SerializeField]
        private MainGameHostPlus_Grid m_MainGameHostPlus_Grid;
        [SerializeField]
        private GameObject m_AllFGBoardGobj_US;
        [SerializeField]
        private GameObject m_AllFGBoardGobj_CHT;
        [SerializeField]
        private UILabel m_FGNumberUILabel_US;
        [SerializeField]
        private UILabel m_FGNumberUILabel_CHT;
        [SerializeField]
        private UILabel m_FGHighMultiplierUILabel_US;
        [SerializeField]
        private UILabel m_FGHighMultiplierUILabel_CHT;
        [SerializeField]
        private UISprite m_FGWonTextUISprite_US;
        [SerializeField]
        private UISprite m_FGWonTextUISprite_CHT;

        [SerializeField]
        private NewAwardProcessCtrl m_NewAwardProcessCtrl;
        [SerializeField]
        private TicketAudioManager m_TicketAudioManager;

        /// <summary>
        /// 是否在播放中
        /// </summary>
        private bool m_IsPlaying = false;
        public override bool IsPlaying { get { return m_IsPlaying; } }

        /// <summary>
        /// 結束功能
        /// </summary>
        private bool m_IsEnding = true;
        public override bool IsEnding { get { return m_IsEnding; } }

        /// <summary>
        /// 是否需要更改 Result
        /// </summary>
        public override bool NeedChangeResult { get { return false; } }

        /// <summary>
        /// 是否需要檢驗 Result
        /// </summary>
        public override bool NeedCheckResult { get { return false; } }

        /// <summary>
        /// Element 0 is shown as the spin count and element 1 as the multiplier with an "x" prefix,
        /// so the array needs at least two elements.
        /// </summary>
        private int[] m_FeatureAry;

        private void Start()
        {
            m_NewAwardProcessCtrl.OnSpecialDisplayAfterShowAwardEvent += OpenFGBoard;
            m_NewAwardProcessCtrl.OnShowAwardAfterPlayFreeGameEvent += CloseFGBoard;
        }

        private void OnDestroy()
        {
            m_NewAwardProcessCtrl.OnSpecialDisplayAfterShowAwardEvent -= OpenFGBoard;
            m_NewAwardProcessCtrl.OnShowAwardAfterPlayFreeGameEvent -= CloseFGBoard;
        }

        /// <summary>
        /// Display show time.
        /// </summary>
        /// <param name="iResultAry"></param>
        public override void PlayShowTimeByResult(int[,] iFeatureResultAry, int[] iResultAry) { }

        /// <summary>
        /// Play the prepare time.
        /// </summary>
        public override void PlayPrepare() { }

        /// <summary>
        /// Starting game.
        /// </summary>
        public override void StartFeature()
        {
            m_IsEnding = false;

            m_IsPlaying = false;
        }

        /// <summary>
        /// 播放結束時間
        /// </summary>
        public override void PlayEnding()
        {
            m_IsPlaying = false;
        }

        /// <summary>
        /// 特色遊戲
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public override bool PlayFeature(SlotGame.FeatureData Data)
        {
            m_IsPlaying = true;
            m_IsEnding = true;

            // Only stores the data; nothing is shown until the award controller raises
            // OnSpecialDisplayAfterShowAwardEvent.
            m_FeatureAry = (int[])Data.Value;

            return true;
        }

        private void OpenFGBoard()
        {
            m_TicketAudioManager.PlaySound("03_Free_prompt", false);
            
            // Both Chinese variants share the CHT board; every other language falls through to the
            // US board.
            if (MultLang.GetUsingLangType() == MultLang.LangType.zh_Hans ||
                MultLang.GetUsingLangType() == MultLang.LangType.zh_Hant)
            {
                // Below 10, the multiplier label gets spacing -15 and the "WON!!" sprite; at 10 or
                // more it gets -25 and "Added!!". For a value of 8 the label reads "x8" with
                // spacing -15.
                if(m_FeatureAry[1] < 10)
                {
                    m_FGHighMultiplierUILabel_CHT.spacingX = -15;
                    m_FGWonTextUISprite_CHT.spriteName = "WON!!";
                }
                else
                {
                    m_FGHighMultiplierUILabel_CHT.spacingX = -25;
                    m_FGWonTextUISprite_CHT.spriteName = "Added!!";
                }

                // The board is activated before its labels are filled, within the same call.
                m_AllFGBoardGobj_CHT.SetActive(true);

                m_FGNumberUILabel_CHT.text = m_FeatureAry[0].ToString();
                m_FGHighMultiplierUILabel_CHT.text = "x" + m_FeatureAry[1].ToString();
            }
            else
            {
                // The US branch uses the same threshold and values as the Chinese branch, applied
                // to the US widgets.
                if (m_FeatureAry[1] < 10)
                {
                    m_FGHighMultiplierUILabel_US.spacingX = -15;
                    m_FGWonTextUISprite_US.spriteName = "WON!!";
                }
                else
                {
                    m_FGWonTextUISprite_US.spriteName = "Added!!";
                    m_FGHighMultiplierUILabel_US.spacingX = -25;
                }

                m_AllFGBoardGobj_US.SetActive(true);

                m_FGNumberUILabel_US.text = m_FeatureAry[0].ToString();
                m_FGHighMultiplierUILabel_US.text = "x" + m_FeatureAry[1].ToString();
            }

            // Locks the start button while the board is up. The coroutine below unlocks it after
            // four seconds, whether or not the board has closed.
            m_MainGameHostPlus_Grid.InputController.EnableStartButton(false);
            StartCoroutine(DelayActiveSpinButton());
        }

        /// <summary>
        /// If OpenFGBoard runs twice within four seconds, two of these coroutines run, and the
        /// first one re-enables the button four seconds after the first call.
        /// </summary>
        private IEnumerator DelayActiveSpinButton()
        {
            yield return new WaitForSeconds(4.0f);
            m_MainGameHostPlus_Grid.InputController.EnableStartButton(true);
        }

        private void CloseFGBoard()
        {
            // Uses the same language test as OpenFGBoard to choose which board to hide.
            if (MultLang.GetUsingLangType() == MultLang.LangType.zh_Hans ||
                MultLang.GetUsingLangType() == MultLang.LangType.zh_Hant)
            {
                m_AllFGBoardGobj_CHT.SetActive(false);
            }
            else
            {
                m_AllFGBoardGobj_US.SetActive(false);
            }
        }
    }
}
