/*
 * Drives the final, multiplied win board for the king spider crab. Init binds a seat, a multiplier
 * and a crab. A board for another seat is shown at half size at its anchor, gets a multiplier
 * badge and is queued for award declaration after a delay. The main player's board shows the
 * multiplier sprite in place. SetAwardData shows the base amount when the multiplier is above 1,
 * so Show counts from the base up to the full win. Close picks a result sound from the odds and
 * hides the crab's ball, and AwardClose drops the seat's coins and destroys the board.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia 
{
    public class KingSpiderBoardFinal : MonoBehaviour
    {
        private Animator            m_Animator;
        private KingSpiderCrab      m_KingSpiderCrab;
        private bool                IsMainPlayer;
        private double              m_CurrentCoin;
        private int                 m_TotalOdds;
        private double              m_TotalWins;
        private int                 m_Multi;
        private GameObject          m_MultiObj;
        private Text                m_AwardText;
        [SerializeField] private Sprite[]   m_MultiSprite;

        private int SeatID = -1;
        private float m_JumpMoneySoundTime;


        void OnDestroy()
        {
            m_Animator = null;    
            m_KingSpiderCrab = null;
            m_MultiObj = null;
            m_AwardText = null;
            m_MultiSprite = null;
        }

        public void         Init(int Seat,int multi,KingSpiderCrab _kingspidercrab) {

            m_KingSpiderCrab = _kingspidercrab;

            FishMultiLang LocalMultiLang = GetComponent<FishMultiLang>();

            // Without the language component there is nothing to bind, so AwardClose drops coins
            // and destroys the board at once.
            if (LocalMultiLang == null)
            {
                AwardClose();
                return;
            }

            m_CurrentCoin   = 0f;
            SeatID          = Seat;
            m_Multi         = multi;
            IsMainPlayer    = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == Seat;
            GameObject Total = LocalMultiLang.GetCurrentGameObject();
            m_AwardText = Total.transform.Find("mainwidow/number").GetComponent<Text>();

            m_Animator = LocalMultiLang.GetCurrentAnimator();

            if (!IsMainPlayer)
            {
                // m_MultiObj is assigned only here, for other seats with a multiplier above 1, and
                // ShowMultiBall uses it. Sprite slots start at multiplier 2: x2 uses slot 0 and x3
                // uses slot 1.
                if (multi > 1)
                {
                    m_MultiObj = transform.Find("Multi").gameObject;
                    m_MultiObj.FindChild("value").GetComponent<Image>().sprite = m_MultiSprite[multi-2];  
                }

                transform.localScale = Vector3.one * 0.5f;

                OnSmallizeStart();

                ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 100f);

                // After 2.5 s on a delay that ignores time scale, the crab's ball is queued before
                // this board for the same seat, so the two are declared in that order.
                DOVirtual.DelayedCall(2.5f, () => {
                    //先放crab在放銘牌
                    ShowAwardsManager.Instance.AddToDeclaredInfoList(new DeclaredInfo(_kingspidercrab.GetKingSpiderCrabBall(), Seat));
                    ShowAwardsManager.Instance.AddToDeclaredInfoList(new DeclaredInfo(this.gameObject, Seat));
                }, true);
            }
            else
            {
                // The main player's board shows the multiplier through a SpriteRenderer inside the
                // window, using the same multi - 2 index.
                if (multi > 1)
                {
                    SpriteRenderer sr = LocalMultiLang.GetCurrentGameObject().transform.Find("mainwidow/X2X3/ImageX2").GetComponent<SpriteRenderer>();
                    sr.sprite = m_MultiSprite[multi - 2];
                }
            }

            m_Animator.SetBool("isSelf", IsMainPlayer);

            PlaySound("12_Kingcrab__bigwin_c");
        }
             
        /// <summary>
        /// Example: _value 3000 with m_Multi 3 sets m_CurrentCoin to 1000 and shows 1,000, and Show
        /// later counts from 1000 to 3000. With a multiplier of 1, m_CurrentCoin keeps the 0 set by
        /// Init, so the count starts from zero.
        /// </summary>
        public void         SetAwardData(double _value, int _TotalOdds)
        {
            if (m_AwardText != null)
            {
                m_AwardText.text = string.Empty;
            }

            m_TotalOdds = _TotalOdds;
            m_TotalWins = _value;

            //多倍金額要除
            if (m_Multi > 1)
            {
                m_CurrentCoin = m_TotalWins/m_Multi;
                m_AwardText.text = m_CurrentCoin.ToString("N0");
            }

        }

        //動畫事件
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
                transform.DOMove(TargetPos + new Vector3(0, 27, 0) * BoundCalculater.UIScale, 0.2f).SetEase(Ease.Linear);
                transform.DOScale(0.5f, 0.2f);
            }
            else
            {
                transform.position = TargetPos;
            }
        }

        //動畫事件
        public void         ShowFirstAward() {

            // The animator parameter is spelled Mutli. With a multiplier of 1 the count starts at
            // once; with a larger multiplier, Show is left to a later call.
            m_Animator.SetInteger("Mutli", m_Multi);

            if (m_Multi == 1)
            {
                Show();
            }
            
        }

        //動畫事件
        public void         Show() {

            // Counts from m_CurrentCoin to m_TotalWins over 2 s and then closes. The crab is
            // cleared when the count starts, not when it ends.
            DOTween.To(() => m_CurrentCoin , UpdateMoney, m_TotalWins, 2f).OnComplete(() =>
            {
                PlaySound("29_whale_count1_f");
                Close();
            });

            m_KingSpiderCrab.Clear();
        }

        //動畫事件
        public void         UpdateMoney(double Money)
        {
            m_AwardText.text = Money.ToString("N0");
            m_CurrentCoin = Money;
            // Applies the same 0.05 s throttle on the coin sound as the normal board. Unlike that
            // board, it does not shrink the text for long numbers.
            m_JumpMoneySoundTime -= Time.deltaTime;

            if (m_JumpMoneySoundTime <= 0)
            {
                m_JumpMoneySoundTime = 0.05f;
                PlaySound("06_Kingcrab_coinjump");
            } 
             
        }

        //動畫事件
        public void         MultiEffectStart() {

            PlaySound("14_Kingcrab__bigwin_e");

            ShowMultiBall();
        }

        //動畫事件
        public void         ShowInfoLight() {

            m_KingSpiderCrab.ShowInfoLight();
            PlaySound("13_Kingcrab__bigwin_d");
        }

        //動畫事件
        public void         Close() {

            if (ValriZo.GameClient.Instance.GetAchievementFlag == true)
            {
                if (IsMainPlayer)
                {
                    //信箱成就紅點
                    BuyCtrl.Instance.GetFishHunterAchievementSaleData();
                }
            }

            if (IsMainPlayer)
            {
                // The odds band picks the result sound: 0–60 gives 1, 61–150 gives 2, 151–250
                // gives 3, and 251 or more gives 4. Example: m_TotalOdds 200 plays
                // 25_bonus_result3, and a negative value keeps the default of 1.
                int Index = 1;
                if (m_TotalOdds >= 0 & m_TotalOdds <= 60)
                {
                    Index = 1;
                }
                else if (m_TotalOdds >= 61 & m_TotalOdds <= 150)
                {
                    Index = 2;
                }
                else if (m_TotalOdds >= 151 & m_TotalOdds <= 250)
                {
                    Index = 3;
                }
                else if (m_TotalOdds >= 251)
                {
                    Index = 4;
                }

                PlaySound("25_bonus_result" + Index);
            }


            //關閉面板
            m_Animator.SetTrigger("End");

            m_KingSpiderCrab.HideBall();

        }

        public void         AwardClose()
        {
            // Drops the stored odds and wins for this seat, then destroys the board.
            DropItemManager.Instance.DropCoins(m_TotalOdds, m_TotalWins, 0, SeatID, new Vector3(0, 0, 0), -1, -1, 0, 0.0f, -1);
            Destroy(this.gameObject);
        }

        private void        PlaySound(string sound)
        {
            if (IsMainPlayer)
            {
                AudioManager.Instance.PlayOneShot(sound, 1f);
            }
        }

        /// <summary>
        /// Only boards for other seats animate the badge. After a 0.3 s grow at the crab's info
        /// position, the badge waits 0.5 s, moves to its local origin over 0.5 s, waits another 0.5
        /// s and shrinks over 0.3 s, finishing at 1.8 s. It is hidden at 2 s.
        /// </summary>
        public void         ShowMultiBall()
        {
            if (!IsMainPlayer)
            {
                m_MultiObj.transform.ResetLocal();
                m_MultiObj.transform.position = m_KingSpiderCrab.GetInfoPosition();
                m_MultiObj.transform.localScale = Vector3.zero;

                m_MultiObj.SetActive(true);

                m_MultiObj.transform.DOScale(Vector3.one, 0.3f).OnComplete(() => {
                    m_MultiObj.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(()=>
                    {
                        m_MultiObj.transform.DOScale(Vector3.zero, 0.3f).SetDelay(0.5f).SetEase(Ease.InBack);
                    });

                    DOVirtual.DelayedCall(2f, () => {
                        m_MultiObj.SetActive(false);
                    }, true);
                }).SetEase(Ease.InCirc);
            }
        }

    }
}
