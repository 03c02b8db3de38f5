/*
 * Drives the local player's cannon in the PK fish mode. Each frame it counts down the shot timers,
 * aims the gun at the held mouse position and runs a chain of fire checks; when they pass, it
 * plays the shot locally and sends it through FishPK_WeaponSystem. Shots by other seats are taken
 * from m_ShootQueueData one at a time and replayed, spaced by m_fShootGap. A hit reported for the
 * main seat frees one live-bullet slot and goes back to the weapon system as a hit request. Start
 * must run before Update, because it fills the systems, the queues and the seat UI array that
 * Update reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ValriZo;

namespace JallaNia
{
    /// <summary>
    /// Class of controlling weapon
    /// </summary>
    public class FishPK_WeaponManager : WeaponManager
    {
        /// <summary>
        /// Weapon system of the PK mode, fetched in Start; outgoing shot and hit messages go
        /// through it, and its m_UserShootEnd flag stops local firing.
        /// </summary>
        private FishPK_WeaponSystem m_WeaponSys;

        #region AFK
        /// <summary>
        /// Starts true and is cleared by a mouse press; CheckAFK reads it at the end of each
        /// AFK_Time period to pick which total gets that period, then sets it back to true.
        /// </summary>
        private bool isPK_AFK_Flag = true;   
        #endregion


        public FishPK_WeaponManager()
        {
        }


        public override void Awake()
        {
            // Instance is set here and cleared again in OnDestroy.
            Instance = this;
            m_SerialNumber.MaxNumber = 255;
        }

        #region DelayCalllModule
        public override void Start()
        {
            // A missing game system is only logged here; Update then returns early every frame, so
            // no shots are fired or replayed.
            m_GameSystem = GameClient.Instance.getGameSystem();
            if (m_GameSystem == null)
            {
                Debug.LogError("weaponManager get m_GameSystem fail!");
            }


            m_WeaponSys = GameClient.Instance.getPKWeaponSystem();
            if (m_WeaponSys == null)
            {
                Debug.LogError("Get WeaponSystem fail!");
            }
            m_InputController = InputController.Instance;



            // The component is added only while the field is still null, so it is not stacked when
            // the field is already assigned.
            if (m_WeaponLocked == null)
            {
                m_WeaponLocked = gameObject.AddComponent<WeaponLocked>();
            }

            // Must run before DelayInitGun and the first Update, which index m_WeaponUIManager by
            // seat.
            SetWeaponUIManagers();

            // PlayerShoot raises this count and HitFishRequest lowers it; CheckFireRequirements
            // refuses a shot once it reaches 20.
            m_iLiveBulletNum = 0;
            StartCoroutine(DelayInitGun()); ;

            //初始化射擊數據



            m_ShootQueueData = new ShootQueueData[2];
            // Each queue starts with a zero gap countdown, so the first shot queued for it can be
            // replayed on the next Update.
            for (int iplayer = 0; iplayer < m_ShootQueueData.Length; ++iplayer)
            {
                ShootQueueData data = new ShootQueueData();
                data.fShootGapCountdown =  0;
                data.ShootDataList.Clear();
                m_ShootQueueData[iplayer] = data;
            }

            m_bEnableFire = true;


            // A press clears the shot cooldown and marks the player active for CheckAFK; OnDestroy
            // removes this handler.
            InputController.Instance.MouseLeftBtnDown += OnShootWhenMouseDown;
        }

        public override void Update()
        {
            // Unscaled time keeps the cooldown and the one-second shot window running while
            // Time.timeScale changes.
            m_fCurrShootDelay -= Time.unscaledDeltaTime;
            m_fSceDelayTime -= Time.unscaledDeltaTime;

            

            // Countdowns may go below zero; OtherPlayerShoot treats any value at or under zero as
            // ready.
            for (int i = 0; i < m_ShootQueueData.Length; i++)
            {
                if (m_ShootQueueData[i] != null) 
                {
                    m_ShootQueueData[i].fShootGapCountdown -= Time.unscaledDeltaTime;
                }
            }

            int nMainPlayerSeat = -1;
            if(m_GameSystem != null)
            {
                nMainPlayerSeat = m_GameSystem.getMainPlayerSeat();
            }
            else
            {
                // Without a game system the frame ends here, before AFK tracking and the replay of
                // other seats' shots.
                return;
            }

            CheckAFK();

            //射擊
            if (m_InputController.GetMouseLeftBtnPress() || IsAutoShoot || m_bIsSpaceKeyDown)
            {
                // Only a held mouse button updates the aim; auto fire and the space key reuse the
                // last m_vShootPos and m_fRotateAngle.
                if(m_InputController.GetMouseLeftBtnPress())
                {
                    m_vShootPos = m_InputController.GetMousePos();
                    m_fRotateAngle = GetRotateAngle(m_vShootPos, nMainPlayerSeat);
                }

                // This return ends the whole frame when the seat has no UI, so OtherPlayerShoot is
                // skipped as well.
                if (nMainPlayerSeat < 0 || m_WeaponUIManager.Length < nMainPlayerSeat || m_WeaponUIManager[nMainPlayerSeat] == null)
                {
                    return;
                }

                // The gun graphic turns even when the fire checks below refuse the shot.
                if (m_bCanTurnWeapon)
                {
                    m_WeaponUIManager[nMainPlayerSeat].TurnWeaponDirection(m_fRotateAngle);

                }
    
                Player player = m_GameSystem.getMainPlayer();
                // A positive value allows the shot; each negative value tells which check in
                // CheckFireRequirements failed first.
                int iFireRequirements = CheckFireRequirements(player);

                if (iFireRequirements > 0)
                {
                    //發送射擊request

                    if (player != null)
                    {
                        // Set by the weapon system when the server reports a bullet count of zero
                        // for this seat; the checks still run, but no shot is sent.
                        if (!m_WeaponSys.m_UserShootEnd)
                            PlayerShoot(m_vShootPos);
                    }
                    else
                    {
                        Debug.Log("m_GameSystem.getPlayer() error", Debug.PrintLevel.all);
                    }


                    // Tried after each allowed shot until some hint has actually been destroyed.
                    if (!m_bHintDestroyed)
                    {
                        DelayDestroyHint();
                    }
                }
            }
            // Reached only when the frame got past the early returns above.
            OtherPlayerShoot();
        }


        

        #endregion


        /// <summary>
        /// This is used to check whether it fires successfully
        /// </summary>
        private int CheckFireRequirements(Player player)
        {
            //ASK公告維修則無法射擊////////////////////
            if (!m_bEnableFire) return -1;
            //射擊倒數計時
            if (m_fCurrShootDelay > 0) return -2;
            //場上子彈過多限制
            if (m_iLiveBulletNum >= 20)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_MAX", ESystemMsgType.NormaldMsg);
                return -3;
            }
            //未拿到GameSystem主角資料
            if (player == null)
            {
                Debug.Log("CheckFireRequirements  !!! player  ", Debug.PrintLevel.all);
                return -4;
            }

            //1秒超過10槍偵測掛機
            if (m_fSceDelayTime > 0)
            {
                // The count rises only for shots that passed the earlier checks. Example with a
                // limit of 10: the first shot opens a one-second window with count 1, shots two to
                // ten pass, and the eleventh inside that second returns -5 until Update runs the
                // window out.
                if (++m_iOneSceShootCount > m_ONE_SCE_SHOOT_MAX_COUNT)
                {
                    return -5;
                }
            }
            else
            {
                m_iOneSceShootCount = 1;
                m_fSceDelayTime = 1;
            }

            //出現"網路有異......"時無法射擊
            if (PopWindow_Global.Instance.WarningPanel.activeSelf)
            {
                // This check comes after the shot was counted in the one-second window, so a shot
                // refused here still uses up a slot in it.
                SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_NET", ESystemMsgType.NormaldMsg);
                return -8;
            }

            return 1;
        }

        #region DelayCalllModule
        /// <summary>
        /// Keeps retrying one frame later until four seat UI managers exist; only one retry is
        /// started per check, however many slots are still null.
        /// </summary>
        IEnumerator DelayInitGun()
        {
            yield return null;
            // Nothing is assigned here; the chain of retries ends once the array has at least four
            // entries and the first four are non-null.
            if (m_WeaponUIManager.Length < 4)
            {
                StartCoroutine(DelayInitGun());
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (m_WeaponUIManager[i] == null)
                    {
                        StartCoroutine(DelayInitGun());
                        break;
                    }
                }
            }
        }
        #endregion


        public void DelayDestroyHint()
        {   
            // Destroys every active hint; m_bHintDestroyed is set only if at least one hint was
            // active, so Update keeps calling this until one is found.
            for (int i = 0; i < m_MainGameHandler.GetUserInfoHandler().Length; ++i)
            {
                UserInfoHandler uInfoHandler = m_MainGameHandler.GetUserInfoHandler(i);
                if (uInfoHandler != null && uInfoHandler.GetHintActive())
                {
                    uInfoHandler.DestroyHint();
                    m_bHintDestroyed = true;
                }  
            }
        }

        /// <summary>
        /// Callback when the hit fish request is initiated
        /// </summary>
        /// <param name="strBulletID">bullet id.</param>
        /// <param name="iBulletType">bullet type.</param>
        /// <param name="dieFishList">server ids of the hit fishes.</param>
        /// <param name="iSeatID">Serial number of this user</param>
        public override void HitFishRequest( string strBulletID, int iBulletType, List<int> dieFishList, int iSeatID)
        {

            // Hits for other seats are ignored; only the main seat's bullets are counted and sent.
            if (iSeatID != m_GameSystem.getMainPlayerSeat())
                return;

            // Lowered before the empty-list check, so a bullet that hit nothing still frees its
            // live-bullet slot.
            m_iLiveBulletNum--;

            if (dieFishList == null || dieFishList.Count == 0)
            {
                Debug.LogError("HitFishRequest dieFishList is null or empty ");
                return;
            }

            //send message to server
            if (iSeatID == m_GameSystem.getMainPlayerSeat())
            {
                m_WeaponSys.SendHitRequest(strBulletID, iBulletType, dieFishList);
            }
        }

        #region fire
        public override void PlayerShoot(Vector2 vShootPos, int iBulletType = -1)
        {
            int mSeatID = m_GameSystem.getMainPlayerSeat();

            // The cooldown starts even when m_bLockSkill later blocks the effect and the message.
            m_fCurrShootDelay = m_fShootGap;
            int iWeaponType = m_GameSystem.getMainPlayer().weapon;

            Player player = Global.Instance.GameClient().getGameSystem().getMainPlayer();

            if (player != null)
            {
                // With no bullet type given, the player's current weapon becomes the bullet type.
                // In both branches below iWeaponType ends equal to player.weapon; only iBulletType
                // can keep a value given by the caller.
                if (iBulletType == -1)
                {
                    iBulletType = player.weapon;
                }
                if (iBulletType == -1)
                {
                    iWeaponType = iBulletType;
                }
                else
                {
                    iWeaponType = player.weapon;
                }
            }
            else
            {
                Debug.LogError("m_GameSystem.getPlayer(" + m_GameSystem.getMainPlayerSeat() + ") = null");
            }

            // The same ID goes into the local effect and into the shoot message.
            string sBulletID = CreateBulletID(mSeatID);

            //== //技能鎖定==
            if (m_bLockSkill)
            {
            }
            else 
            {
                // Effect, then message, then the live count, which HitFishRequest lowers again.
                VisualEffects(mSeatID, sBulletID, iWeaponType, iBulletType, vShootPos);
                HandleShootNetwork(vShootPos, sBulletID);
                m_iLiveBulletNum++;
                if(AudioManager.Instance != null)
                    AudioManager.Instance.PlayOneShot("03_shoot", 1f);
            }
        }

        private void HandleShootNetwork(Vector2 vShootPos, string sBulletID, int target = -1)
        {

            // Coordinates are truncated toward zero for the message, so 120.9 becomes 120.
            m_WeaponSys.Shoot((int)vShootPos.x, (int)vShootPos.y, sBulletID);
        }

        /// <summary>
        /// Steps the aim by isRight degrees and clamps it to -90..90. Seats 2 and up see the table
        /// flipped, so the step is subtracted and the angle is wrapped into -180..180 first: from
        /// 350 with isRight 1, 349 % 360 is 349, and minus 360 gives -11. Seat 0 from 85 with
        /// isRight 10 gives 95, clamped to 90.
        /// </summary>
        private float GetRotateAngleForKeyBoard(int isRight)
        {
            int iMainPlayerSeat = m_GameSystem.getMainPlayerSeat();
            bool bReverseScreen = iMainPlayerSeat >= 2;

            float screenClamp = 90;
            float currentRotateAngle = m_fRotateAngle;
            if (bReverseScreen)
            {
                currentRotateAngle -= isRight;
                currentRotateAngle %= 360;

                if (currentRotateAngle > 180)
                    currentRotateAngle -= 360;

                if (currentRotateAngle > screenClamp)
                    currentRotateAngle = screenClamp;

                if (currentRotateAngle < -screenClamp)
                    currentRotateAngle = -screenClamp;
            }
            else
            {
                currentRotateAngle += isRight;

                if (currentRotateAngle > screenClamp)
                    currentRotateAngle = screenClamp;

                if (currentRotateAngle < -screenClamp)
                    currentRotateAngle = -screenClamp;
            }

            return currentRotateAngle;
        }
        #endregion fire


        /// <summary>
        /// Returns the offset from the seat's gun base to the shot position. Example: base (100,
        /// 50) and target (300, 200) give (200, 150).
        /// </summary>
        Vector2 GetShootDirection(Vector2 vShootPos, int iSeatID)
        {
            float fDirX = -m_WeaponUIManager[iSeatID].GetGunBasePos().x;
            float fDirY = -m_WeaponUIManager[iSeatID].GetGunBasePos().y;


            return new Vector2(vShootPos.x + fDirX, vShootPos.y + fDirY);
        }
        /// <summary>
        /// Plays at most one queued shot per queue per frame, after that queue's gap has run out.
        /// The oldest entry is used with only its first bullet ID, and the weapon comes from the
        /// seat's current player data, not from the queued shot.
        /// </summary>
        void OtherPlayerShoot()
        {
            for (int i = 0; i < m_ShootQueueData.Length; i++)
            {
                if (m_ShootQueueData[i].fShootGapCountdown <= 0 && m_ShootQueueData[i].ShootDataList.Count > 0 && OtherPlayerEnableShoot(i))
                {
                    ShootData data = m_ShootQueueData[i].ShootDataList[0];
                    PlayerUICtrl UICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(i);
                    // The gap restarts only when an effect was played; without a UI control the
                    // entry is dropped with no delay.
                    if (UICtrl != null)
                    {
                        int weapon = ValriZo.GameClient.Instance.getGameSystem().getPlayer(i).weapon;
                        VisualEffects(i, data.sBulletID[0], weapon, weapon, data.vShootPos);
                        m_ShootQueueData[i].fShootGapCountdown = m_fShootGap;
                    }
                    m_ShootQueueData[i].ShootDataList.Remove(data);
                }
            }
        }

        /// <summary>
        /// While the seat has a drill, electric or fire storm skill active, its queued shots stay
        /// in the queue.
        /// </summary>
        bool OtherPlayerEnableShoot(int seat)
        {
            if (GetSkillType(ESkillType.Drill, seat) || GetSkillType(ESkillType.Electric, seat) || GetSkillType(ESkillType.FireStorm, seat))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Seats 0 and 1 accept angles from -90 to 90 inclusive; seats 2 and up accept only angles
        /// of size 90 or more. Example: 45 passes for seat 1 and fails for seat 2, and exactly 90
        /// passes for both.
        /// </summary>
        private bool CheckWeaponTurnDirection(float fRotateAngle, int iSeatID, int mainPlayerSeat)
        {
            
            //Clamp Angle for TwoPlayer Mode
            {
                if (iSeatID < 2)
                {
                    if (fRotateAngle > 90 || fRotateAngle < -90)
                    {
                        return false;
                    }
                }
                else
                {
                    if (fRotateAngle < 90 && fRotateAngle > -90)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Assign reference to WeaponUIManagers
        /// </summary>
        private void SetWeaponUIManagers()
        {
            // Returns before the array is created.
            if (m_MainGameHandler == null)
            {
                Debug.LogError("MainGameHandler missing");
                return;
            }

            // One slot per user info handler, slot i holding handler i's WeaponUIManager; Update
            // and GetShootDirection index it by seat.
            m_WeaponUIManager = new WeaponUIManager[m_MainGameHandler.GetUserInfoHandler().Length];
            for (int i = 0; i < m_MainGameHandler.GetUserInfoHandler().Length; ++i)
            {
                m_WeaponUIManager[i] = m_MainGameHandler.GetUserInfoHandler(i).m_WeaponUIManager;
            }


            // An empty array or any null slot starts the retry coroutine instead of failing.
            if (m_WeaponUIManager.Length <= 0 || System.Array.Exists(m_WeaponUIManager, w => w == null))
            {
                StartCoroutine(DelayGetWeaponUIManagers());
            }
        }

        /// <summary>
        /// Retries for up to 60 frames, refilling every slot from the handlers each frame, and
        /// stops early only when exactly four slots are non-null. Frames in which no slot is
        /// missing are just counted. A success on the first retry logs frame 0, because the break
        /// skips the increment.
        /// </summary>
        IEnumerator DelayGetWeaponUIManagers()
        {
            int count = 0;
            bool getWeaponUI = false;

            while (count < 60)
            {
                yield return null;
                if (m_WeaponUIManager.Length<=0 || System.Array.Exists(m_WeaponUIManager, w => w == null))
                {
                    int filledSeats = 0;
                    for (int i = 0; i < m_MainGameHandler.GetUserInfoHandler().Length; ++i)
                    {
                        m_WeaponUIManager[i] = m_MainGameHandler.GetUserInfoHandler(i).m_WeaponUIManager;
                        if (m_WeaponUIManager[i] != null)
                            filledSeats++;
                    }
                    if (filledSeats == 4)
                    {
                        getWeaponUI = true;
                        break;
                    }
                }
                count++;
            }
            if (!getWeaponUI)
            {
                Debug.LogError("GetWeaponUIManager Fail");
            }
            else
            {
                Debug.Log("Got WeaponUIManager at frame: " + count, Debug.PrintLevel.all);
            }
        }

        /// <summary>
        /// Debug
        /// </summary>
        private void CheckDataReferences()
        {
            if (m_WeaponUIManager.Length <= 0)
            {
                Debug.LogError("WeaponUIManager length invalid");
            }
            for (int i = 0; i < m_WeaponUIManager.Length; i++)
            {
                if (m_WeaponUIManager[i] == null)
                {
                    Debug.LogError("WeaponUIManager[" + i + "] reference missing");
                }
            }
        }

        /// <summary>
        /// Adds and initialises a WeaponDrill only when the object has none; if one already exists,
        /// m_WeaponDrill is not assigned here.
        /// </summary>
        void AddWeaponCtrls()
        {
            if (gameObject.GetComponent<WeaponDrill>() == null)
            {
                m_WeaponDrill = gameObject.AddComponent<WeaponDrill>();
                m_WeaponDrill.Init(this);
            }
        }



        void OnShootWhenMouseDown()
        {
            // Clearing the cooldown lets a new press fire on the next Update, even if the previous
            // shot's gap has not run out.
            Global.Instance.m_LastClickShootTime = Time.time;
            m_fCurrShootDelay = 0;

            isPK_AFK_Flag = false;
        }

        void CheckAFK()
        {
            // A period of zero or less turns AFK tracking off.
            if (AFK_Time <= 0)
            {
                return;
            }
            // Unlike the shot timers, this uses scaled time, so it slows or stops with
            // Time.timeScale.
            m_AFK_TimeCoolDown -= Time.deltaTime;

            // At each period end the whole period goes to one total. Example with AFK_Time 5: a
            // click at second 2 clears the flag, so at second 5 m_NoAFKCountTime grows by 5; a
            // period with no click adds 5 to m_AFKCountTime.
            if (m_AFK_TimeCoolDown <= 0)
            {
                if (isPK_AFK_Flag)
                {
                    m_AFKCountTime += AFK_Time;
                }
                else
                {
                    m_NoAFKCountTime += AFK_Time;
                }
                m_AFK_TimeCoolDown = AFK_Time;
                isPK_AFK_Flag = true;
            }
        }


        private void OnDestroy()
        {
            // The null check covers a missing input controller when unsubscribing.
            Instance = null;
            if (InputController.Instance != null)
            InputController.Instance.MouseLeftBtnDown -= OnShootWhenMouseDown;
        }
    }
}
