using System.Collections.Generic;

namespace BeginnersGuide
{
    /// <summary>
    /// One guide (LobbyIntro, MachineIntro, ...): its steps, the first one, and the local flag saved
    /// once it has run to its end. Runs one step at a time: a step's action decides whether the guide
    /// goes on at once (TRIGGER_NEXT), waits for a Transit from the game, or ends.
    /// </summary>
    [System.Serializable]
    public class BGuideCollectionController
    {
        public string m_sName = string.Empty;
        public IBGuideStep m_StartStep;
        public List<IBGuideStep> m_StepList = new List<IBGuideStep>();
        public SaveType m_DoneSaveType;

        private IBGuideStep m_CurrentStep;
        private BeginnersGuideController m_Owner;

        public IBGuideStep CurrentStep { get { return m_CurrentStep; } }
        public bool IsRunning { get { return m_CurrentStep != null; } }
        public bool IsDone { get { return Local.GetInt(m_DoneSaveType) == 1; } }

        public void Start(BeginnersGuideController _owner)
        {
            m_Owner = _owner;
            Enter(m_StartStep, null);
        }

        /// <summary>
        /// Ends the current step with the given condition and goes to the step it names. A step name
        /// that is not the current step's is ignored (an empty name matches any step).
        /// </summary>
        public void Transit(string _sStepName = "", int _iCondition = -1, JSON _data = null)
        {
            if (m_CurrentStep == null || (!string.IsNullOrEmpty(_sStepName) && m_CurrentStep.m_Name != _sStepName))
            {
                return;
            }
            IBGuideStep step = m_CurrentStep;
            step.Transit(_iCondition);
            if (m_CurrentStep != step)
            {
                return;
            }
            if (step.m_TransitionNextState == null)
            {
                Terminate();
                return;
            }
            Enter(step.m_TransitionNextState, _data);
        }

        public void JumpToState(string _sStepName)
        {
            IBGuideStep step = m_StepList.Find(s => s != null && s.m_Name == _sStepName);
            if (step == null)
            {
                Terminate();
                return;
            }
            Enter(step, null);
        }

        /// <summary>Ends the guide: saved as done, and the controller is told.</summary>
        public void Terminate()
        {
            if (m_CurrentStep == null)
            {
                return;
            }
            m_CurrentStep = null;
            Local.SetInt(m_DoneSaveType, 1);
            if (m_Owner != null)
            {
                m_Owner.OnCollectionTerminated(this);
            }
        }

        /// <summary>Stops without saving (relogin).</summary>
        public void Stop()
        {
            m_CurrentStep = null;
        }

        /// <summary>Runs the current step again (its scene has come up).</summary>
        public void Retry()
        {
            if (m_CurrentStep != null)
            {
                Run(m_CurrentStep, null);
            }
        }

        private void Enter(IBGuideStep _step, JSON _data)
        {
            m_CurrentStep = _step;
            if (_step == null)
            {
                Terminate();
                return;
            }
            _step.Initial(this);
            Run(_step, _data);
        }

        private void Run(IBGuideStep _step, JSON _data)
        {
            switch (_step.Action(_data))
            {
                case ActionReturnCode.TRIGGER_NEXT:
                    if (m_CurrentStep == _step)
                    {
                        Transit();
                    }
                    break;
                case ActionReturnCode.CONDITION_CHECK_FAILED_AND_TERMINATE:
                case ActionReturnCode.TERMINATE:
                    Terminate();
                    break;
            }
        }
    }
}
