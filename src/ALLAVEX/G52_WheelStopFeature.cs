/*
 * Drives the FG overlay objects (G52_FGSymbolAnima) placed over scatter positions. A spin request
 * hides every overlay. Initial symbol ids show overlays on scatters unless a free game is being
 * recovered. Each symbol stop chooses between a flicker and a delayed normal display, recording
 * each flickering index in m_FGSymbolIndexList. When all wheels stop on a non-scatter result, the
 * recorded overlays are revealed and the list is cleared. The recorded count also drives
 * HaveOpportunityToFreeGame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// 轉輪轉停要做的事
    /// </summary>
    public class G52_WheelStopFeature : MonoBehaviour
    {
        /// <summary>
        /// Three visible rows per wheel, so the overlay index is wheel * 3 + row.
        /// </summary>
        private const int c_iSymbolColAmount = 3;

        [SerializeField]
        private GameObject m_SpecialSymbolRoot;
        [SerializeField]
        private WheelController_Grid m_WheelControl;
        [SerializeField]
        private MainGameHostPlus_Grid m_MainGameHost;
        [SerializeField]
        private AwardDisplayControl m_AwardCtrl;
        [SerializeField]
        private G52_FGSymbolAnima[] m_FGAnima;

        private GameData gameData = GameData.Instance;
        /// <summary>
        /// Indices of overlays set flickering this spin; its Count is the number of scatters
        /// already landed.
        /// </summary>
        private List<int> m_FGSymbolIndexList = new List<int>();

        void Start()
        {
            // Replaces the serialized array with every overlay under the root, inactive ones
            // included. Hierarchy order must match the wheel * 3 + row layout.
            m_FGAnima = m_SpecialSymbolRoot.GetComponentsInChildren<G52_FGSymbolAnima>(true);
            m_MainGameHost.Event_SpinRequest += HideAllFGSymbol;
            m_MainGameHost.Event_InitSymbolId += InitToShowRemoveMaskFGSymbol;
            m_AwardCtrl.Event_ShowScatterAward += ResetFGSymbolAnima;
            m_WheelControl.Event_StopAllWheel += StopAllWheel;

            if (m_WheelControl != null)
            {
                for (int i = 0, max = m_WheelControl.TOTAL_REEL_AMOUNT; i < max; ++i)
                {
                    // Every wheel reports each symbol stop to OnWheelStop.
                    m_WheelControl.Wheels[i].Event_PlaySymbolStop += OnWheelStop;
                }
            }
        }

        private void OnDestroy()
        {
            m_MainGameHost.Event_SpinRequest -= HideAllFGSymbol;
            m_MainGameHost.Event_InitSymbolId -= InitToShowRemoveMaskFGSymbol;
            m_AwardCtrl.Event_ShowScatterAward -= ResetFGSymbolAnima;
            m_WheelControl.Event_StopAllWheel -= StopAllWheel;

            if (m_WheelControl != null)
            {
                for (int i = 0, max = m_WheelControl.TOTAL_REEL_AMOUNT; i < max; ++i)
                {
                    m_WheelControl.Wheels[i].Event_PlaySymbolStop -= OnWheelStop;
                }
            }
        }
        
        private void InitToShowRemoveMaskFGSymbol(int[] _reelResultAry)
        {
            // During free-game recovery, the initial result does not show overlays.
            if (m_MainGameHost.IsFreeGameRecover)
            {
                return;
            }

            for (int i = 0; i < _reelResultAry.Length; i++)
            {
                if (SlotGame.SlotGameData.GetSymbolType(_reelResultAry[i]) == Symbol.Types.Scatter)
                {
                    // Result indices run in the opposite row order within each group of three. For
                    // example, 0 maps to 2, 1 maps to 1, 4 maps to 4 and 5 maps to 3.
                    int iIndex = ContrarySymbolIndex(i);
                    m_FGAnima[iIndex].SetFGNormalSymbolSprite();
                    m_FGAnima[iIndex].ShowSprite();
                }
            }
        }

        private void OnWheelStop(int _WheelIndex, int _SymbolIndex, Symbol _SymbolInfo)
        {
            // Visible rows arrive as symbol indices 1 to 3, so row 1 has offset 0. Wheel 2, symbol
            // 3 gives 2 * 3 + 2 = 8.
            int iIndex = _WheelIndex * c_iSymbolColAmount + (_SymbolIndex - 1);

            // When stopping on time in normal play mode, a scatter flickers only if the wheel
            // controller reports IsPreWin.
            if (m_MainGameHost.IsStopOnTime && m_MainGameHost.NowPlayMode == MainGameHostPlus_Grid.PlayMode.NormalPlayMode)
            {
                if (_SymbolInfo.Info.Type == Symbol.Types.Scatter)
                {
                    if (m_WheelControl.IsPreWin)
                    {
                        m_FGSymbolIndexList.Add(iIndex);
                        m_FGAnima[iIndex].PlayFGSymbolFlickerAnima();
                    }
                    else
                    {
                        m_FGAnima[iIndex].DelayShowFGNormalSymbol();
                    }
                }
            }
            else
            {
                if (_SymbolInfo.Info.Type == Symbol.Types.Scatter)
                {
                    // Otherwise, a scatter always flickers during free spins. In the base game it
                    // flickers only while three scatters are still reachable; the current scatter
                    // has not yet been counted.
                    if ((gameData.FreeSpinTimes == 0 && HaveOpportunityToFreeGame(_WheelIndex, 3)) ||
                         gameData.FreeSpinTimes > 0)
                    {
                        m_FGSymbolIndexList.Add(iIndex);
                        m_FGAnima[iIndex].PlayFGSymbolFlickerAnima();
                    }
                    else
                    {
                        m_FGAnima[iIndex].DelayShowFGNormalSymbol();
                    }
                }

                // On each wheel's top visible row in the base game, once four scatters are out of
                // reach, the overlays recorded so far are revealed at once.
                if (_SymbolIndex == 1 &&
                    gameData.FreeSpinTimes == 0 &&
                    !HaveOpportunityToFreeGame(_WheelIndex, 4))
                {
                    ShowAllFGSymbolToRemoveMask();
                }
            }
        }

        private void ShowAllFGSymbolToRemoveMask()
        {
            for (int i = 0; i < m_FGSymbolIndexList.Count; i++)
            {
                // An overlay is revealed if it is not already waiting on its delayed show, or
                // whenever the host stops on time.
                if (!m_FGAnima[m_FGSymbolIndexList[i]].m_bDelayReadyToShow ||
                    m_MainGameHost.IsStopOnTime)
                {
                    m_FGAnima[m_FGSymbolIndexList[i]].SetFGNormalSymbolSprite();
                    m_FGAnima[m_FGSymbolIndexList[i]].ShowSprite();
                }
            }
        }

        private void HideAllFGSymbol()
        {
            for (int i = 0; i < m_FGAnima.Length; i++)
            {
                m_FGAnima[i].StopSymbolAnima();
                m_FGAnima[i].HideSprite();
            }
        }

        private void ResetFGSymbolAnima()
        {
            // The lost sprite is applied only when the result is a scatter win.
            if (!m_MainGameHost.IsScatter)
            {
                return;
            }

            for (int i = 0; i < m_FGAnima.Length; i++)
            {
                m_FGAnima[i].SetWinAnimaLostSprite();
            }
        }

        private void StopAllWheel()
        {
            // On a scatter result, the list is cleared without revealing anything, leaving the
            // overlays for the award display.
            if (m_MainGameHost.IsScatter)
            {
                m_FGSymbolIndexList.Clear();
                return;
            }

            ShowAllFGSymbolToRemoveMask();

            m_FGSymbolIndexList.Clear();

            for (int i = 0; i < m_FGAnima.Length; i++)
            {
                m_FGAnima[i].SetFGNormalSymbolSprite();
            }
        }

        /// <summary>
        /// Only wheels 3 and 4 can rule out a count. With a need of 3, wheel 4 requires 2 recorded
        /// scatters and wheel 3 requires 1; with a need of 4, they require 3 and 2. Wheels 0 to 2
        /// always return true.
        /// </summary>
        private bool HaveOpportunityToFreeGame(int _WheelIndex, int _NeedAmount)
        {
            if (_WheelIndex == 4 &&
                m_FGSymbolIndexList.Count < _NeedAmount - 1)
            {
                return false;
            }

            if (_WheelIndex == 3 &&
                m_FGSymbolIndexList.Count < _NeedAmount - 2)
            {
                return false;
            }

            return true;
        }

        private static int ContrarySymbolIndex(int _iSymbolIndex)
        {
            // Keeps the group of three and mirrors the row within it: index 7 is row 1 of group 2,
            // giving 2 - 1 + 6 = 7, while index 6 gives 8.
            int iResult = (c_iSymbolColAmount - 1) - (_iSymbolIndex % c_iSymbolColAmount) + (_iSymbolIndex / c_iSymbolColAmount) * c_iSymbolColAmount;
            return iResult;
        }
    }
}
