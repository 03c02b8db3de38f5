using System;
using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The reels of a machine of the older framework. It spins them all, and stops them on a
    /// result (each reel's shown rows top to bottom, reel after reel) one after another: after
    /// the least spin time, a gap between reels, and a longer wait, lit and with the prewin
    /// sound, before each reel the server marks as a prewin. A quick stop drops the waits.
    /// It also hands the scene's symbol table to SlotGame.SlotGameData.
    /// </summary>
    public class WheelManager : MonoBehaviour
    {
        [SerializeField] protected global::Wheel[] m_Wheels;
        [SerializeField] private int[] m_SymbolIds = new int[0];
        [SerializeField] private Symbol.Types[] m_SymbolTypes = new Symbol.Types[0];
        [SerializeField] private float m_fMinSpinTime = 0.5f;
        [SerializeField] private float m_fStopGapTime = 0.2f;
        [SerializeField] private float m_fPreWinTime = 1.5f;

        public event Action Event_StopAllWheel;

        private float m_fSpinStartTime;
        private bool m_bQuickStop;

        public global::Wheel[] Wheels { get { return m_Wheels; } }
        public int TOTAL_REEL_AMOUNT { get { return m_Wheels.Length; } }
        public bool IsPreWin { get; private set; }

        protected virtual void Awake()
        {
            if (m_SymbolIds.Length > 0)
            {
                GameData.Instance.sceneData.SymbolIndexTable = m_SymbolIds;
                SlotGame.SlotGameData.SymbolTypes = m_SymbolTypes;
            }
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                m_Wheels[i].WheelIndex = i;
                m_Wheels[i].OnWheelDownEvent += OnWheelDown;
            }
        }

        public bool IsStopSingle(int iWheel)
        {
            return m_Wheels[iWheel].Status == global::Wheel.STATUS.STOP;
        }

        public void SpinAll()
        {
            StopAllCoroutines();
            IsPreWin = false;
            m_bQuickStop = false;
            m_fSpinStartTime = Time.time;
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                m_Wheels[i].Spin();
            }
        }

        public void QuickStop()
        {
            m_bQuickStop = true;
        }

        public void StopAll(int[] Result, int[] PreWin)
        {
            StartCoroutine(StopInTurn(Result, PreWin));
        }

        private IEnumerator StopInTurn(int[] Result, int[] PreWin)
        {
            while (!m_bQuickStop && Time.time - m_fSpinStartTime < m_fMinSpinTime)
            {
                yield return null;
            }
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                bool _preWin = PreWin != null && i < PreWin.Length && PreWin[i] > 0;
                float _wait = _preWin ? m_fPreWinTime : i > 0 ? m_fStopGapTime : 0f;
                if (_preWin && !m_bQuickStop)
                {
                    if (!IsPreWin)
                    {
                        PreWinController.PlayAudio(this);
                    }
                    IsPreWin = true;
                    m_Wheels[i].ShinyNow = true;
                }
                for (float _t = 0f; _t < _wait && !m_bQuickStop; _t += Time.deltaTime)
                {
                    yield return null;
                }
                StopSingle(i, Result, SlotGame.GamePlayMode.Normal);
            }
        }

        /// <summary>Stops one reel on its rows of a whole result; the play mode names whose result it is.</summary>
        public void StopSingle(int iWheel, int[] Result, SlotGame.GamePlayMode Mode)
        {
            int _rows = Result.Length / m_Wheels.Length;
            Symbol.Infomation[] _info = new Symbol.Infomation[_rows];
            for (int i = 0; i < _rows; i++)
            {
                _info[i] = SlotGame.SlotGameData.GetSymbolInfo(Result[iWheel * _rows + _rows - 1 - i]);
            }
            m_Wheels[iWheel].Stop(_info, Mode == SlotGame.GamePlayMode.Normal ? SlotGame.StopType.Normal : SlotGame.StopType.FreeGame);
        }

        private void OnWheelDown()
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (m_Wheels[i].Status != global::Wheel.STATUS.STOP)
                {
                    return;
                }
            }
            if (IsPreWin)
            {
                PreWinController.StopAudio(this);
            }
            Event_StopAllWheel?.Invoke();
        }
    }
}
