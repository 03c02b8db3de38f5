/*
 * Base for turning the server's game JSON into typed arguments and for sending game commands. Init
 * subscribes AnalysisStartGame and AnalysisGameProcess to GenericGDK events, and OnDestroy removes
 * them. Subclasses implement AnalysisGameProcess, and the protected helpers convert nested JSON
 * lists into jagged short or int arrays.
 */
using System;
using System.Collections;
using UnityEngine;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public abstract class GG_ProtocolProcessorBase : MonoBehaviour
    {
        public Action<StartGameArgs> Event_StartGameBack;
        public Action<GameProcessArgs> Event_GameProcessBack;

        protected StartGameArgs m_StartGameArgs;
        protected JSON m_GameProcessCmd;

        public abstract void AnalysisGameProcess(JSON _gameProcess);

        public virtual void Init()
        {
            GenericGDK.Instance.Event_SetStartGameJson += AnalysisStartGame;
            GenericGDK.Instance.Event_GameProcessJsonBack += AnalysisGameProcess;
        }

        public virtual void AnalysisStartGame(JSON _startGame)
        {
            // A fresh StartGameArgs is built on each call because the field is set to null after
            // the event fires. A subclass that fills m_StartGameArgs before calling this base
            // method has its own object sent instead.
            if (m_StartGameArgs == null)
            {
                m_StartGameArgs = new StartGameArgs();
            }

            if (Event_StartGameBack != null && m_StartGameArgs != null)
            {
                Event_StartGameBack(m_StartGameArgs);
            }

            m_StartGameArgs = null;
        }

        public virtual bool SendGameProcess(SendGPCmdArgs _Args)
        {
            bool _Sendresult = false;
            if (m_GameProcessCmd == null)
            {
                m_GameProcessCmd = new JSON();
            }

            // Only command_name is written, from the command type's name. The JSON is rebuilt on
            // each call and dropped after sending. The method returns false when no sender is
            // attached, and otherwise returns what the sender reports.
            m_GameProcessCmd["command_name"] = _Args.CmdType.ToString();

            if (GenericGDK.Instance.Event_SendGameProcessCmd != null)
            {
                _Sendresult = GenericGDK.Instance.Event_SendGameProcessCmd(m_GameProcessCmd);
            }

            m_GameProcessCmd = null;
            return _Sendresult;
        }

        private void OnDestroy()
        {
            GenericGDK.Instance.Event_SetStartGameJson -= AnalysisStartGame;
            GenericGDK.Instance.Event_GameProcessJsonBack -= AnalysisGameProcess;
        }

        protected short[][] Analysis2DAry_DictF(JSON _aryJson)
        {
            // Reads child arrays under the keys "0", "1" and so on, and stops at the first missing
            // key. The result is sized by the total field count, so later slots stay null; for
            // example, keys 0, 1 and 3 give a length-3 array whose index 2 is null.
            short[][] _tempAry = new short[_aryJson.fields.Count][];

            for (int i = 0; _aryJson.fields.ContainsKey(i.ToString()); i++)
            {
                short[] _tempAryChild = _aryJson.ToArray<short>(i.ToString());
                _tempAry[i] = _tempAryChild;
            }

            return _tempAry;
        }

        protected short[][] Analysis2DAry_AryF(object _aryObj)
        {
            if (_aryObj == null)
            {
                return null;
            }

            // Expects a list of lists. Each value goes through Convert.ToInt16, so values outside
            // -32768..32767 throw OverflowException, and a non-list element throws
            // InvalidCastException. Null input returns null.
            IList _aryJson = (IList)_aryObj;
            short[][] _tempAry = new short[_aryJson.Count][];

            for (int i = 0; i < _aryJson.Count; i++)
            {
                IList _aryJsonChild = (IList)_aryJson[i];
                short[] _tempAryChild = new short[_aryJsonChild.Count];
                for (int j = 0; j < _aryJsonChild.Count; j++)
                {
                    _tempAryChild[j] = Convert.ToInt16(_aryJsonChild[j]);
                }
                _tempAry[i] = _tempAryChild;
            }

            return _tempAry;
        }

        protected int[][] Analysis2DAry_AryF_Int(object _aryObj)
        {
            if (_aryObj == null)
            {
                return null;
            }

            // Same steps as Analysis2DAry_AryF, but it builds int arrays.
            IList _aryJson = (IList)_aryObj;
            int[][] _tempAry = new int[_aryJson.Count][];

            for (int i = 0; i < _aryJson.Count; i++)
            {
                IList _aryJsonChild = (IList)_aryJson[i];
                int[] _tempAryChild = new int[_aryJsonChild.Count];
                for (int j = 0; j < _aryJsonChild.Count; j++)
                {
                    // Values go through Convert.ToInt32, so anything outside the int range
                    // throws.
                    _tempAryChild[j] = Convert.ToInt32(_aryJsonChild[j]);
                }
                _tempAry[i] = _tempAryChild;
            }

            return _tempAry;
        }
    }
}
