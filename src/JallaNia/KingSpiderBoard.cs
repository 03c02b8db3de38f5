/*
 * Drives a per-seat win board for the king spider crab. Init binds the board to a seat and a crab,
 * picks the kill-banner sprite for the status and language, and at once shrinks boards that belong
 * to other seats. SetAwardData must run before JumpMoney, which tweens the shown coins from zero
 * up to the stored total, pulses the text and closes 1.5 s later. Close fires the End trigger and
 * hands the total to the seat's HUD. Sounds play only for the main player's seat.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia 
{
    public class KingSpiderBoard : MonoBehaviour
    {

        private int                     SeatID = -1;
        private Animator                m_Animator;
        private KingSpiderCrab          m_KingSpiderCrab;
        private Text                    m_AwardText;
        private bool                    IsMainPlayer;
        private double                  m_CurrentCoin;
        private int                     m_TotalOdds;
        private double                  m_TotalWins;
        private int                     m_Status;

        [SerializeField] private Sprite[]    m_FirstKillLang;
        [SerializeField] private Sprite[]    m_SecondKillLang;

        /// <summary>
        /// Countdown that throttles the count-up sound in UpdateMoney. It starts at 0, so the first
        /// update plays the sound.
        /// </summary>
        private float                   m_JumpMoneySoundTime;
        /// <summary>
        /// The number text's scale as read in Init. Numbers longer than 11 characters are shown 0.1
        /// smaller than this.
        /// </summary>
        private float                   m_OriginalTextScale = 1f; 


        void OnDestroy()
        {
            m_Animator = null;
            m_AwardText =null;                
            m_KingSpiderCrab = null;

        }

        public void         Init(int Seat, int status, KingSpiderCrab _kingspidercrab) {


            m_KingSpiderCrab = _kingspidercrab;

            FishMultiLang LocalMultiLang = GetComponent<FishMultiLang>();

            // Without the language component there is no text or animator to bind. The crab shows
            // its kill info directly and the board is destroyed, leaving the seat, animator and
            // text unset.
            if (LocalMultiLang == null)
            {
                m_KingSpiderCrab.ShowKillInfo();
                AwardClose();
                return;
            }

            SeatID              = Seat;
            IsMainPlayer        = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == Seat;
            m_CurrentCoin       = 0;
            m_Status            = status;

            GameObject Total = LocalMultiLang.GetCurrentGameObject();
            m_AwardText         = Total.transform.Find("number").GetComponent<Text>();

            m_OriginalTextScale = m_AwardText.transform.localScale.x;

            Image killImage     = Total.transform.Find("firstkill").GetComponent<Image>();
            killImage.sprite    = SetKillImage(status);
            killImage.SetNativeSize();

            m_Animator          = LocalMultiLang.GetCurrentAnimator();

            // Boards for other seats skip the centred presentation: they start at half size and
            // snap to their seat anchor.
            if (!IsMainPlayer)
            {
                transform.localScale = Vector3.one * 0.5f;
                OnSmallizeStart();
            }

        }


        /// <summary>
        /// Uses a language's slot only if the array for this status is long enough, and otherwise
        /// keeps slot 0. Example: status 1, language JP and an m_SecondKillLang of length 3 give
        /// MaxNumber 3, which fails the &gt;= 4 test, so Index stays 0. Index is also 0 when there
        /// is no lobby instance.
        /// </summary>
        private Sprite  SetKillImage(int status)
        {
            //先取出無資料的布局
            int MaxNumber = 0;
            if (status == 0)
            {
                MaxNumber = m_FirstKillLang.Length;
            }
            else if (status == 1)
            {
                MaxNumber = m_SecondKillLang.Length;
            }
            

            int Index = 0;
            if (GameLogic_Lobby.Instance != null)
            {
                switch (GameLogic_Lobby.Instance.GetLang())
                {
                    case "EN":
                        Index = 0;
                        break;
                    case "CHT":
                        if (MaxNumber >= 2) { Index = 1; }
                        break;
                    case "CHS":
                        if (MaxNumber >= 3) { Index = 2; }
                        break;
                    case "JP":
                        if (MaxNumber >= 4) { Index = 3; }
                        break;
                    case "TA":
                        if (MaxNumber >= 5) { Index = 4; }
                        break;
                }
            }

            //參數外的參數，錯誤的提示（這邊直接回無資料！）
            if (status == 0)
            {
                return m_FirstKillLang[Index];
            }
            else if (status == 1)
            {
                return m_SecondKillLang[Index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only stores the totals and blanks the text. The visible count starts later, in
        /// JumpMoney.
        /// </summary>
        public void         SetAwardData(double _value,int _TotalOdds)
        {
            if (m_AwardText != null)
            {
                m_AwardText.text = string.Empty;
            }

            m_TotalOdds = _TotalOdds;
            m_TotalWins = _value;
      
        }

        //動畫事件
        public void         Show() {
            m_Animator.SetTrigger("Show");
        }

        //動畫事件
        public void         JumpMoney() {
            // Tweens m_CurrentCoin to m_TotalWins over 1 s, calling UpdateMoney at each step. When
            // the tween completes, the text grows by 0.4 within 0.01 s and eases back over 0.25 s,
            // and Close runs 1.5 s later on a delay that ignores time scale.
            DOTween.To(() => m_CurrentCoin, UpdateMoney, m_TotalWins, 1f).OnComplete(() =>
            {
                float LocalScale = m_AwardText.text.Length > 11 ? m_OriginalTextScale-0.1f : m_OriginalTextScale;

                m_AwardText.transform.DOScale((LocalScale + 0.4f), 0.01f).OnComplete(() => {
                    m_AwardText.transform.DOScale(LocalScale, 0.25f).SetEase(Ease.Linear);
                });

                PlaySound("29_whale_count1_f");

                DOVirtual.DelayedCall(1.5f, () =>
                {
                    Close();
                }, true);
            });
        }

        //動畫事件
        public void         UpdateMoney(double Money)
        {
            m_AwardText.text = Money.ToString("N0");

            //贏分隨著字數越多，背景會超出範圍，微調這個
            Vector3 localSize = string.IsNullOrEmpty(m_AwardText.text) ? Vector3.one * m_OriginalTextScale : m_AwardText.text.Length > 11 ? Vector3.one * (m_OriginalTextScale-0.1f) : Vector3.one * m_OriginalTextScale;

            m_AwardText.transform.localScale = localSize;

            m_CurrentCoin = Money;
            // Each tween step subtracts the frame time. When the timer reaches zero, the coin
            // sound plays and the timer resets to 0.05, so the sound plays about once per 0.05 s.
            m_JumpMoneySoundTime -= Time.deltaTime;

            if (m_JumpMoneySoundTime <= 0)
            {
                m_JumpMoneySoundTime = 0.05f;
                PlaySound("06_Kingcrab_coinjump");
            }
        }

        /// <summary>
        /// If the seat has no UI, the board destroys itself. The main player's board slides over
        /// 0.3 s to 27 units above the anchor, scaled by the UI scale, and shrinks to half size.
        /// Boards for other seats snap straight to the anchor.
        /// </summary>
        public void         OnSmallizeStart()
        {
            PlayerUICtrl LocalPlayerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(SeatID);

            if (LocalPlayerUICtrl == null)
            {
                AwardClose();
                return;
            }

            GameObject      LocalObject = LocalPlayerUICtrl.SpecialDeclaredAnchor;
            RectTransform   Rect        = LocalObject.GetComponent<RectTransform>();
            Vector3         TargetPos   = LocalObject.transform.position;

            if (IsMainPlayer)
            {
                this.transform.DOMove(TargetPos + new Vector3(0, 27, 0) * BoundCalculater.UIScale, 0.3f).SetEase(Ease.Linear);
                this.transform.DOScale(0.5f, 0.2f);
            }
            else
            {
                this.transform.position = TargetPos;
            }
        }

        //動畫事件
        public void         Close() {
            //關閉面板
            m_Animator.SetTrigger("End");

            // Hands the full win to this seat's HUD with a 1 s delay. Each call to Close hands the
            // total over again.
            PlayerUIManager.Instance.DoDelayHUDCoin(m_TotalWins,SeatID,1f);

        }

        //ANimation
        public void         PlayCloseSound() {
            PlaySound("07_Kingcrab__get_b");
        }

        public void         ShowBoardInfo()
        {
            // Copies the status given to Init into the crab before asking the crab to show its
            // kill info.
            m_KingSpiderCrab.m_CurrentStatus = m_Status; 
            m_KingSpiderCrab.ShowKillInfo();
        }

        public void         AwardClose()
        {
            Destroy(this.gameObject);
        }

        private void        PlaySound(string sound)
        {
            if (IsMainPlayer)
            {
                AudioManager.Instance.PlayOneShot(sound, 1f);
            }
        }

        public int          GetSeatID() {
            return SeatID;
        }

    }

}
