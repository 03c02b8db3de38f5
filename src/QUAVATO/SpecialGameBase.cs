using System;
using QUAVATO.SlotGameEx;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// One special game (free, fever, respin, jackpot ... game) under the SpecialGameAgent.
    /// The agent calls EnterSpecialGameOpening or Recovery, then DoProcess / DoAfterShowAward in a
    /// loop; the game answers each step through the Finish... methods, sends its NEXT_FEVER_EX
    /// commands with SendFeverCommand and gets the replies in GetRequest.
    /// </summary>
    public abstract class SpecialGameBase : MonoBehaviour
    {
        //server的sg_id
        public int SpecialGameID;
        //進入時機
        public SpecialGameEnterTiming EnterTiming = SpecialGameEnterTiming.AfterShowAward;
        //進入前是否需要中獎警示
        public bool IsNeedAlarm = true;
        //是否需要按開始鈕才進入
        public bool IsClickStartButtonToEnterGame = true;

        //是否正在執行
        [NonSerialized]
        public bool IsExecuting;

        //下一步由agent執行的process
        [NonSerialized]
        public SpecialGameAgent.SGProcessStatus NowFeverProcessStatus = SpecialGameAgent.SGProcessStatus.None;

        private SpecialGameAgent m_Agent;

        public void SetAgent(SpecialGameAgent Agent)
        {
            m_Agent = Agent;
        }

        public abstract void EnterSpecialGameOpening(JSON JsonData);
        public abstract void Recovery(JSON JsonData);
        public abstract void DoProcess();
        public virtual void GetRequest(JSON JsonData)
        {
        }
        public abstract void DoAfterShowAward();

        //中獎警示時，準備進入特殊遊戲
        public virtual void PrepareEnterSpecialGameWhenAlarm()
        {
        }

        protected virtual void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            if (SlotGDK.Instance.Event_SetFreeGameBarSpinTimes != null)
                SlotGDK.Instance.Event_SetFreeGameBarSpinTimes(CurrentTimes, TotalTimes);
        }

        //送出NEXT_FEVER_EX
        protected void SendFeverCommand(JSON Data = null)
        {
            if (SlotGDK.Instance.SendNextFeverCmd != null)
                SlotGDK.Instance.SendNextFeverCmd(SpecialGameID, Data);
        }

        protected void FinishEnterGameOpening()
        {
            m_Agent.OnFinishEnterGameOpening(this);
        }

        protected void FinishRecovery()
        {
            m_Agent.OnFinishRecovery(this);
        }

        protected void FinishedToShowAward()
        {
            m_Agent.OnFinishedToShowAward(this);
        }

        protected void FinishedDoAfterProcess()
        {
            m_Agent.OnFinishedDoAfterProcess(this);
        }

        protected void FinishSpecialGame()
        {
            m_Agent.OnFinishSpecialGame(this);
        }
    }
}
