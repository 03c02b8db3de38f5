/*
 * Runs one seat's drill skill on the client, from the drill flying off a crab to the final payout.
 * UseSkill resets the per-use totals and plays a tween that carries the drill object from the crab
 * to a point near the seat's weapon, and then ChangeDrillWeapon swaps in the drill gun. When the
 * gun is loaded, OnWeaponChangeFinished arms the shot after a short delay. The local player fires
 * through PlayerShoot, or automatically after a timeout; other seats fire through SetOtherShoot.
 * SkillDrillObject then feeds hit and explosion results back in, and SetDrillScoreWithExplosion
 * ends the skill after a delay. Update also ends the skill if the exist time runs out before an
 * explosion arrives.
 */
using System.Collections;
using UnityEngine;
using ValriZo;
using DG.Tweening;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillDrill : SkillModel
    {
        #region Setting

        [SerializeField]
        private GameObject   m_DrillObject;     
        /// <summary>
        /// Seconds DoWaitPlayerShoot counts down, one per loop pass, before it fires on the local
        /// player's behalf.
        /// </summary>
        private const  float m_MAX_WAIT_PLAYER_TIME = 30;

        #endregion

        #region Field

        /// <summary>
        /// Set only from the explosion settlement, where it becomes the final amount shown on the
        /// declared board.
        /// </summary>
        private double        m_TotalWin              = 0;
        /// <summary>
        /// Shot gate: set once the drill gun is armed and cleared by ShotHandler, so each arming
        /// produces one shot.
        /// </summary>
        private bool          m_IsReadyToShot         = false;
        /// <summary>
        /// When true, DoPlaySpecialAward waits an extra two seconds before ending the skill.
        /// </summary>
        private bool          m_IsExplosionDeads      = false;
        private bool          m_IsPlayerShooting      = false;
        /// <summary>
        /// Created in UseSkill and set to null on timeout or in UnuseSkill; while null, both the
        /// exist-time check and SetExistTimer do nothing.
        /// </summary>
        private Timer         m_Timer                 = null;
        /// <summary>
        /// Lifetime passed to SetBulletLifeTime when the drill is fired; comes from the server's
        /// "time" value through UseSkill.
        /// </summary>
        private float         m_LiveTime              = 10.00f;
        /// <summary>
        /// Lifetime passed to VisualEffects for the shot effect; nothing in this class changes it.
        /// </summary>
        private float         m_fBulletLifeTime       = 10.00f;
        private Vector3       m_TargetPosition        = Vector3.zero;
        private Vector3       m_OriginScale           = Vector3.zero;
        private Vector2       m_OriginShootPos        = Vector2.zero;
        /// <summary>
        /// Weapon id of the drill gun; OnWeaponChangeFinished ignores load events for any other id.
        /// </summary>
        private int           m_DrillWeaponID         = 54001;
        private const float   m_TOTAL_EXIST_TIME      = 60;
        /// <summary>
        /// While true, Update will not end the skill on timeout.
        /// </summary>
        private bool          m_ReceiveExplosion      = false;
        /// <summary>
        /// Limit compared against m_Timer: 60 seconds from UseSkill, replaced by SetExistTimer.
        /// </summary>
        private float         m_TotalExistTimer;
        private Sequence      m_Seq                   = null;        
        private GameObject    m_DrillGun              = null;        
        private WeaponManager m_WeaponManager         = null;
        private PlayerUIManager m_PlayerUI            = null;
        private SkillDrillObject m_Object             = null;
        /// <summary>
        /// Running coin and odds sums from hit results, reset in UseSkill; SkillDrillObject adds
        /// them to the explosion totals.
        /// </summary>
        private double        m_Coin                  = 0;
        private int           m_odds                  = 0;
        /// <summary>
        /// Server id of the crab fish that granted the drill; -1 until UseSkill runs, and also
        /// handed to the declared board.
        /// </summary>
        private int           m_CrabSid               = -1;

        #endregion

        #region Function


        /// <summary>
        /// The timer is set to null before the skill is removed, so this timeout branch runs only
        /// once.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            //超過存在時間時，移除
            if(m_Timer!=null && m_Timer.IsAbove(m_TotalExistTimer) && m_ReceiveExplosion == false)
            {
                m_Timer = null;
                HideDeclaredBoard();
                UnuseSkill();
            }  
        }

        public int GetCrabID()
        {
            return m_CrabSid;
        }

        public void AddOdds(int odds)
        {
            m_odds += odds;
        }

        public void AddCoins(double coins)
        {
            m_Coin += coins;
        }

        public int GetOdds()
        {
            return m_odds;
        }

        public double GetCoin()
        {
            return m_Coin;
        }

        /// <summary>
        /// Restarts the clock and sets a new limit, but only while a timer exists; before UseSkill
        /// or after a timeout the call has no effect.
        /// </summary>
        public void SetExistTimer(float ExistTime)
        {
            if(m_Timer != null)
            {
                m_Timer     .Reset();
                m_TotalExistTimer = ExistTime;
            }
        }

        public void SetReceiveExplosion(bool received)
        {
            m_ReceiveExplosion = received;
        }
            
        public void SetObject(SkillDrillObject Obj)
        {
            m_Object = Obj;
        }

        //使用鑽頭
        public void UseSkill(Vector3 CrabPos,float LiveTime,int CrabId)
        {
            base.UseSkill();

            // Per-use state is cleared here so that a reused instance does not carry totals from
            // an earlier drill.
            m_Coin                   = 0;
            m_odds                   = 0;
            m_Timer                  = new Timer ();
            m_Timer         .Reset   ();
            m_TotalExistTimer        = m_TOTAL_EXIST_TIME;
            m_ReceiveExplosion       = false;
            m_CrabSid                = CrabId;
            m_LiveTime               = LiveTime;
            m_TotalWin               = 0;
            m_IsExplosionDeads       = false;
            m_WeaponManager          = WeaponManager.Instance;
            m_PlayerUI               = PlayerUIManager.Instance;

            // Destroy removes this subscription; ChangeDrillWeapon can also call the handler
            // directly when the gun is available at once.
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnWeaponChangeFinished;
             
            // For the local seat only: other skills stop, the weapon manager is rented, firing is
            // disabled, UI clicks and bet changes are locked, and special fish are made
            // transparent.
            if(m_IsPlayerSelf)
            {
                StopOtherSkill();
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;
                m_SkillSystem  .SetLockUIClick();
                //媽的之前這麼做 --> 死都要先 Set 進 player ui 的武器判斷才會跳
                m_SkillSystem  .MoveSkill           (true);
                m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = true;

                FishMaintainer.Instance.TransparentSpecialFish(true);
            }          
           
            // Captured here so that the board callback below can tell the local seat from the
            // others.
            bool _IsOtherPlayer  = SeatID != ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();

            // Once the board is ready it gets the crab id, and the award board is refreshed with a
            // value of 10. For the local seat the refresh waits 1.25 seconds; for other seats it
            // happens at once.
            ShowDeclaredBoard(4, "SpecialDeclare_Drill", "drill_title"
                , 0.0f, -1, 0, 0.0f, 0, () =>
                {
                    //必須將寶石鑽頭的蟹ＩＤ傳入看板使用
                    m_DeclaredBoard.id = m_CrabSid;

                    //自己才會有觸發手指移動
                    if (_IsOtherPlayer == false)
                    {
                        DOVirtual.DelayedCall(1.25f, () =>
                        {
                            ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10f);
                            m_DeclaredBoard.isIntial = true;
                        });
                    }
                    else
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10f);
                        m_DeclaredBoard.isIntial = true;
                    }
                });

            m_IsReadyToShot          = false;
            // End point of the flight: the seat's weapon parent plus a (0, ±100, 0) offset run
            // through this object's TransformPoint. Seats 2 and above use -100, and those seats
            // also turn the drill 180 degrees.
            m_TargetPosition         = m_WeaponManager.GetWeaponParent(SeatID).transform.position + transform.TransformPoint(new Vector3(0, (SeatID >= 2)? -100:100,0));
            m_OriginScale            = m_DrillObject.transform.localScale;
            // The punch offset is the drill's resting position with y scaled by 1.2 (y 50 becomes
            // 60). It is read before the drill is moved onto the crab.
            Vector3 _PunchOffset     = m_DrillObject.transform.position;
            _PunchOffset.y          *= 1.2f;
            m_DrillObject.transform.position = CrabPos;
            if (SeatID >= 2)
            {
                m_DrillObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
            }
            m_DrillObject                   .SetActive(false);
            // Timeline: 0.5 s hidden, then shown; a 1 s punch; other skills stopped; a 1 s move to
            // the target, during which the drill scales to 4 over the first 0.5 s and back to its
            // original scale from 0.7 s to 1.0 s; and finally the switch to the drill gun.
            m_Seq                           = DOTween.Sequence();            
            m_Seq.AppendInterval(0.5f)
                 .AppendCallback(() => 
                 { 
                     m_DrillObject.SetActive(true);                    
                 });
            m_Seq.Append(m_DrillObject.transform.DOPunchPosition(_PunchOffset, 1f, 5, 0f, false));
            m_Seq.AppendCallback(() =>
            {
                StopOtherSkill();
            });
            m_Seq.Append(m_DrillObject.transform.DOMove(m_TargetPosition, 1f, false));
            m_Seq.Join(m_DrillObject.transform.DOScale(4f, 0.5f));
            m_Seq.Join(m_DrillObject.transform.DOScale(m_OriginScale, 0.3f).SetDelay(0.7f));
            m_Seq.AppendCallback(() =>                
            {
                ChangeDrillWeapon();
            });
        }

        public override void UnuseSkill()
        {

            // Setting the timer to null stops Update's exist-time check once the skill is being
            // removed.
            m_Timer       = null;

            if (m_IsPlayerSelf)
                FishMaintainer.Instance.TransparentSpecialFish(false);

            // Stops the looping ready sound that OnWeaponChangeFinished starts for other seats.
            AudioManager.Instance.StopSound("drill_ready_other");
            base.UnuseSkill();
        }

        public override void Destroy()
        {
            // Teardown needs the weapon manager, which is only set once UseSkill has run. It
            // removes both event handlers, resets the bullet lifetime and restores the seat's
            // normal gun.
            if (m_WeaponManager != null) 
            {
                m_WeaponManager.ShootCallbackEvent -= ShotHandler;

                if(m_WeaponManager.m_WeaponUIManager[SeatID] != null)
                {
                    m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;
                }
                m_WeaponManager.SetBulletLifeTime(0);
                ChangePlayerWeaponToDefault();
            }

            if(m_IsPlayerSelf)
            {                
                m_SkillSystem  .SetUnLockUIClick();
                m_SkillSystem  .MoveSkill           (false);                
            }
            
            base.Destroy();
        }
        //改回一般武器
        private void ChangePlayerWeaponToDefault()
        {
            // Restores the gun id stored on the player. For the local seat, weapon turning stays
            // blocked for 0.5 s, after which firing, auto-shoot, turning and bet changes are all
            // released.
            ValriZo.Player _Plr = m_GameSystem.getPlayer(SeatID);
            if (_Plr != null)
            {
                int GunID = _Plr.weapon;
                m_WeaponManager.ChangeWeaponUI(SeatID, GunID,false,true);
                m_WeaponManager.SetBulletLifeTime(0);
                if (m_IsPlayerSelf)
                {
                    m_WeaponManager.m_bCanTurnWeapon = false;
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        m_WeaponManager.m_bCanTurnWeapon    = true;
                        m_WeaponManager.RentWeaponManager   (false);
                        m_WeaponManager.m_bPauseAutoShoot   = false;
                        m_WeaponManager.m_bEnableFire       = true;
                        if (m_PlayerUI != null)
                        {
                            m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
                        }
                    });
                }
            }
        }

        //切換成鑽頭槍
        private void ChangeDrillWeapon()
        {
            // The flying drill object is hidden because the drill gun replaces it on screen.
            m_DrillObject.SetActive(false);

            if (m_IsPlayerSelf)
            {
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bPauseAutoShoot=true;
                m_WeaponManager.m_bEnableFire=false;
            }

            if(m_IsPlayerSelf)
            {
                AudioManager.Instance.PlayOneShot("drill_addgun", 1f);
            }
            else
            {
                AudioManager.Instance.PlayOneShot("drill_addgun_other", 0.5f);
            }

            // If ChangeSpecialWeapon returns a gun at once, the finish handler runs now instead of
            // waiting for FinishLoadGunAction.
            m_DrillGun = m_WeaponManager.ChangeSpecialWeapon(SeatID,m_DrillWeaponID,false,false);
            if(m_DrillGun!=null)
                OnWeaponChangeFinished(m_DrillWeaponID);
        }

        private void OnWeaponChangeFinished(int GunID)
        {
            // The weapon UI raises this event for every gun load, so loads of other weapons are
            // skipped.
            if (m_DrillWeaponID != GunID)
                return;

            m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);           
                     
            ValriZo.Player _Plr  = m_GameSystem.getPlayer(SeatID);
            if (_Plr != null)
            {
                // Turns the drill gun toward the fire position of the player's regular weapon.
                m_OriginShootPos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(_Plr.weapon).transform.position;
                m_WeaponManager.SetWeaponTurn(m_OriginShootPos, SeatID);
            }

            if (m_IsPlayerSelf)
            {
                m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).SetSpecialWeapon(this);                
            }

            float _DelayTime = 0.3f;
            // After 0.3 s the shot is armed and a ready sound loops. For the local seat, the press
            // prompt is shown, ShotHandler is subscribed and the auto-fire countdown starts.
            DOVirtual.DelayedCall(_DelayTime,()=>
            {
                m_IsReadyToShot = true;

                if (m_IsPlayerSelf)
                {
                    AudioManager.Instance.PlaySound("drill_ready", true, 1f);
                }
                else
                {
                    AudioManager.Instance.PlaySound("drill_ready_other", true, 0.5f);
                }


                if (m_IsPlayerSelf)
                {
                    SystemMsgManager.Instance.UpdateSystemMsg("SYS_MOUSE_PRESS",ESystemMsgType.SkillShootMsg);
                    m_IsPlayerShooting = false;
                    m_WeaponManager.ShootCallbackEvent += ShotHandler;
                    StartCoroutine(DoWaitPlayerShoot());
                }
            });
        }

        /// <summary>
        /// Stops the lock, violent and both thunder skills, for this seat only.
        /// </summary>
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock         , SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent      , SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder      , SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo   , SeatID);
        }

        //其他人要發射
        public void SetOtherShoot(Vector3 ShootPos,int Seat)
        {
            //等待自己的發射準備完成
            if(m_IsReadyToShot==false)
            {
                // When a remote shot arrives before this client has finished the tween and gun
                // setup, the drill jumps to its end state, the gun is loaded without the load
                // callback, and the shot is armed.
                m_DrillObject.transform .position   = m_TargetPosition;
                m_DrillObject.transform .localScale = m_OriginScale;
                if(m_DrillGun == null)
                {
                    m_DrillObject.SetActive( false);
                    m_DrillGun = m_WeaponManager.ChangeSpecialWeapon(SeatID, m_DrillWeaponID, false, false, false);
                }
                m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);
                m_WeaponManager.SetBulletLifeTime(m_LiveTime);
                m_IsReadyToShot = true;
            }
            StartCoroutine(DoWaitOtherShoot(ShootPos,Seat));
        }

        //等其他人發射準備完成
        private IEnumerator DoWaitOtherShoot(Vector3 ShootPos, int Seat)
        {
            // Polls once per frame until the shot is armed. It then plays the shot effect and
            // calls ShotHandler directly; Seat must equal this drill's SeatID for that call to
            // have any effect.
            while (m_IsReadyToShot == false)
            {
                yield return null;
            }
            m_WeaponManager.VisualEffects(Seat, "", m_DrillWeaponID, m_DrillWeaponID, ShootPos, m_fBulletLifeTime);
            ShotHandler(Seat, m_DrillWeaponID, m_DrillWeaponID, "");
        }

        //等待自己發射          
        private IEnumerator DoWaitPlayerShoot()
        {
            // Counts down once per second. With a limit of 30, an idle player has the drill fired
            // for them after about 30 s.
            float _Time = m_MAX_WAIT_PLAYER_TIME;
            while (_Time > 0 && m_IsPlayerShooting==false)
            {
                yield return new WaitForSeconds(1);
                _Time--;
            }
            if(m_IsPlayerShooting==false)
            {
                // Unsubscribes from mouse release before the forced shot so that a later click
                // cannot trigger PlayerShoot again.
                InputController.Instance.MouseLeftBtnUp -= PlayerShoot;
                PlayerShoot();
            }
        }

        public void PlayerShoot()
        {
            // Returns unless the shot is armed and not yet taken. m_IsPlayerShooting also ends the
            // DoWaitPlayerShoot loop.
            if(m_IsReadyToShot==false)
            {
                return;
            }
            
            if(m_IsPlayerShooting)
            {
                return;
            }

            m_IsPlayerShooting = true;
            m_WeaponManager.SetBulletLifeTime(m_LiveTime);

            // If the shoot prompt is the message on screen it closes after 0.2 s; otherwise it is
            // flagged to close.
            if (SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillShootMsg)
            {
                SystemMsgManager.Instance.OnShowTimeOut(0.2f);
            }
            else
            {
                SystemMsgManager.Instance.SetCloseSkillShootMsg(true);
            }

            InputController.Instance.MouseLeftBtnUp -= PlayerShoot;

            m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).CloseSpecialWeaponShootBtn();

            // The position is taken from the drill gun's fire point and sent to the server.
            // OnShootReceive ignores the echo for the main player's seat, so the effect is played
            // here.
            Vector3 _ShootPos   = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(m_DrillWeaponID).transform.position;
            m_Object.SendShoot(SeatID,_ShootPos.x,_ShootPos.y);
            m_WeaponManager.SetWeaponTurn(_ShootPos, SeatID);
            m_WeaponManager.VisualEffects(SeatID, "", m_DrillWeaponID, m_DrillWeaponID, _ShootPos, m_fBulletLifeTime);
        }

        //有人按下鎮頭發射鈕
        private void ShotHandler(int iSeatID, int iGunType, int iBulletType, string strBullletID)
        {
            // Runs only for this seat while the shot is armed. Unsubscribing and disarming first
            // makes each armed drill handle a single shot.
            if (iSeatID == SeatID && m_IsReadyToShot)
            {
                m_WeaponManager.ShootCallbackEvent -= ShotHandler;
                m_IsReadyToShot = false;
                if (m_IsPlayerSelf)
                {
                    AudioManager.Instance.StopSound("drill_ready");
                    AudioManager.Instance.PlayOneShot("drill_shoot", 1f);
                }
                else
                {
                    AudioManager.Instance.StopSound("drill_ready_other");
                    AudioManager.Instance.PlayOneShot("drill_shoot_other", 0.5f);
                }

                // The gun reference can still be null on the remote path, so it is looked up
                // before being hidden.
                if(m_DrillGun==null)
                {
                    m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);
                }
                m_DrillGun.SetActive(false);

                if (m_IsPlayerSelf)
                {
                    m_WeaponManager.m_bEnableFire = false;
                }
            }
        }

        public void SetDrillScore(Fish2D Fish, double Win, int Odds,float DelayTime=0)
        {
            // Stay time: double and winnings fish use GetFishStayTime, adjusted by
            // GetQueueStayTime; boss and dragon fish use GetFishStayTime directly, overriding the
            // earlier value; every other fish uses 0.
            float _StayTime = 0;
            
            if(FishRules.IsDoubleFish(Fish.kind)||FishRules.IsWinningsFish(Fish.kind))
            {
                _StayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
                _StayTime = GetQueueStayTime(_StayTime);
            }
            if(FishRules.IsBossFish(Fish.kind))
            {
                _StayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
            }
            else if(FishRules.IsDragonFish(Fish.kind))
            {
                _StayTime = FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
            }
            
            // Registers the fish on the declared board, adds a burn effect, sends the award and
            // kills the fish, all with the same stay time.
            AddFishIDToDeclared(Fish.sid);
            m_SkillSystem.CreateDieFishBurneffect(Fish);
            DieFishData dieFish = GetDieFishData(Fish, Win, Odds, (int)SkillType, _StayTime, 0f, m_CrabSid);
            m_SkillSystem.SendShowFishAward(SeatID, dieFish, false, CreditType.skDrillHit, 0f, false);
            Fish.Kill(SeatID,true,_StayTime,3f,(int)SkillType);
        }    

        public void SetExplosionGetDeadFishes()
        {
            m_IsExplosionDeads = true;
        }

        public void SetDrillScoreWithExplosion(double  Credits, double  Wins, int Odds,double ExplosionWin)
        {
            // Wins already includes the hit totals added by SkillDrillObject, so the board shows
            // the full drill payout.
            m_TotalWin = Wins;
            SetDeclaredFinalMoney(m_TotalWin,Odds);
            StartCoroutine(DoPlaySpecialAward(Odds, Credits, ExplosionWin));
        }

        private IEnumerator DoPlaySpecialAward(int Odds,double  Credits,double ExplosionWin)
        {
            // The skill ends 1.25 s after settlement, or 3.25 s when the explosion killed fish,
            // which leaves time for their awards.
            if(m_IsExplosionDeads==true)
            {   
                yield return new WaitForSeconds(2.0f);
            }
            yield return new WaitForSeconds(1.25f);
            UnuseSkill();
        }

        #endregion
    }
}
