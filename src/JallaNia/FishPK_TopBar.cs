/*
 * Runs the top bar of a two-seat PK match. Start subscribes to PK game, weapon and player UI
 * events, which send init data, opponent data, bullet counts and coin gains to the seat's side of
 * the UI. Seat 0 goes to the left side and any other seat to the right. Scores build up in
 * d_LScore and d_RScore, and each change redraws the comparison bar, the energy particle and the
 * lead particles. Once the early stop event sets CanEndGame, Update shows the finish button
 * whenever the main player's lead particle is active. OnDestroy removes the subscriptions that do
 * not remove themselves.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    using ValriZo;
    using PKTournament;

    /// <summary>
    /// The top bar shows bullets, avatars, the score comparison bar and the early finish and lobby
    /// controls.
    /// </summary>
    public class FishPK_TopBar : MonoBehaviour
    {
        /// <summary>
        /// Running score totals for the left (seat 0) and right sides. AddScore adds to them, and
        /// ShowScoreResultParticle overwrites them.
        /// </summary>
        double d_LScore = 0;
        double d_TempLScore = 0;
        double d_RScore = 0;
        double d_TempRScore = 0;

        GameSystem m_GameSystem;
        public FishPK_NGUICtrl m_NGUICtrl;
        public FishPK_NGUICtrl m_FinialNGUICtrl;
        public GameObject m_LParticle;
        public GameObject m_RParticle;
        public GameObject m_LScoreObj;
        public GameObject m_RScoreObj;
        public GameObject m_LWinParticle;
        public GameObject m_RWinParticle;
        public GameObject m_YellowBar;
        public GameObject m_EnergyParticle;
        public Text m_LBullets;
        public Text m_RBullets;
        public Animator m_LBulletAni;
        public Animator m_RBulletAni;
        public GameObject m_LFbPic;
        public GameObject m_LNoPic;
        public GameObject m_RFbPic;
        public GameObject m_RNoPic;
        public Image m_TopLeftBtnBG;
        public GameObject m_EarlyExitBtn;
        public GameObject m_FinishBG;
        public GameObject m_FinsihParticle;
        public GameObject m_FinishTip;
        public GameObject m_LAutoBtn;
        public GameObject m_RAutoBtn;
        public GameObject m_Mask;

        string m_LScoreTweenKey = "LScoreTween";
        string m_RScoreTweenKey = "RScoreTween";
        /// <summary>
        /// The width, in the button background's rect units, that ShowEarlyStopBtn tweens to over
        /// BG_ShowSpeed seconds.
        /// </summary>
        float BG_Width = 127.9f;
        float BG_ShowSpeed = 0.8f;
        /// <summary>
        /// Stays false until SetEarlyStop runs. Update checks it every frame.
        /// </summary>
        bool CanEndGame = false;
        /// <summary>
        /// Seconds that SetUIData waits before opening an intro panel.
        /// </summary>
        public float WaitForOpen = 1.0f;

        void Start()
        {
            CanEndGame = false;
            // Cached once. Update, SetNoOppData and AddScoreShow's callers use it to find the main
            // player's side.
            m_GameSystem = GameClient.Instance.getGameSystem();
            GameClient.Instance.getPKGameSystem().Event_InitGame += SetUIData;
            GameClient.Instance.getPKGameSystem().Event_UpdatePlayer += SetOppData;
            GameClient.Instance.getPKWeaponSystem().Event_Bullet += SetBullet;
            GameClient.Instance.getPKGameSystem().Event_EmptyOpp += SetNoOppData;
            GameClient.Instance.getPKGameSystem().Event_CanEarlyStop += SetEarlyStop;
            GameClient.Instance.getPKGameSystem().Event_GameEnd += CloseAutoBtn;
            // The Event_UpdatePlayer and Event_CanEarlyStop subscriptions remove themselves on
            // first fire, so OnDestroy does not unsubscribe them.
            PlayerUIManager.Instance.AddPK_Coin += UpdataSpecialBoardMoney;
        }

        void Update()
        {
            // The early stop button only appears while the main player is leading, which is shown
            // by their lead particle being active.
            if (CanEndGame)
            {
                if (m_GameSystem.getMainPlayerSeat() == 0)
                {
                    if (m_LParticle.activeInHierarchy)
                    {
                        ShowEarlyStopBtn();
                    }
                }
                else
                {
                    if (m_RParticle.activeInHierarchy)
                    {
                        ShowEarlyStopBtn();
                    }
                }
            }
        }

        /// <summary>
        /// Handles Event_InitGame. Null data logs an error and returns before any panel gets data
        /// or the delayed open is scheduled.
        /// </summary>
        public void SetUIData(JSON _data)
        {
            if (_data == null)
            {
                Debug.LogError("No Player Data!!!");
                return;
            }

            // Read now so the delayed callback below can compare it as text against "10".
            string Round = _data.ToString("round");

            JSON _player_data = _data.ToJSON("player_data");
            // Fills the local seat's bullets and picture and adds its starting score, which can
            // redraw the score bar before the opponent is known.
            SetSeatPlayerData(_player_data);

            // Both panels get the data now, even though the delayed call opens only one of them.
            m_NGUICtrl.SetPlayerData(_data);
            m_FinialNGUICtrl.SetPlayerData(_data);

            DOVirtual.DelayedCall(WaitForOpen, () =>
              {
                  if (SceneLoading.instance != null)
                    SceneLoading.instance.Restriction = true;

                  // Round "10" gets the final-round intro panel instead of the normal one.
                  if (Round != "10")
                  {
                      m_NGUICtrl.gameObject.SetActive(true);
                  }
                  else
                  {
                      m_FinialNGUICtrl.gameObject.SetActive(true);
                  }
              });

        }

        public void SetOppData(JSON data)
        {
            // Only the first opponent update is applied.
            GameClient.Instance.getPKGameSystem().Event_UpdatePlayer -= SetOppData;

            SetSeatPlayerData(data);
        }

        void SetSeatPlayerData(JSON _data)
        {
            // The fields read here are bullets, seat and score. The seat decides which side is
            // updated.
            int _bullets = _data.ToInt("bullets");
            int _seat = _data.ToInt("seat");
            // The score is read as an int, then widened to double.
            double _score = _data.ToInt("score");

            if (_seat == 0)
            {
                m_LBullets.text = _bullets.ToString();

                m_LFbPic.transform.localPosition = new Vector3(0, 0, 0);
                // The placeholder picture is hidden by moving it far off-screen, not by
                // deactivating it. The += accumulates on each call.
                m_LNoPic.transform.localPosition += new Vector3(100000, 100000, 0);
            }
            else
            {
                m_RBullets.text = _bullets.ToString();

                m_RFbPic.transform.localPosition = new Vector3(0, 0, 0);
                m_RNoPic.transform.localPosition += new Vector3(100000, 100000, 0);
            }

            // The starting score is added to that seat's running total, not assigned to it.
            AddScore(_score, _seat);
        }

        /// <summary>
        /// Handles Event_EmptyOpp. It shows the placeholder picture on the side opposite the main
        /// player and pushes that side's real picture off-screen.
        /// </summary>
        public void SetNoOppData()
        {
            if (m_GameSystem.getMainPlayerSeat() == 0)
            {
                m_RFbPic.transform.localPosition += new Vector3(100000, 100000, 0);
                m_RNoPic.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                m_LFbPic.transform.localPosition += new Vector3(100000, 100000, 0);
                m_LNoPic.transform.localPosition = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Handles AddPK_Coin. The coin is added to the score only after _time seconds, through the
        /// coroutine below.
        /// </summary>
        private void UpdataSpecialBoardMoney(double coin, int seat, float _time)
        {
            StartCoroutine(DelayHUDCoin(coin, seat, _time));
        }

        public IEnumerator DelayHUDCoin(double Coin, int seat, float _time = 0)
        {
            yield return new WaitForSeconds(_time);
            AddScore(Coin, seat, _time);
        }

        public void AddScore(double Score, int seat, float _time = 0)
        {
            // The score sound plays on every call, even when the score shown ends up unchanged.
            AudioManager.Instance.PlaySound("VS_scorecount", false, 1f);

            if (seat == 0)
            {
                d_LScore += Score;
                m_LWinParticle.SetActive(true);
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    m_LWinParticle.SetActive(false);
                }); 
                
                // Scores above one billion shrink the display so the digits fit.
                if (d_LScore > 1000000000)
                {
                    // Once shrunk, the display is not scaled back anywhere in this class.
                    m_LScoreObj.transform.localScale = new Vector3(0.6f, 0.6f, 0);
                }
            }
            else
            {
                d_RScore += Score;
                m_RWinParticle.SetActive(true);
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    m_RWinParticle.SetActive(false);
                });

                if (d_RScore > 1000000000)
                {
                    m_RScoreObj.transform.localScale = new Vector3(0.6f, 0.6f, 0);
                }
            }

            // If both scores are zero, AddScoreShow would divide 0 by 0. Returning here avoids
            // that.
            if (d_LScore == 0 && d_RScore == 0)
                return;

            AddScoreShow();
        }

        /// <summary>
        /// Assigns a seat's final total instead of adding to it, then redraws the bar and the lead
        /// particles.
        /// </summary>
        public void ShowScoreResultParticle(double Score, int seat)
        {
            if (seat == 0)
            {
                d_LScore = Score;
            }
            else
            {
                d_RScore = Score;
            }

            AddScoreShow();
        }

        void AddScoreShow()
        {
            // This is the left share of the total score. For example, 300 against 100 gives 0.75,
            // so the particle moves 0.25 of the bar width to the right.
            float ally = (float)(d_LScore / (d_LScore + d_RScore));
            m_YellowBar.GetComponent<Image>().fillAmount = ally;
            RectTransform temp_rec = m_YellowBar.GetComponent<RectTransform>();
            float _BarWidth = temp_rec.rect.width;

            // At exactly 0.5 both branches send the particle to the bar's centre, since width
            // times zero is zero.
            if (ally != 0.5f)
            {
                m_EnergyParticle.transform.DOLocalMove(new Vector3(_BarWidth * (ally - 0.5f), 0, 0), 0.2f);
            }
            else
            {
                m_EnergyParticle.transform.DOLocalMove(Vector3.zero, 0.2f);
            }

            // The lead sound plays when either side leads. On a tie both particles are hidden, and
            // Update then keeps the early stop button hidden.
            if (d_LScore > d_RScore)
            {
                AudioManager.Instance.PlaySound("VS_otherwin", false, 1f);
                m_LParticle.SetActive(true);
                m_RParticle.SetActive(false);
            }
            else if (d_LScore == d_RScore)
            {
                m_LParticle.SetActive(false);
                m_RParticle.SetActive(false);
            }
            else
            {
                AudioManager.Instance.PlaySound("VS_otherwin", false, 1f);
                m_LParticle.SetActive(false);
                m_RParticle.SetActive(true);
            }
        }

        /// <summary>
        /// Handler for the early stop button. It only sends the request, and nothing here hides the
        /// button afterward.
        /// </summary>
        public void EarlyStopBtn()
        {
            GameClient.Instance.getPKGameSystem().SendEarlyStop();
        }

        public void GoHome()
        {
            // Leaving only works when the lobby is in PK mode. The mask blocks input during the
            // 0.5 second delay.
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                m_Mask.SetActive(true);
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    // The steps run in this order: set the loading stage, ask to return to the
                    // lobby, exit the game, then unload the scene 0.1 seconds later through
                    // ChangeSceneToLobby.
                    FHPKTourCtrl.Instance.PKStage = LoadingStage.GotoPKLobby;
                    FHPKTourCtrl.Instance.ReqBackToLobby();
                    ValriZo.Global.Instance.GameClient().ExitGame(10);
                    StartCoroutine(ChangeSceneToLobby());
                });
            }
        }

        /// <summary>
        /// Handles Event_Bullet. Num replaces the shown count and is not added to it. For example,
        /// 60 triggers both the shoot and the light animations, and 31 triggers only the shoot
        /// animation.
        /// </summary>
        void SetBullet(int Num, int seat)
        {
            if (seat == 0)
            {
                m_LBullets.text = Num.ToString();
                m_LBulletAni.SetTrigger("ShootBullet");

                // The light animation plays every 30 bullets. It also plays at 0.
                if (Num % 30 == 0)
                {
                    m_LBulletAni.SetTrigger("ShowLight");
                }
            }
            else
            {
                m_RBullets.text = Num.ToString();
                m_RBulletAni.SetTrigger("ShootBullet");

                if (Num % 30 == 0)
                {
                    m_RBulletAni.SetTrigger("ShowLight");
                }
            }
        }

        /// <summary>
        /// Removing the handler here means only the first early stop event sets the flag.
        /// </summary>
        void SetEarlyStop()
        {
            GameClient.Instance.getPKGameSystem().Event_CanEarlyStop -= SetEarlyStop;
            CanEndGame = true;
        }

        void ShowEarlyStopBtn()
        {
            // The tween starts from the current width. Once the width reaches BG_Width, the
            // restarts each frame go from BG_Width to BG_Width.
            RectTransform temp_rec = m_TopLeftBtnBG.GetComponent<RectTransform>();
            double _tempwidth = temp_rec.rect.width;
            // Widens the button background to BG_Width. After that, the button is shown and the
            // finish banner scales in. Update calls this every frame while the condition holds, so
            // the tween restarts each frame.
            DOTween.To(() => _tempwidth, UpdateBgSize, BG_Width, BG_ShowSpeed)
                .OnComplete(() => {
                    m_EarlyExitBtn.SetActive(true);
                    m_FinishBG.transform.DOScale(Vector3.one, 0.5f).OnComplete(() => {
                        m_FinsihParticle.SetActive(true);
                        m_FinishTip.SetActive(true);
                    });
                });
        }

        /// <summary>
        /// Setter for the DOTween call. It changes only the width and keeps the current rect
        /// height.
        /// </summary>
        void UpdateBgSize(double _Width)
        {
            RectTransform temp_rec = m_TopLeftBtnBG.GetComponent<RectTransform>();
            temp_rec.sizeDelta = new Vector2((float)_Width, temp_rec.rect.height);
        }

        /// <summary>
        /// Handles Event_GameEnd. It ignores the seat argument and hides the auto button on the
        /// main player's side.
        /// </summary>
        void CloseAutoBtn(int seat)
        {
            if(GameClient.Instance.getGameSystem().getMainPlayerSeat() == 0)
            {
                m_LAutoBtn.SetActive(false);
            }
            else
            {
                m_RAutoBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Waits 0.1 seconds after the exit calls, then asks the lobby to unload the PK scene.
        /// </summary>
        private IEnumerator ChangeSceneToLobby()
        {
            WaitForSeconds scds = new WaitForSeconds(0.1f);
            yield return scds;
            GameLogic_Lobby.Instance.GotoUnloadScene();
        }

        /// <summary>
        /// The player UI handler is removed only when the manager still exists and its event has
        /// subscribers.
        /// </summary>
        private void OnDestroy()
        {
            GameClient.Instance.getPKGameSystem().Event_InitGame -= SetUIData;
            GameClient.Instance.getPKWeaponSystem().Event_Bullet -= SetBullet;
            GameClient.Instance.getPKGameSystem().Event_EmptyOpp -= SetNoOppData;
            GameClient.Instance.getPKGameSystem().Event_GameEnd -= CloseAutoBtn;
            if (PlayerUIManager.Instance != null && PlayerUIManager.Instance.AddPK_Coin != null)
            {
                PlayerUIManager.Instance.AddPK_Coin -= UpdataSpecialBoardMoney;
            }
            
        }
    }
}
