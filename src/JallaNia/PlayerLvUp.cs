/*
 * Tracks the player's level and, once a scene-loaded event has fired, has the lobby logic send a
 * level-up command every 30 seconds from Update. LevelUp takes the new level and reward, records
 * the old and new levels and the last entry of the bet list, then asks the player system to
 * refresh coins and waits for that refresh callback. The callback reads the last bet again as the
 * current bet and raises OnPlayerLevelUpEvent with the assembled data, so listeners can compare
 * the values before and after. One static Instance is exposed to other components.
 */
using ValriZo;
using UnityEngine;
using System;

// 玩家升級模塊
namespace JallaNia
{
    public class PlayerLvUp : MonoBehaviour
    {
        #region 變數宣告
        /// <summary>
        /// Set by the first Awake; any later instance only logs an error and leaves Instance
        /// pointing at the first.
        /// </summary>
        public static PlayerLvUp Instance;

        private const float DelayTime = 30f; //计时间隔
        /// <summary>
        /// Seconds left until the next level-up command; starts at DelayTime and is reset to it
        /// each time it reaches zero.
        /// </summary>
        private float m_CoolDownTime;

        private PlayerUpData m_PlayerUpData;  // 玩家升級結構

        public Action<PlayerUpData> OnPlayerLevelUpEvent; // 玩家升級事件

        /// <summary>
        /// Stays false until OnStartCheckPlayerLevel runs, so Update sends nothing before a scene
        /// load is reported; if SceneLoading.instance was null during Awake, nothing sets it.
        /// </summary>
        private bool isEnter = false;
        public int m_PlayerLv;
        #endregion 變數宣告

        #region 生命週期
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogError("PlayerLvUp has more than one file");
            }

            m_CoolDownTime = DelayTime;
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.OnSceneLoadedEvent += OnStartCheckPlayerLevel;
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            // Drops the coin-refresh handler in case LevelUp subscribed it and the callback has
            // not arrived yet.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;

            // 释放訂閱
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.OnSceneLoadedEvent -= OnStartCheckPlayerLevel;
            }
        }

        void Update()
        {
            if (GameLogic_Lobby.Instance == null)
            {
                return;
            }

            if (!isEnter)
            {
                return;
            }

            this.m_CoolDownTime -= Time.deltaTime;

            if (m_CoolDownTime <= 0)
            {
                // Resets to the full interval instead of carrying over the overshoot, so each gap
                // between commands is at least 30 seconds of frames.
                m_CoolDownTime = DelayTime;

                GameLogic_Lobby.Instance.SendLevelUpCmd();
            }
        }

        #endregion 生命週期

        #region 自訂方法
        /// <summary>
        /// 升級訊息結構
        /// </summary>
        /// <param name="gamelv"></param>
        /// <param name="reward"></param>
        /// <param name="specialbonus"></param>
        public void LevelUp(int gamelv, double reward, int specialbonus)
        {
            m_PlayerUpData = new PlayerUpData();
            // Takes the last element of BetList as the bet before the change; an empty list would
            // make the index -1.
            m_PlayerUpData.OriginalBet = GameClient.Instance.getGameSystem().GameInfo().BetList[GameClient.Instance.getGameSystem().GameInfo().BetList.Count - 1];
            m_PlayerUpData.Reward = reward;
            m_PlayerUpData.SpecialBonus = specialbonus;
            m_PlayerUpData.CurrentLevel = gamelv;
            // m_PlayerLv still holds the previous level here and is overwritten on the next line.
            m_PlayerUpData.OriginalLevel = m_PlayerLv;
            m_PlayerLv = gamelv;

            // 同步金幣之後進行籌碼獲取
            GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
            // The handler is attached before the refresh request, so the callback is caught even
            // if the refresh reports back at once.
            GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.PlayerLvUp, reward, 0, string.Empty, 0);
        }

        /// <summary>
        /// 更新金幣事件
        /// </summary>
        /// <param name="coin"></param>
        private void onReflashCoinCB(double coin, double gem, int viplv)
        {
            // Unsubscribing first makes the handler one-shot per LevelUp call.
            GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
            
            // Read after the coin refresh, so any change to the bet list since LevelUp shows as a
            // difference between OriginalBet and CurrentBet.
            m_PlayerUpData.CurrentBet = GameClient.Instance.getGameSystem().GameInfo().BetList[GameClient.Instance.getGameSystem().GameInfo().BetList.Count - 1];

            // With no subscribers the data is built but not delivered.
            if (OnPlayerLevelUpEvent != null)
            {
                OnPlayerLevelUpEvent(m_PlayerUpData);
            }
        }

        private void OnStartCheckPlayerLevel()
        {
            isEnter = true;
        }
        #endregion 自訂方法
    }
}
