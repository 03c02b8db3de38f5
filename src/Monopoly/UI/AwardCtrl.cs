/*
 * Owns the pass-start counter label and the two award panels for the current and future round.
 * InitAward fills the counter and both panels at once. UpdatePassStartTimes changes only the
 * counter and replays its scale pulse.
 */
using Items;
using UnityEngine;

namespace Monopoly.UI
{
    public class AwardCtrl : MonoBehaviour
    {
        public UILabel m_PassStartTimesLabel;
        public TweenScale m_PassStartTimesTS;

        public Award m_PassStartAward1;
        public Award m_PassStartAward2;

        private string m_FinishRoundStr = string.Empty;


        public void UITesting_InitAward(JSON _data)
        {
            AwardInfo _PassStartAward1 = new AwardInfo();
            AwardInfo _PassStartAward2 = new AwardInfo();

            // Both awards are parsed as PASS_START from "current_round_reward" and
            // "future_round_reward", with the count taken from "finish_rounds".
            _PassStartAward1.JsonToPassStartAwardInfoParser(_data.ToJSON("current_round_reward"), AwardInfo.TaskType.PASS_START);
            _PassStartAward2.JsonToPassStartAwardInfoParser(_data.ToJSON("future_round_reward"), AwardInfo.TaskType.PASS_START);

            InitAward(_PassStartAward1, _PassStartAward2, _data.ToInt("finish_rounds"));
        }

        public void InitAward(AwardInfo _passStartAwardInfo1, AwardInfo _passStartAwardInfo2, int _passTimes)
        {
            MonopolyCtrl.Instance.DebugLog("Initial Pass Start Award");
            m_PassStartTimesLabel.text = _passTimes.ToString();


            m_PassStartAward1.InitPassStartAward(_passStartAwardInfo1);
            m_PassStartAward2.InitPassStartAward(_passStartAwardInfo2);
        }

        public void UpdatePassStartTimes(int _times)
        {
            m_PassStartTimesLabel.text = _times.ToString();
            if (m_PassStartTimesTS != null)
            {
                // Rewinding first lets the pulse play again on every update.
                m_PassStartTimesTS.ResetToBeginning();
                m_PassStartTimesTS.PlayForward();
            }
        }
    }
}
