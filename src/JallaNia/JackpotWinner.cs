/*
 * Runs one seat's jackpot presentation. Set resets the animator and overlays, counts the shown
 * prize up from zero, shakes the main camera and starts the jackpot music. OnGetClick lets the
 * player cut the count short and close the screen. OnDragonBoardFinished stops the music, restores
 * the game's background music and calls ShowCoin, which credits and drops the coins and, after a
 * short delay, raises Event_CollectJackpot and despawns the object. Tweens are tagged by string id
 * so that each later step kills only the ones it owns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia {
    /// <summary>
    /// Jackpot screen for one seat: counts the prize up from zero, shakes
    /// the camera, loops music and hands the coins out once the dragon board ends.
    /// </summary>
    public class JackpotWinner : MonoBehaviour {

        /// <summary>
        /// Raised from OnCoinFlyFinished just before the object is handed back for despawning,
        /// after the coins have been credited and dropped.
        /// </summary>
        public System.Action Event_CollectJackpot;

        [SerializeField]
        private Text m_AwardText;

        [SerializeField]
        private ButtonTool m_GetButtonTool;

        [SerializeField]
        private GameObject m_CoinDownPrticle;

        [SerializeField]
        private GameObject m_BlackImg;

        //===============================Tween 設定==================================
        //Tween 中使用的 Key
        private string m_JpScrollingKey = "JPWinnerTween";
        /// <summary>
        /// Shared by the delayed loop-music start in Set and the delayed IsFinished in OnGetClick,
        /// so the kill in OnDragonBoardFinished cancels both if they are still pending.
        /// </summary>
        private string m_JpDelayKey = "JPWinnerDelayTween";
        private const string m_WaitDelayKey = "WaitDelay";

        //動畫滾動時間
        private float m_CountUpDuration = 2;


        /// <summary>
        /// Found among the children on the first Set and reused afterwards.
        /// </summary>
        private Animator m_Animator;

        //相機震動設定
        private Camera m_MainCamera;

        //位置
        private int m_SeatID;

        //目前顯示的數值
        private double m_JPCoin;

        //獎勵數值
        private double m_TargetWinValue;

        //等動畫播放結束
        private const float m_WaitForAnimationFishied = 2;

        //第一階段 Tween 是否結束 (0 -> m_TargetWinValue)
        private bool m_IsFirstCountUpFinished = false;

        /// <summary>
        /// 設置數值的地方，要調整原先動畫需修改這個功能
        /// </summary>
        /// <param name="WinValue"></param>
        /// <param name="Seat"></param>
        public void Set(double WinValue, int Seat) {
            if (m_Animator == null) {
                m_Animator = gameObject.GetComponentInChildren<Animator>();
            }
            // IsCountFinished is cleared here and set true when the second count-up ends; IsFinished
            // false keeps the screen open until the collect button is pressed.
            m_Animator.SetBool("IsFinished", false);
            m_Animator.SetBool("IsCountFinished", false);

            m_GetButtonTool.SetButtonDisable();
            m_CoinDownPrticle.SetActive(true);
            if (m_BlackImg != null) {
                m_BlackImg.SetActive(true);
            }
            m_IsFirstCountUpFinished = false;
            m_SeatID = Seat;
            m_TargetWinValue = WinValue;

            // The text starts at zero, so the count-up tween below rises from zero to WinValue.
            TweenValue(0);
            // The count-up runs in two passes: 0 to WinValue over m_CountUpDuration, then, from
            // OnCountUpComplete, a second tween to the same target that holds the shown value for
            // another pass before IsCountFinished is set.
            ScrollingCoin(WinValue);

            //相機震動
            Vector3 tweenStrength = new Vector3(40, 40, 0);
            if (m_MainCamera == null) {
                m_MainCamera = Camera.main;
            }
            // Shakes for 1.2 s with up to 40 units on X and Y, vibrato 22 and randomness 90, then
            // the completion callback puts the camera back on X and Y.
            m_MainCamera.DOShakePosition(1.2f, tweenStrength, 22, 90, false)
                        .SetEase(Ease.InOutCubic)
                        .OnComplete(m_MainCamera.ResetMainCameraPositionXY);

            //播放開始音效與進入迴圈音效
            AudioManager.Instance.PlaySound("Jackpot_BGM01", false);
            float _Begin = AudioManager.Instance.GetSoundLength("Jackpot_BGM01");
            // The looping clip starts once the one-shot intro has played for its full length; the
            // call is tagged so OnDragonBoardFinished can cancel it.
            DOVirtual.DelayedCall(_Begin, () => {
                AudioManager.Instance.PlaySound("Jackpot_BGM02", true);
            }).SetId(m_JpDelayKey);
        }

        //按下領取時
        public void OnGetClick() {
            bool isFishing = false;
            // Only while a count-up tween is live: completing it and writing the target directly
            // makes the text jump to the full prize at once.
            if (DOTween.IsTweening(m_JpScrollingKey)) {
                DOTween.Kill(m_JpScrollingKey, true);
                TweenValue(m_TargetWinValue);
                isFishing = true;
            }
            m_GetButtonTool.SetButtonDisable();

            if (isFishing) {
                // When the count was cut short the screen stays up 2 s more so the finished
                // animation can play before IsFinished closes it; otherwise it closes at once.
                DOVirtual.DelayedCall(m_WaitForAnimationFishied, () => {
                    m_Animator.SetBool("IsFinished", true);
                }).SetId(m_JpDelayKey);
            }
            else {
                m_Animator.SetBool("IsFinished", true);
            }
        }

        //龍形介面結束準備跳過場的時候
        //先把目前的Jackpot資訊停掉
        public void OnDragonBoardFinished() {

            DOTween.Kill(m_JpDelayKey);
            AudioManager.Instance.StopSound("Jackpot_BGM02");
            AudioManager.Instance.SetTempSoundMute(false);
            AudioManager.Instance.SwitchBGM(ValriZo.GameClient.Instance.getGameSystem().GameInfo().BGM, 1, true);

            if (m_BlackImg != null) {
                m_BlackImg.SetActive(false);
            }

            m_CoinDownPrticle.SetActive(false);
            //成就系統 捕獲大獎
            if (ValriZo.GameClient.Instance.GetAchievementFlag && ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == m_SeatID)
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();

            ShowCoin(0.5f);
        }

        //把JP金額丟出去
        private void ShowCoin(float WaitTime) {
            ValriZo.GameSystem system = ValriZo.GameClient.Instance.getGameSystem();
            // Only the local player's seat has the prize added to the money list, while the coin
            // drop plays for every seat so others see the win.
            if (system.getMainPlayerSeat() == m_SeatID)
                system.AddMoneyToList(m_TargetWinValue);

            DropItemManager.Instance.DropCoins(1000, m_TargetWinValue, 0, m_SeatID, Vector3.zero);
            // After WaitTime seconds the object is collected; this uses its own key, apart from
            // the music and count-up tweens.
            DOVirtual.DelayedCall(WaitTime, OnCoinFlyFinished).SetId(m_WaitDelayKey);
        }

        //金幣飛完後回收
        public void OnCoinFlyFinished() {
            if (Event_CollectJackpot != null) {
                Event_CollectJackpot();
            }
            SourceManager.Instance.EffectDespawn(gameObject);
            return;
        }

        #region Scrolling Coin
        //顯示
        private void ScrollingCoin(double Money) {
            //拉霸，使用的key
            DOTween.To(() => m_JPCoin, TweenValue, Money, m_CountUpDuration).SetId(m_JpScrollingKey)
                   .OnComplete(OnCountUpComplete);
        }

        private void OnCountUpComplete() {
            // The first completion enables the collect button and starts the second pass; the
            // second only tells the animator the count is finished.
            if (m_IsFirstCountUpFinished) {
                m_Animator.SetBool("IsCountFinished", true);
            }
            else {
                m_GetButtonTool.SetButtonEable();
                ScrollingCoin(m_TargetWinValue);
                m_IsFirstCountUpFinished = true;
            }
        }

        /// <summary>
        /// 0 -> 目標值的滾動
        /// </summary>
        /// <param name="_val"></param>
        private void TweenValue(double _val) {
            // N0 rounds to a whole number with group separators, e.g. 2500000.4 shows as
            // 2,500,000; m_JPCoin keeps the same value as the start point of the next tween.
            m_AwardText.text = _val.ToString("N0");
            m_JPCoin = _val;
        }
        #endregion
    }
}
