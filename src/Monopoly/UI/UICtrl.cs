/*
 * Runs the main panel of the dice-rolling board event. It passes award and dice-fragment data to
 * their child controllers, keeps the round count and fragment count that other code reads back,
 * and switches the roll button between its visual states. The two UITesting_ methods parse JSON
 * into AwardInfo or FragmentInfo and then take the same InitAward and InitFragment paths as the
 * normal flow. InitEventCDTimer wires the event countdown so that, when it runs out,
 * OnEventTimeUpCallBack locks the roll button through SetRollButton.
 */
using UnityEngine;

namespace Monopoly.UI
{
    /// <summary>
    /// UICtrl: 大富翁UI控制器
    /// </summary>
    public class UICtrl : MonoBehaviour
    {
        /// <summary>
        /// 初始奖励1
        /// </summary>
        public AwardCtrl m_AwardCtrl;

        /// <summary>
        /// 骰子碎片
        /// </summary>
        public DiceFragment m_DiceFragment;

        /// <summary>
        /// 掷骰子按钮
        /// </summary>
        public UIButton m_RollButton;

        /// <summary>
        /// 活动倒计时
        /// </summary>
        public CountDownTimer m_EventCountDownTimer;

        /// <summary>
        /// 掷骰子按钮背景
        /// </summary>
        public UISprite m_ButtonBG;

        /// <summary>
        /// 掷骰子标记
        /// </summary>
        public GameObject m_RollTip;

        /// <summary>
        /// 暂停掷骰子标记
        /// </summary>
        public GameObject m_StopRollingTip;

        /// <summary>
        /// 当前剩余碎片
        /// </summary>
        private double m_dCurrentDiceFragmemt;

        /// <summary>
        /// 掷骰子长按按钮
        /// </summary>
        public LongPressBtnWithHint m_LongPressButton;

        /// <summary>
        /// 枚举类型： 掷骰子按钮状态
        /// </summary>
        public enum RollButtonType
        {
            /// <summary>
            /// SetRollButton sets up the on-screen look of each of these states.
            /// </summary>
            Idle = 0,
            CannotRoll,
            Rolling,
            AutoRolling
        }
        
        /// <summary>
        /// 当前回合数
        /// </summary>
        private int m_iCurrentPassTime = -1;

        /// <summary>
        /// 当前回合数
        /// </summary>
        public int CurrentPassTime { 
            // Stays -1 until InitAward stores the finished-round count. The setter changes only
            // this number and leaves the award display as it is.
            get {
                return m_iCurrentPassTime;
            }
            set {
                m_iCurrentPassTime = value;
            }
        }

        /// <summary>
        /// 当前剩余碎片
        /// </summary>
        public double CurrentDiceFragment
        {
            // Holds the count from the last InitFragment call that found m_DiceFragment assigned,
            // and stays 0 before any such call.
            get { return m_dCurrentDiceFragmemt; }
        }


        /// <summary>
        /// 初始化奖励 for UI_Test
        /// </summary>
        /// <param name="_data"></param>
        public void UITesting_InitAward(JSON _data)
        {
            // Both infos are parsed with the PASS_START task type. The current and future round
            // rewards come from separate sub-objects of the payload, and finish_rounds becomes the
            // pass count.
            AwardInfo passStartAwardInfo1 = new AwardInfo();          
            AwardInfo passStartAwardInfo2 = new AwardInfo();

            passStartAwardInfo1.JsonToPassStartAwardInfoParser(_data.ToJSON("current_round_reward"), AwardInfo.TaskType.PASS_START);
            passStartAwardInfo2.JsonToPassStartAwardInfoParser(_data.ToJSON("future_round_reward"), AwardInfo.TaskType.PASS_START);
            InitAward(passStartAwardInfo1, passStartAwardInfo2, _data.ToInt("finish_rounds"));
        }

        /// <summary>
        /// 初始化碎片信息UI for UI_Test
        /// </summary>
        /// <param name="_data"></param>
        public void UITesting_InitFragment(JSON _data)
        {
            // The whole payload goes to the parser, not a sub-object of it.
            FragmentInfo fragmentInfo = new FragmentInfo();
            fragmentInfo.JsonToPassStartFragmentInfoParser(_data);
            InitFragment(fragmentInfo);
        }

