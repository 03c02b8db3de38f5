/*
 * Shows a golden toad award board that counts a win amount up on screen and then pays it out. For
 * another player, Set shows the full value at a position based on the seat and closes after a
 * delay. For the local player, Set pauses auto-shoot, stops the skill loops and runs a two-stage
 * count-up whose first stage enables the Get button. Finishing goes through the animator's
 * IsFinished flag; OnDragonBoardFinished then restores the audio and calls ShowCoin, which drops
 * coins or updates the HUD before the board returns to the pool.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JallaNia
{
    public class GoldenToadDeclareBoard : MonoBehaviour
    {
        [SerializeField]
        private Text m_AwardText;

        [SerializeField]
        private Button m_GetButton;
        [SerializeField]
        private GameObject m_BlackImg;

        [SerializeField]
        private float m_FirstCountUpDuration = 2.0f;
        [SerializeField]
        private float m_CountUpDuration = 8.0f;
        [SerializeField]
        private float m_WaitForAnimationFishied = 2.0f;

        private Animator m_Animator;

        private int m_SeatID;

        private double m_Coin;
        private double m_TargetWinValue;
        private bool m_IsFirstCountUpFinished;
        private int m_PlayerID;
        
        private Camera m_MainCamera;
        private string m_GoldenToadScrollingKey = "GoldenToadScrollTween";

        /// <summary>
        /// This array is indexed by seat number, so it needs an entry for every seat that Set
        /// passes in for another player.
        /// </summary>
        [SerializeField]
        private Vector3[] m_OtherPlayerBoardPos = { new Vector3(-290, 150f),
            new Vector3(300,150f), new Vector3(-290f, 465f), new Vector3(300f, -465f) };

        [SerializeField]
        private float m_OtherPlayerBoardShowTime = 3.0f;

        public void Set(double WinValue, int Seat, int PlayerID, bool IsOtherPlayer = false)
        {
            if (m_Animator == null)
            {
                m_Animator = gameObject.GetComponentInChildren<Animator>();
            }

            // Set can run again on a board returned to the pool, so the finish flag, the button,
            // the dim image and the first-stage flag are all reset here.
            m_Animator.SetBool("IsFinished", false);
            if (m_GetButton != null)
            {
                m_GetButton.interactable = false;
            }

            if (m_BlackImg != null)
            {
                m_BlackImg.SetActive(true);
            }

            m_IsFirstCountUpFinished = false;
            m_SeatID = Seat;
            m_TargetWinValue = WinValue;
            m_PlayerID = PlayerID;

            if (IsOtherPlayer == true)
            {
                SetOtherPlayerDeclaredBoardPos(m_SeatID);
                // Other players' boards skip the count-up and show the full value at once. They
                // close after m_OtherPlayerBoardShowTime seconds of unscaled time.
                TweenValue(WinValue);
                AudioManager.Instance.PlayOneShot("GoldToad_Panel_Others", 1f);
                DG.Tweening.DOVirtual.DelayedCall(m_OtherPlayerBoardShowTime, () =>
                {
                    m_Animator.SetBool("IsFinished", true);
                }, true);
            }
            else
            {
                //暫停自動攻擊
                WeaponManager.Instance.m_bPauseAutoShoot = true;
                // 獲得金蟾時，取消鎖定、暴力、雷電技能效果
                if (GameClient.Instance.getSkillSystem().Event_StopLockSkillLoop != null)
                    GameClient.Instance.getSkillSystem().Event_StopLockSkillLoop();
                if (GameClient.Instance.getSkillSystem().Event_StopViolentSkillLoop != null)
                    GameClient.Instance.getSkillSystem().Event_StopViolentSkillLoop();
                if (GameClient.Instance.getSkillSystem().Event_StopThunderSkillLoop != null)
                    GameClient.Instance.getSkillSystem().Event_StopThunderSkillLoop();
                if (GameClient.Instance.getSkillSystem().Event_StopThunderTwoSkillLoop != null)
                    GameClient.Instance.getSkillSystem().Event_StopThunderTwoSkillLoop();

                // Starts the display at zero. ScrollingCoin then tweens from that value
                // to the target.
                TweenValue(0);
                // When this first stage ends, OnCountUpComplete enables Get and starts a second
                // stage lasting m_CountUpDuration seconds.
                ScrollingCoin(WinValue, m_FirstCountUpDuration);

                // OnDragonBoardFinished undoes the temporary mute, the stopped BGM and the looping
                // panel sound. Auto-shoot resumes only in OnCoinFlyFinished.
                AudioManager.Instance.SetTempSoundMute(true);
                AudioManager.Instance.StopBGM(GameClient.Instance.getGameSystem().GameInfo().BGM);
                AudioManager.Instance.PlaySound("GoldenToad_Panel_Player", true, 1.0f);
            }
        }

        public void OnCoinFlyFinished()
        {
            //恢復自動攻擊
            WeaponManager.Instance.m_bPauseAutoShoot = false;

            // 歸還Pool
            SourceManager.Instance.EffectDespawn(this.gameObject, false);
        }

        public void OnGetClick()
        {
            var isTweening = false;
            // A running count-up is completed and the target is shown, and the close then waits
            // m_WaitForAnimationFishied seconds. With no tween running, the animator is told to
            // finish at once.
            if (DOTween.IsTweening(m_GoldenToadScrollingKey))
            {
                DOTween.Kill(m_GoldenToadScrollingKey, true);
                TweenValue(m_TargetWinValue);
                isTweening = true;
            }

            if (m_GetButton != null)
            {
                m_GetButton.interactable = false;
            }

            if (isTweening)
            {
                DOVirtual.DelayedCall(m_WaitForAnimationFishied, () =>
                {
                    m_Animator.SetBool("IsFinished", true);
                },true);
            }
            else
            {
                m_Animator.SetBool("IsFinished", true);
            }
        }

        /// <summary>
        /// Animation to this functions 
        /// </summary>
        public void OnDragonBoardFinished()
        {
            AudioManager.Instance.StopSound("GoldenToad_Panel_Player");
            AudioManager.Instance.SetTempSoundMute(false);
            AudioManager.Instance.SwitchBGM(GameClient.Instance.getGameSystem().GameInfo().BGM, 1.0f, true);

            if (m_BlackImg != null)
            {
                m_BlackImg.SetActive(false);
            }

            ShowCoin(0.5f);
        }

        private void ScrollingCoin(double Money, float Duration)
        {
            // DOTween reads the start value from m_Coin and passes every step to TweenValue, so
            // the text and m_Coin move together. The shared id is what OnGetClick checks for.
            DOTween.To(() => m_Coin, TweenValue, Money, Duration)
               .SetId(m_GoldenToadScrollingKey).OnComplete(OnCountUpComplete);
        }

        private void OnCountUpComplete()
        {
            /// Wait for Animation Fishied And Set Button Active
            if (!m_IsFirstCountUpFinished)
            {
                // Only the first completion gets past the check. Setting the flag makes the second
                // stage's completion do nothing.
                if (m_GetButton != null)
                {
                    m_GetButton.interactable = true;
                }

                // Stage one already ended on the target, so stage two tweens from the target to
                // itself. The shown number stays still while the id keeps the tween counted as
                // running for m_CountUpDuration seconds.
                ScrollingCoin(m_TargetWinValue, m_CountUpDuration);
                m_IsFirstCountUpFinished = true;
            }
        }

        private void SetOtherPlayerDeclaredBoardPos(int seat)
        {
            // For main seats 2 and 3, each stored position is mirrored through the origin; for
            // example, (300, 150) becomes (-300, -150).
            var Rotate180Degree = (GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1 ? true : false);
            if (Rotate180Degree)
            {
                gameObject.transform.localPosition = (m_OtherPlayerBoardPos[seat] * -1);
            }
            else
            {
                gameObject.transform.localPosition = m_OtherPlayerBoardPos[seat];
            }
        }

        private void ShowCoin(float WaitTime)
        {
            GameSystem gameSystem = GameClient.Instance.getGameSystem();
            ValriZo.Player client_player = GameClient.Instance.getGameSystem().getPlayer(m_SeatID);

            // Coins are dropped only when the local player holds this seat and the seat's player
            // id matches. OnCoinFlyFinished then resumes auto-shoot and despawns the board after
            // WaitTime; in every other case the board despawns after 2 seconds.
            if (gameSystem.getMainPlayerSeat() == m_SeatID && m_PlayerID == client_player.id)
            {	//金蟾本人
                DropItemManager.Instance.DropCoins(1000, m_TargetWinValue, 0, m_SeatID, Vector3.zero, -1, -1);
                DOVirtual.DelayedCall(WaitTime, OnCoinFlyFinished, true);
            }
            else
            {
                //非本人
                if (m_PlayerID == client_player.id)
                {
                    //判斷是否為本機玩家，為的話就是累加HUD
                    StartCoroutine(PlayerUIManager.Instance.DelayHUDCoin(m_TargetWinValue, m_SeatID,0.5f));
                }
                DOVirtual.DelayedCall(2f,()=>{SourceManager.Instance.EffectDespawn(this.gameObject,true);},true);
            }
        }

        private void TweenValue(double _val)
        {
            // N0 uses the current culture's group separators and no decimals, so 12345.6 shows as
            // 12,346 under a culture that separates groups with commas.
            m_AwardText.text = _val.ToString("N0");
            m_Coin = _val;
        }
    }
}
