/*
 * Mirrors the main grand jackpot, pool index 0, onto two extra pool items for Feature and Free,
 * driven by events from InGameJackpotPoolsCtrl. A coroutine applies pool updates from JSON one
 * frame after they arrive. While a player award is being shown, the values are only saved;
 * otherwise the items count toward the new value. Win, recount, enable and disable events reach
 * the extra items only for index 0. The start-game handler and the first pool update together
 * decide when to open the winner list of pool 0, and whichever of them comes second triggers it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G82_InGameJackpotExtraCtrl : MonoBehaviour 
    {                       
        #region 在Editor設定資訊區
        [SerializeField] private InGameJackpotPoolsCtrl m_InGameJPCtrl = null;
        [SerializeField] private G82_InGameJackpotPoolItem m_MainGrandJP = null;
        [SerializeField] private G82_InGameJackpotPoolItem m_FeatureGrandJP = null;
        [SerializeField] private G82_InGameJackpotPoolItem m_FreeGrandJP = null;
        #endregion 在Editor設定資訊區

        #region 動態生成相關參數區
        /// <summary>
        /// Set after the first pool update; it gates copying the main base and opening the winner
        /// list.
        /// </summary>
        private bool m_IsFirstGetJackpotPool = false;
        /// <summary>
        /// True from a grand win until the pool recounts; while true, updates are saved but not
        /// animated.
        /// </summary>
        private bool m_IsPlayerGetAward = false;
        /// <summary>
        /// Set when the start-game state is not a special game.
        /// </summary>
        private bool m_IsNeedShowWinnerList = false;
        #endregion 動態生成相關參數區

        #region 基礎function區
        private void Awake()
        {
            m_IsFirstGetJackpotPool = false;
            m_InGameJPCtrl.Event_GetJackpotPoolValue += OnGetJPValue;
            m_InGameJPCtrl.Event_PlayerGetJPAward += OnGetPlayerWin;
            m_InGameJPCtrl.Event_PlayerGetJPAwardButNeedCountUp += OnGetPlayerWinAndCountUp;
            m_InGameJPCtrl.Event_WhenJackpotPoolRecounter += OnJackpotPoolRecounter;
            m_InGameJPCtrl.Event_EnableJPPoolObj += OnEnableJPPoolObj;
            m_InGameJPCtrl.Event_DisableJPPoolObj += OnDisableJPPoolObj;
            MainGameHostEx.s_Event_AfterStartGameRequest += OnGetStartGameExtraData;
        }

        private void OnDestroy()
        {
            m_InGameJPCtrl.Event_GetJackpotPoolValue -= OnGetJPValue;
            m_InGameJPCtrl.Event_PlayerGetJPAward -= OnGetPlayerWin;
            m_InGameJPCtrl.Event_PlayerGetJPAwardButNeedCountUp -= OnGetPlayerWinAndCountUp;
            m_InGameJPCtrl.Event_WhenJackpotPoolRecounter -= OnJackpotPoolRecounter;
            m_InGameJPCtrl.Event_EnableJPPoolObj -= OnEnableJPPoolObj;
            m_InGameJPCtrl.Event_DisableJPPoolObj -= OnDisableJPPoolObj;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnGetStartGameExtraData;
            StopAllCoroutines();
        }
        #endregion 基礎function區

        #region function
        private IEnumerator DoParseGetJPValue(JSON JsonData)
        {
            // The grand pool value is read from key "0".
            double jackpotPool = JsonData.ToDouble("0");
            yield return G82_GameManager.MonoRef.CoroutineWaitForOneFrame;
            if (m_IsPlayerGetAward == true)
            {
                m_FeatureGrandJP.SetAwardOnlySave(jackpotPool);
                m_FreeGrandJP.SetAwardOnlySave(jackpotPool);
            }
            else
            {
                // The counter time is shortened by this frame's delta, matching the frame waited
                // above.
                m_FeatureGrandJP.SetCounterTime(m_InGameJPCtrl.NowCounterTotalTime - Time.deltaTime);
                m_FreeGrandJP.SetCounterTime(m_InGameJPCtrl.NowCounterTotalTime - Time.deltaTime);
                if(m_IsFirstGetJackpotPool == false)
                {
                    m_FeatureGrandJP.SetBase(m_MainGrandJP.GetBaseValue());
                    m_FreeGrandJP.SetBase(m_MainGrandJP.GetBaseValue());
                }
                // When the new value is lower than the value shown, the base is first reset to the
                // main item's base; e.g. showing 1,200 with a new value of 300, the item resets
                // and then counts to 300.
                if(m_InGameJPCtrl.GetJPAwardStatus(0) == false)
                {
                    if(jackpotPool < m_FeatureGrandJP.JackpotNowPool)
                    {
                        m_FeatureGrandJP.SetBase(m_MainGrandJP.GetBaseValue());
                    }
                    if(jackpotPool < m_FreeGrandJP.JackpotNowPool)
                    {
                        m_FreeGrandJP.SetBase(m_MainGrandJP.GetBaseValue());
                    }
                    m_FeatureGrandJP.SetAward(jackpotPool, true);
                    m_FreeGrandJP.SetAward(jackpotPool, true);
                }
                else
                {
                    m_FeatureGrandJP.SetAwardOnlySave(jackpotPool);
                    m_FreeGrandJP.SetAwardOnlySave(jackpotPool);
                }
                // Opens the winner list here only if the start-game data arrived first.
                if(m_IsFirstGetJackpotPool == false && m_IsNeedShowWinnerList == true)
                {
                            m_InGameJPCtrl.OnJackpotClick(0);
                }
            }
            // Set even in the award branch, so later updates skip the first-time steps.
            m_IsFirstGetJackpotPool = true;
        }

        public void PlayExtraGetAnim()
        {
            m_FeatureGrandJP.PlayGetJPAnim();
            m_FreeGrandJP.PlayGetJPAnim();
            m_MainGrandJP.PlayGetJPAnim();
        }

        private void GetPlayerWin(int JPIndex, double Award)
        {
            // Only a grand win, index 0, shows the award effect on the extra items.
            if(JPIndex == 0)
            {
                m_IsPlayerGetAward = true;
                m_FeatureGrandJP.GetJackpotAwardEffect(Award);
                m_FreeGrandJP.GetJackpotAwardEffect(Award);
            }
            // Hides every board except the winner's; with JPIndex 2, boards 0, 1 and 3 are hidden.
            for(int LoopIndex = 0; LoopIndex < 4; LoopIndex++)
			{
                if(JPIndex != LoopIndex)
				{
                    m_InGameJPCtrl.HideJackpotPoolBaord(LoopIndex);
                }
            }
        }

        private void GetPlayerWinButCountUp(int JPIndex, double Award, float CountTime = -1f)
        {
            if(JPIndex == 0)
            {
                m_IsPlayerGetAward = true;
                // A negative CountTime falls back to a 60 s count.
                if(CountTime >= 0)
                {
                    m_FeatureGrandJP.SetCounterTime(CountTime);
                    m_FreeGrandJP.SetCounterTime(CountTime);
                }
                else
                {
                    m_FeatureGrandJP.SetCounterTime(60f);
                    m_FreeGrandJP.SetCounterTime(60f);
                }
                m_FeatureGrandJP.SetAward(Award, true);
                m_FreeGrandJP.SetAward(Award, true);
            }
        }

        private void OnGetStartGameExtraData(System.EventArgs Args)
		{
			SlotGameEx.StartGameExArgs StartGameArg = Args as SlotGameEx.StartGameExArgs;
			if(StartGameArg.GameStatusData.SGState == SlotGameEx.SpecialGameState.NO_SG)
			{
                m_IsNeedShowWinnerList = true;
                // Opens the winner list here only if a pool update has already arrived.
                if(m_IsFirstGetJackpotPool == true)
				{
                    m_InGameJPCtrl.OnJackpotClick(0);
                }
			}
		}

        private void OnGetJPValue(JSON JsonData)
        {
            StartCoroutine(DoParseGetJPValue(JsonData));
        }	
        
        private void OnGetPlayerWin(int JPIndex, double Award)
		{
            GetPlayerWin(JPIndex, Award);
		}

        private void OnGetPlayerWinAndCountUp(int JPIndex, double Award, float CountTime)
		{
            GetPlayerWinButCountUp(JPIndex, Award, CountTime);
		}

		private void OnJackpotPoolRecounter()
		{
            m_IsPlayerGetAward = false;
			m_FeatureGrandJP.HideJackpotAwardEffect();
            m_FreeGrandJP.HideJackpotAwardEffect();
            // Recomputes the golden level, which shows again the jackpot boards that the level
            // allows.
            G82_GameManager.MonoRef.GoldSymbolCtrl.ReCheckBetAndJackpot();
        }

        private void OnEnableJPPoolObj(int Index)
        {
            if(Index == 0)
            {
                m_FeatureGrandJP.SetEnable();
                m_FreeGrandJP.SetEnable();
            }
        }

        private void OnDisableJPPoolObj(int Index)
        {
            if(Index == 0)
            {
                m_FeatureGrandJP.SetDisable();
                m_FreeGrandJP.SetDisable();
            }
        }
        #endregion function
    }
}