        /// <summary>
        /// 初始化某些组件
        /// </summary>
        private void Awake()
        {
            // Needs m_RollButton to be assigned and to carry a LongPressBtnWithHint. Any value set
            // on m_LongPressButton in the Inspector is replaced here.
            m_LongPressButton = m_RollButton.GetComponent<LongPressBtnWithHint>();
        }

        /// <summary>
        /// 初始化奖励
        /// </summary>
        /// <param name="_passStartAwardInfo1"></param>
        public void InitAward(AwardInfo _passStartAwardInfo1, AwardInfo _passStartAwardInfo2, int _passTimes)
        {
            // The round count is stored before the null check, so CurrentPassTime changes even
            // when the award controller is missing and only the error is logged.
            m_iCurrentPassTime = _passTimes;
            if (m_AwardCtrl != null)
                m_AwardCtrl.InitAward(_passStartAwardInfo1, _passStartAwardInfo2, _passTimes);
            else
                Debug.LogError("[Monopoly] m_PassStartAwardCtrl is null");
        }

        /// <summary>
        /// 初始化碎片信息UI
        /// </summary>
        /// <param name="_fragmentInfo"></param>
        public void InitFragment(FragmentInfo _fragmentInfo)
        {
            if (m_DiceFragment != null)
            {
                // Unlike InitAward, the stored count changes only when the fragment widget exists.
                // A missing widget leaves CurrentDiceFragment at its old value.
                m_dCurrentDiceFragmemt = _fragmentInfo.fragmentCount;
                m_DiceFragment.Init(_fragmentInfo);
            }
            else
                Debug.LogError("[Monopoly] m_DiceFragment is null");
        }

        /// <summary>
        /// 初始化大富翁活动倒计时
        /// </summary>
        /// <param name="_CDtime"></param>
        public void InitEventCDTimer(double _CDtime)
        {
            // With no timer assigned, nothing is scheduled, and the roll button is never locked by
            // the event ending.
            if (m_EventCountDownTimer != null) {
                m_EventCountDownTimer.SetCountDownTime(_CDtime, OnEventTimeUpCallBack);
                m_EventCountDownTimer.StartCounting();
            } 
        }

        /// <summary>
        /// 大富翁活动时间结束回调
        /// </summary>
        private void OnEventTimeUpCallBack()
        {
            // Locking goes through SetRollButton, so the collider, grey background and tips change
            // together.
            this.SetRollButton(RollButtonType.CannotRoll);
        }

        /// <summary>
        /// 设置掷骰子按钮
        /// </summary>
        /// <param name="_type"></param>
        public void SetRollButton(RollButtonType _type)
        {
            // Only Idle turns the collider back on. CannotRoll and Rolling look identical and both
            // disable it. AutoRolling is the only state that hides the roll tip and shows the stop
            // tip.
            switch(_type)
            {
                case RollButtonType.Idle:
                    m_RollButton.GetComponent<BoxCollider>().enabled = true;
                    m_ButtonBG.color = Color.white;
                    m_RollTip.SetActive(true);
                    m_StopRollingTip.SetActive(false);
                    break;

                case RollButtonType.CannotRoll:
                    m_RollButton.GetComponent<BoxCollider>().enabled = false;
                    m_ButtonBG.color = Color.gray;
                    m_RollTip.SetActive(true);
                    m_StopRollingTip.SetActive(false);
                    break;

                case RollButtonType.Rolling:
                    m_RollButton.GetComponent<BoxCollider>().enabled = false;
                    m_ButtonBG.color = Color.gray;
                    m_RollTip.SetActive(true);
                    m_StopRollingTip.SetActive(false);
                    break;

                case RollButtonType.AutoRolling:
                    // AutoRolling does not touch the collider, so the button keeps whatever
                    // clickability the previous state set.
                    m_ButtonBG.color = Color.gray;
                    m_RollTip.SetActive(false);
                    m_StopRollingTip.SetActive(true);
                    break;

            }
        }
    }

}
