/*
 * Connects the dung beetle feature to the slot game: it checks the total bet against the server's
 * feature bet, sends Anubis and Horus symbol hits to the beetle as energy and plays the feature
 * when the server triggers it. Trigger flow: PlayFeature stores the result and starts the beetle
 * trigger, the beetle's reel spin event calls DelayShowResult, which stops the reel on the result
 * and then calls Finish. The door closes again on the next bet change after a trigger.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G88_FeatureCtrl : FeatureRemoteEx
    {
        public Action Event_OnOpenedDoor;

        [SerializeField]
        private G88_DungBeetleSystem m_DungBeetleSys;
        [SerializeField]
        private G88_DungBeetleFlyCtrl m_FlyCtrl;
        [SerializeField]
        private UGUI_WheelExWithLongSymbol[] m_WheelAry;
        [SerializeField]
        private float m_fReelStopShowTime = 2.0f;
        [SerializeField]
        private float m_fReelSpinTime = 1.0f;

        /// <summary>
        /// True from PlayFeature until WhenSpinCheckDoor closes the door.
        /// </summary>
        public bool IsTriggered { get { return m_bTriggered; } }

        private double m_dCanFeatureBet = 0;
        private bool m_bTriggered = false;
        private int[] m_CurrentResult;
        private bool m_bEnoughtBet = false;
        /// <summary>
        /// Set during the 2 s wait after a door close so bet changes are ignored until OnBetChange
        /// runs again.
        /// </summary>
        private bool m_bWaitToOpenDoor = false;

        public override void StartFeature()
        {
        }

        public override void PlayEnding()
        {
        }

        /// <summary>
        /// Converts each entry of the feature value into an int as the reel result and starts the
        /// beetle trigger after 1 s.
        /// </summary>
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_bTriggered = true;
            m_Data = DataArg;
            var _data = DataArg.Value as IList;
            m_CurrentResult = new int[_data.Count];
            for (int i = 0; i < m_CurrentResult.Length; ++i)
            {
                m_CurrentResult[i] = Convert.ToInt32(_data[i]);
            }

            DOVirtual.DelayedCall(1.0f, () =>
            {
                m_DungBeetleSys.TriggerFeature();
            });
            return true;
        }

        /// <summary>
        /// 關門檢查
        /// </summary>
        public bool WhenSpinCheckDoor()
        {
            // Closes the door once per trigger, and only while the bet qualifies.
            bool _reel = m_bTriggered && m_bEnoughtBet;
            if (_reel)
            {
                m_bTriggered = false;
                m_DungBeetleSys.CloseReel();
            }
            return _reel;
        }

        public void FGTransToMG()
        {
            m_DungBeetleSys.RecoveryStatus(m_bEnoughtBet);
        }

        public void RegisteredWheelStop(bool _registered)
        {
            if (_registered)
            {
                for (int i = 0; i < m_WheelAry.Length; ++i)
                {
                    m_WheelAry[i].Event_WheelStopped += OnWheelStop;
                }
            }
            else
            {
                for (int i = 0; i < m_WheelAry.Length; ++i)
                {
                    m_WheelAry[i].Event_WheelStopped -= OnWheelStop;
                }
            }
        }

        /// <summary>
        /// Timed from the end of MG_Trigger: the reel spins for m_fReelSpinTime, stops on the
        /// stored result, which stays visible for m_fReelStopShowTime before Finish.
        /// </summary>
        private void DelayShowResult()
        {
            DOVirtual.DelayedCall(m_fReelSpinTime, () =>
            {
                m_DungBeetleSys.StopReel(m_CurrentResult);
                DOVirtual.DelayedCall(m_fReelStopShowTime, () =>
                {
                    Finish();
                });
            });
        }

        /// <summary>
        /// If this change closes the door, the bet check runs again 2 s later. It switches the
        /// beetle only when the bet crosses the feature bet, so repeated changes on one side play
        /// nothing.
        /// </summary>
        private void OnBetChange()
        {
            if (m_bWaitToOpenDoor)
                return;

            if (WhenSpinCheckDoor())
            {
                m_bWaitToOpenDoor = true;
                DOVirtual.DelayedCall(2.0f, () =>
                {
                    m_bWaitToOpenDoor = false;
                    OnBetChange();
                });
                return;
            }
            if (SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dCanFeatureBet && m_bEnoughtBet == false)
            {
                m_bEnoughtBet = true;
                SlotAudioManager.Instance.PlayOnce("beetle_on");
                m_DungBeetleSys.Activate();
            }
            else if (SlotGameEx.SlotGameDataEx.s_dTotalBetValue < m_dCanFeatureBet && m_bEnoughtBet == true)
            {
                m_bEnoughtBet = false;
                SlotAudioManager.Instance.PlayOnce("beetle_off");
                m_DungBeetleSys.Deactivate();
            }
        }

        /// <summary>
        /// Reads the feature bet and fake symbols from the start game data, then runs the bet check
        /// once to set the beetle's first state.
        /// </summary>
        private void OnStartGame(EventArgs _Args)
        {
            var _startArgs = _Args as SlotGameEx.StartGameExArgs;
            m_dCanFeatureBet = _startArgs.ExtraInfo.ToDouble("feature_bet");
            int[] _Fakes = _startArgs.ExtraInfo.ToArray<int>("feature_fake_symbol");
            m_DungBeetleSys.SetReelFakeMulti(_Fakes);
            m_DungBeetleSys.SetTipBet(m_dCanFeatureBet);
            OnBetChange();
        }

        private void OnWheelStop(int _index, UGUI_SymbolEx[] _symbolAry)
        {
            if (m_bEnoughtBet)
            {
                // Only symbol slots 3 to 7 of the stopped wheel are checked; each Anubis or Horus
                // there sends a beetle flying, which adds energy when it arrives.
                for (int i = 3; i < 8; ++i)
                {
                    G88_Define.GodType _sybmol = (G88_Define.GodType)_symbolAry[i].m_SymbolInfo.SymbolID;
                    switch (_sybmol)
                    {
                        case G88_Define.GodType.Anubis:
                        case G88_Define.GodType.Horus:
                            m_FlyCtrl.BeetleFly(i, _sybmol, () =>
                            {
                                m_DungBeetleSys.CollectEnergy();
                            }, true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Registered in Awake, before Start, so the start game request and early wheel stops are
        /// not missed.
        /// </summary>
        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            RegisteredWheelStop(true);
        }

        private void Start()
        {
            SlotGDK.Instance.Event_ClickChangeBet += OnBetChange;
            m_DungBeetleSys.Event_DungBeetleReelSpin += DelayShowResult;
        }

        private void OnDestroy()
        {
            SlotGDK.Instance.Event_ClickChangeBet -= OnBetChange;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            m_DungBeetleSys.Event_DungBeetleReelSpin -= DelayShowResult;
            RegisteredWheelStop(false);
        }
    }
}
