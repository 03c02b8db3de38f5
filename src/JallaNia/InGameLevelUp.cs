/*
 * Shows a level-up reward panel. SetPlayerLvUpData fills the texts, stores the reward and starts a
 * six-second auto-collect countdown, which Update ticks each frame. Collection happens once,
 * either when OnCollect is called directly or when the countdown reaches zero. It credits the
 * reward, marks the rookie room as finishing and fires the collect animation trigger.
 * CollectAnimationOver then drops coins at the main player's seat and despawns the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class InGameLevelUp : MonoBehaviour
    {
        public Text m_OriginalLevelText; //之前的等級
        public Text m_LevelText;         //等級
        public Text m_RewardText;        //獎勵
        public Text m_CurrentBetText;    //目前投注
        public Text m_OriginalBetText;   //之前投注
        public Text m_SpecialBonusText;  //特殊加成
        public Text m_CoolDownText;       //倒數秒數

        public Animator m_Animator;

        public double m_RewardCoin = 0;

        public GameObject[] m_MaxBetUpShowObj; //因為我們最大投注上限已經升到20萬 之前的分離坐標將會拆開來變數 讓討論出的數值可以有所變更

        /// <summary>
        /// Countdown length in seconds, copied into m_ColdDownTime each time new data is set.
        /// </summary>
        private float m_ColletTime = 6f;
        /// <summary>
        /// True from SetPlayerLvUpData until OnCollect runs. It gates both the countdown in Update
        /// and OnCollect, so each data set credits the reward only once.
        /// </summary>
        private bool isColletFlag = false;
        private float m_ColdDownTime;
        private int m_CoolDownShow;

        private void Update()
        {
            if (isColletFlag)
            {
                m_ColdDownTime -= Time.deltaTime;

                // The shown number is capped at 5 while more than five seconds remain, then
                // truncated: 5.9 seconds shows 5 and 0.4 shows 0.
                if (m_ColdDownTime > 5)
                {
                    m_CoolDownShow = 5;
                }
                else
                {
                    m_CoolDownShow = (int)m_ColdDownTime;
                }

                // OnCollect clears the flag, so Update stops ticking after this frame, but the
                // text below is still written once more, showing 0.
                if (m_ColdDownTime <= 0)
                {
                    OnCollect();
                    m_CoolDownShow = 0;
                }
                m_CoolDownText.text = string.Format(LanguageManager.Instance.GetStaticString("INGAMELV_COOLDOWN"), m_CoolDownShow);
            }
        }

        public void SetPlayerLvUpData(PlayerUpData _data)
        {
            m_LevelText.text = _data.CurrentLevel.ToString(); // 當前等級
            m_OriginalLevelText.text = _data.OriginalLevel.ToString(); // 之前等級
            m_RewardText.text = _data.Reward.ToString("N0"); // 獎勵
            m_CurrentBetText.text = _data.CurrentBet.ToString("N0"); // 當前投注
            m_OriginalBetText.text = _data.OriginalBet.ToString("N0"); // 之前投注
            m_SpecialBonusText.text = _data.SpecialBonus.ToString("N0"); // 特殊加成
            m_RewardCoin = _data.Reward; // 獎勵

            // A changed bet means the maximum bet went up. The extra bet-increase objects are then
            // shown and the current bet text is raised from y -72 to y -61.8.
            bool MaxBetFlag = _data.CurrentBet == _data.OriginalBet ? false : true; //確認能否升級到下個最大投注
            for (int i = 0; i < m_MaxBetUpShowObj.Length; i++)
            {
                m_MaxBetUpShowObj[i].SetActive(MaxBetFlag);
            }

            if (MaxBetFlag)
            {
                m_CurrentBetText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-77.1f, -61.8f);
            }
            else
            {
                m_CurrentBetText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-77.1f, -72f);
            }

            // Restarts the countdown from the full six seconds, even if an earlier one was still
            // running.
            m_ColdDownTime = m_ColletTime;
            isColletFlag = true;
        }

        public void OnCollect()
        {
            // Stops a second credit when the countdown expiry and a direct call both reach this
            // method.
            if (!isColletFlag) return;
            isColletFlag = false;
            ValriZo.GameClient.Instance.getGameSystem().AddMoneyToList(m_RewardCoin);
            ValriZo.GameClient.Instance.getGameSystem().RookieRoomShowFinsih(); //新手場即將退場

            m_Animator.SetTrigger("Celloct");
        }

        public void CollectAnimationOver()
        {  // 給動畫呼叫的方法
            // Drops the m_RewardCoin amount stored by SetPlayerLvUpData at the main player's seat,
            // then hands this panel to EffectDespawn.
            DropItemManager.Instance.DropCoins(1000, m_RewardCoin, 0, ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat(), Vector3.zero, -1, -1, 0, 0);
            SourceManager.Instance.EffectDespawn(gameObject, false);
        }
    }
}
