/*
 * Runs one seat's FireStorm skill from intro to payout. UseSkill, or SetSynFireStormStatus when
 * joining a run already in progress, resets the run state and leads through ChangeFireStormWeapon
 * to OnWeaponChangeFinished, which loads the scoring board and enables firing. Update then fires
 * automatically for the local player, replays shots queued for other seats, and ends the skill if
 * no explosion is acknowledged within the time limit. When the board's time runs out, firing
 * stops; once SetFireStormScoreWithExplosion has stored the totals, ShowWinBoard shows the result,
 * EventAfterAward pays coins and calls UnuseSkill, and Destroy restores the normal weapon and UI
 * locks.
 */
using ValriZo;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JallaNia
{
    public class SkillFireStorm : SkillModel
    {
        /// <summary>
        /// When set to true, Update's timeout check no longer ends the skill, so an acknowledged
        /// run finishes through the win board instead.
        /// </summary>
        public void SetReceiveExplosion(bool received)
        {
            m_ReceiveExplosion = received;
        }
        /// <summary>
        /// Manual-shot threshold: PlayerShoot sends a shot to the server only while the per-second
        /// manual count is below m_LEGAL_NUMBER - 6, so the default 9 lets the first 3 manual shots
        /// of each window be sent. UseSkill replaces it with bullet_limit only on GameLevel_1; on
        /// other levels it keeps its current value.
        /// </summary>
        private int m_LEGAL_NUMBER = 9;
        private const int m_MAXSHOOT_NUMBER = 6;    // 手動可發射的子彈數量, 溝通後定6發
        /// <summary>
        /// Seconds between automatic shots. Update reloads m_ShootDelay with it, which gives about
        /// 6.25 attempts per one-second m_WaitSec window; PlayerAutoShoot sends at most
        /// m_MAXSHOOT_NUMBER (6) of them to the server.
        /// </summary>
        private const float m_AUTOSHOOT_NUMBER = 0.16f;     // 超武自動發射子彈的間隔
        /// <summary>
        /// Seconds between replays of other seats' queued shots; SetFireStormScore also uses it as
        /// the delay before a multiplier item drops.
        /// </summary>
        private const float m_OTHER_SHOOT_TIME = 0.1f;
        private float m_ShootDelay = 0;
        /// <summary>
        /// Length of the counting window. When it reaches zero, Update refills it to one second and
        /// zeroes both shot counters, so the automatic limit of 6 and the manual limit of
        /// m_LEGAL_NUMBER - 6 apply per second.
        /// </summary>
        private float m_WaitSec = 1.0f;

        private int m_CurrentAutoShootNumber = 0; // 紀錄超武自動發射子彈數量
        private int m_CurrentShootNumber = 0; // 紀錄超武手動發射子彈數量
        private FireStormUI m_FireStormUI = null;
        private SkillFireStormObject m_Object = null;
        private FireStormReward m_FireStormReward = null;
        private int m_FireStormWeaponID = 54002;
        private WeaponManager m_WeaponManager;
        private Timer m_Timer;
        private const float m_TOTAL_EXIST_TIME = 90; // 若接不到爆炸的ack 90秒後, 自動移除
        /// <summary>
        /// Copied from m_TOTAL_EXIST_TIME at each start and compared against m_Timer in Update.
        /// </summary>
        private float m_TotalExistTimer = 0;
        private float m_TimeLeft = 0;
        private int m_bet;
        private bool m_ReceiveExplosion = false; // 接受零分的to 如果接到零分的to 90秒內被接受 不會進行timeout結束流程 (結果飛機沒有爆炸 但是秒數結束 玩家收到0分) 
        private bool m_IsReadyToShot = false; // 表演時間過 真正可以開始連射
        private bool m_IsAutoShoot = false;

        /// <summary>
        /// First-in, first-out queue of shots reported for other seats. OtherShoot fills it and
        /// Update drains one entry per m_OTHER_SHOOT_TIME. UnuseSkill sets it to null, and UseSkill
        /// builds a new one.
        /// </summary>
        private List<BulletFireStormData> m_OtherShootData = new List<BulletFireStormData>();
        /// <summary>
        /// One queued remote shot: the target position and the seat that fired it.
        /// </summary>
        private struct BulletFireStormData
        { 
            public Vector2 Vect;
            public int SeatID;
        }
        /// <summary>
        /// Bullets currently in flight for this seat. Each fired or replayed shot adds one and
        /// BulletHit removes one, never going below zero. Firing is refused once the count reaches
        /// m_MAX_BULLET.
        /// </summary>
        private int m_Current_Bullet_Count = 0;
        /// <summary>
        /// The point the skill object moves to during the intro, computed in UseSkill from the
        /// seat's weapon position.
        /// </summary>
        private Vector3 m_TargetPosition = Vector3.zero;
        private Vector2 m_OriginShootPos = Vector2.zero;
        //----主角發射的位置
        private Vector3 m_BulletFirePos = Vector3.zero;

        [SerializeField]
        GameObject m_GunObject;
        private int m_MAX_BULLET = 30;
        private PlayerUIManager m_PlayerUI;
        private GameObject m_PlayerScoringBoard;
        private GameObject m_FireStormResult;
        private Sequence m_Seq;
        private GameObject m_FireGun;

        /// <summary>
        /// Values from SetSynFireStormStatus, held until OnWeaponChangeFinished creates the scoring
        /// board. isSyn selects them over the UseSkill values and skips the ready delay. syn_seat
        /// is also set by UseSkill and chooses the board offset for other players.
        /// </summary>
        private bool isSyn = false;
        private int syn_mult = 0;
        private float syn_timeleft = 0;
        private int syn_bet = 0;
        private double syn_score = 0;
        private int syn_seat = 0;

        /// <summary>
        /// Settlement totals stored by SetFireStormScoreWithExplosion and read by ShowWinBoard and
        /// EventAfterAward.
        /// </summary>
        private int Result_Odds;
        private double Result_WinScore;
        private int Result_Multi=1;
        private float m_AddScoreCountTime;

        /// <summary>
        /// Two sets of four title sprites. UseSkill copies indices 0-3 into m_FireStormLang, or 4-7
        /// when the language is CHS.
        /// </summary>
        [SerializeField]
        private Sprite[] m_LangSprite = new Sprite[8];

        [SerializeField]
        private SpriteRenderer[] m_FireStormLang = new SpriteRenderer[4];

        private string m_BulletID = "0";

        /// <summary>
        /// ServerSettleFlag is set by SetFireStormScoreWithExplosion and lets Update show the win
        /// board as soon as the UI has ended. m_WinBoardShowFlag makes ShowWinBoard run once per
        /// run and stops Update's end checks afterwards.
        /// </summary>
        private bool ServerSettleFlag = false;
        private bool m_WinBoardShowFlag = false;

        protected override void Update()
        {
            base.Update();
            // Timeout: once the timer passes m_TotalExistTimer, the skill ends unless
            // SetReceiveExplosion(true) was called. The timer starts at each run and is restarted
            // by ShowWinBoard. UnuseSkill nulls m_Timer, so this check then stops.
            if (m_Timer != null)
            {
                if (m_Timer.IsAbove(m_TotalExistTimer) && !m_ReceiveExplosion)
                {
                    Debug.LogError("FireStorm declare TimeOut");
                    HideDeclaredBoard();
                    UnuseSkill();
                }
            }
            // Local automatic fire. Both countdowns run on frame time: with m_ShootDelay at 0.16
            // and m_WaitSec at 1, a shot is attempted about every 0.16 s and the shot counters are
            // cleared every second.
            if (m_IsAutoShoot && m_IsPlayerSelf)
            {
                m_WaitSec -= Time.deltaTime;
                m_ShootDelay -= Time.deltaTime;

                if (m_WaitSec <= 0)
                {
                    m_WaitSec = 1f;
                    m_CurrentAutoShootNumber = 0;
                    m_CurrentShootNumber = 0;
                }
                if (m_ShootDelay <= 0)
                {
                    m_ShootDelay = m_AUTOSHOOT_NUMBER;

                    // At 30 bullets in flight the shot is skipped and a message is shown.
                    // m_ShootDelay was already refilled, so the next attempt comes 0.16 s later.
                    // The early return also skips the remaining end-of-run checks for this frame.
                    if (m_Current_Bullet_Count >= m_MAX_BULLET)
                    {
                        SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_MAX", ESystemMsgType.NormaldMsg);
                        return;
                    }
                    PlayerAutoShoot();
                }
            }
            // Remote seats: one queued shot is replayed every 0.1 s while fewer than m_MAX_BULLET
            // are in flight, and excess shots wait in the queue. Each replay uses bullet id "0",
            // the id local shots use when they are not sent to the server.
            if (m_IsPlayerSelf == false && m_IsReadyToShot == true)
            {
                m_ShootDelay -= Time.deltaTime;

                if (m_ShootDelay <= 0 && m_OtherShootData.Count > 0 && m_Current_Bullet_Count < m_MAX_BULLET)
                {
                    m_ShootDelay = m_OTHER_SHOOT_TIME;
                    m_WeaponManager.VisualEffects(m_OtherShootData[0].SeatID, "0", m_FireStormWeaponID, m_FireStormWeaponID, m_OtherShootData[0].Vect, 0);
                    m_OtherShootData.RemoveAt(0);
                    m_Current_Bullet_Count += 1;
                }
            }
            if (m_WinBoardShowFlag )
            {
                return;
            }
            // m_FireStormUI is null until the board prefab loads, and again after UnuseSkill, so
            // nothing below runs without an active board.
            if (m_FireStormUI == null)
            {
                return;
            }
            // Time is up. ShowResultScore stops firing, and only its first call acts. The win
            // board then waits for both the server totals and the UI end; if the UI time falls
            // below -30 without them, the board is shown with the stored totals instead.
            if (m_FireStormUI.GetUITime() <= 0)
            {
                ShowResultScore();
                if (ServerSettleFlag && m_FireStormUI.IsUIEnd() == true)
                {
                    m_WinBoardShowFlag = true;
                    ShowWinBoard();
                }
                else
                {
                    if (m_FireStormUI.GetUITime() < -30.0f)
                    {
                        //30秒都沒有送出來代表爆炸有問題 用0分顯示
                        m_WinBoardShowFlag = true;
                        ShowWinBoard();
                    }
                }
            }
        }
        ////===================================================== SkillFireStorm.prefab 控制
        public void SetObject(SkillFireStormObject Obj)
        {
            m_Object = Obj;
        }
        /// <summary>
        /// Starts a run for this seat. It resets counters and flags, stops other skills and locks
        /// firing for the local player, then queues the DOTween intro. The intro waits 2.0 s, shows
        /// the gun (with the change sound 0.6 s later), waits 3.3 s, calls StopOtherSkill, rotates
        /// for 0.5 s, moves for 0.5 s, pauses 0.5 s and steps 37 units in 0.2 s.
        /// ChangeFireStormWeapon therefore runs about 7.0 s after the call, and the gun is hidden
        /// 0.5 s after that.
        /// </summary>
        public void UseSkill(Vector3 FishPos, float LiveTime,int bet, int seat, int bullet_limit)
        {
            base.UseSkill();
            //--------------時間
            m_TotalExistTimer = m_TOTAL_EXIST_TIME;
            m_Timer = new Timer();
            m_Timer.Reset();

            m_ReceiveExplosion = false;
            ServerSettleFlag = false;
            m_WinBoardShowFlag = false;
            isSyn = false;

            //----剩餘操作時間
            m_TimeLeft = LiveTime;
            m_bet = bet;
            syn_seat = seat;
            m_Current_Bullet_Count = 0;


            // A fresh queue each run, because UnuseSkill leaves m_OtherShootData null.
            m_OtherShootData = new List<BulletFireStormData>();

            m_WeaponManager = WeaponManager.Instance;

            // Local player only: renting the weapon manager and disabling normal fire stop regular
            // shooting during the skill.
            if (m_IsPlayerSelf)
            {
                //超武出來停止器他技能
                m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
                m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
                m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);
                m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID);

                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;

            }

            // The manual limit comes from bullet_limit only on GameLevel_1.
            if (GameLogic_Lobby.Instance != null)
            {
                if (GameLogic_Lobby.Instance.gameLevel == GameLogic.GameLevelType.GameLevel_1)
                {
                    m_LEGAL_NUMBER = bullet_limit;
                }
            }

            m_CurrentShootNumber = 0;
            m_CurrentAutoShootNumber = 0;

            m_PlayerUI = PlayerUIManager.Instance;
            //-------------------------超武統計
            Global.Instance.m_HitCount = 0;
            Global.Instance.m_ShootCount = 0;
            Global.Instance.m_TotalTime = m_TimeLeft;

            
            // Offset 0 selects the first four sprites, and offset 4 selects the CHS set.
            int index = 0;

            if (LanguageManager.Instance.GetLanguage() == "CHS")
            {
                index += 4;
            }
            for (int i = 0; i < 4; i += 1)
            {
                m_FireStormLang[i].sprite = m_LangSprite[i + index];
            }

            //-----鎖上跟改fish透明
            if (m_IsPlayerSelf)
            {
                // These locks are released in Destroy; fish transparency is reverted in
                // UnuseSkill.
                m_SkillSystem.SetLockUIClick();
                m_SkillSystem.MoveSkill(true);
                m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = true;
                UnitySteer2D.Behaviors.FishMaintainer.Instance.TransparentFireStormFish(true);
            }
            // OnWeaponChangeFinished also runs when this seat's gun finishes loading, and Destroy
            // removes this handler. The handler ignores any gun other than m_FireStormWeaponID.
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnWeaponChangeFinished;
            m_IsReadyToShot = false;
            // Intro target: the seat's weapon position plus the transformed offset (0, 100, 0), or
            // (0, -100, 0) for seats 2 and above.
            m_TargetPosition = m_WeaponManager.GetWeaponParent(SeatID).transform.position + transform.TransformPoint(new Vector3(0, SeatID >= 2 ? -100 : 100, 0));

            Vector3 Pos = m_GunObject.transform.position;
            Pos.y *= 2;
            // The gun starts at the fish position. It is flipped 180 degrees when the main player
            // sits at seat 2 or above, and stays hidden until the sequence shows it.
            m_GunObject.transform.position = FishPos;
            if (m_GameSystem.getMainPlayerSeat() >= 2)
            {
                m_GunObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
            }
            m_GunObject.SetActive(false);
            m_Seq = DOTween.Sequence();
            m_Seq.AppendInterval(2.0f);
            m_Seq.AppendCallback(() =>
            {
                m_GunObject.SetActive(true);
                DOVirtual.DelayedCall(0.6f, () =>{ PlayChangeAudio(); });
            });
            m_Seq.AppendInterval(3.3f);
            m_Seq.AppendCallback(() =>
            {
                StopOtherSkill();
            });
            // Turns the gun to 180 degrees for seats 2 and above, or to 0 degrees for the others,
            // before moving it.
            if (SeatID >= 2)
            {
                m_Seq.Append(m_GunObject.transform.DORotateQuaternion(Quaternion.Euler(0, 0, 180), 0.5f));
            }
            else
            {
                m_Seq.Append(m_GunObject.transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.5f));
            }
            m_Seq.Append(transform.DOMove(m_TargetPosition, 0.5f));
            m_Seq.AppendInterval(0.5f);
            // Final 0.2 s step of 37 units, opposite in sign to the 100-unit target offset; the
            // weapon is swapped right after it.
            m_Seq.Append(transform.DOMove(m_TargetPosition + new Vector3(0, SeatID >= 2 ? 37 : -37, 0), 0.2f).SetEase(Ease.InOutQuint));
            m_Seq.AppendCallback(ChangeFireStormWeapon);
            m_Seq.AppendInterval(0.5f);
            m_Seq.AppendCallback(() =>
            {
                m_GunObject.SetActive(false);
            });
        }

        /// <summary>
        /// Swaps this seat's gun to the FireStorm weapon. For the local player it first rents the
        /// weapon manager, pauses auto-shoot and disables fire again. A non-null result from
        /// ChangeSpecialWeapon calls OnWeaponChangeFinished directly; otherwise that call comes
        /// only through the FinishLoadGunAction handler.
        /// </summary>
        private void ChangeFireStormWeapon()
        {
            if (m_IsPlayerSelf)
            {
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bPauseAutoShoot = true;
                m_WeaponManager.m_bEnableFire = false;
            }

            if (m_WeaponManager.ChangeSpecialWeapon(SeatID, m_FireStormWeaponID, false, false, false) != null)
            {
                OnWeaponChangeFinished(m_FireStormWeaponID);
            }
            Debug.Log("[FireStorm] ChangeFireStormWeapon ", Debug.PrintLevel.all);
        }

        /// <summary>
        /// Builds the run once the FireStorm gun is in place. The scoring board loads
        /// asynchronously under the seat's UI and supplies m_FireStormUI. A resumed run initialises
        /// it from the syn values and starts firing at once; otherwise it starts with multiplier 1
        /// and score 0. A fresh run shows the declare board, enables firing 2.8 s later (hooking
        /// PlayerShoot to mouse release for the local player) and hides the declare board at 4.1 s.
        /// The 2.8 s callback reads m_FireStormUI, so it depends on the load having finished by
        /// then.
        /// </summary>
        private void OnWeaponChangeFinished(int GunID)
        {
            if (m_FireStormWeaponID != GunID)
            {
                return;
            }
            m_FireGun = m_WeaponManager.GetGunObject(m_FireStormWeaponID, SeatID);

            Debug.Log("[FireStorm] OnWeaponChangeFinished ", Debug.PrintLevel.all);

            Player player = m_GameSystem.getPlayer(SeatID);
            if (player != null)
            {
                SourceManager.Instance.Load("games", "FireStorm_Board", (UnityEngine.Object boardPrefab) =>
                {
                    PlayerUICtrl pUICtrl = m_PlayerUI.GetPlayerUICtrl(SeatID);
                    m_PlayerScoringBoard = Instantiate(boardPrefab, pUICtrl.gameObject.transform) as GameObject;
                    m_PlayerScoringBoard.transform.localScale = new Vector3(1, 1, 1);

                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlaySound("Firestorm_fit");
                    }

                    // The local board sits on the bet board with the bet button hidden. Other
                    // seats' boards move 5 units down (top) or up (bottom) unless syn_seat is 2 or
                    // above, and top-side boards are flipped.
                    if (m_IsPlayerSelf)
                    {
                        pUICtrl.BetBtnSetActive(false);
                        m_PlayerScoringBoard.transform.position = pUICtrl.GetPlayerBetBoardPos();
                    }
                    else
                    {
                        if (pUICtrl.GetPlayerIsTop())
                        {
                            m_PlayerScoringBoard.transform.position = pUICtrl.GetPlayerBetBoardPos() + new Vector3(0, syn_seat >= 2 ? 0 : -5, 0);
                            m_PlayerScoringBoard.transform.localRotation = new Quaternion(180, 0, 0, 0);
                        }
                        else
                        {
                            m_PlayerScoringBoard.transform.position = pUICtrl.GetPlayerBetBoardPos() + new Vector3(0, syn_seat >= 2 ? 0 : 5, 0);
                        }
                    }
                    m_FireStormUI = m_PlayerScoringBoard.GetComponent<FireStormUI>();
                    // A resumed run skips the declare board and the ready delay. PlayerShoot is
                    // not hooked to mouse release here, so only automatic fire runs.
                    if (isSyn)
                    {
                        m_FireStormUI.Init(syn_timeleft, syn_bet, m_IsPlayerSelf, pUICtrl.GetPlayerIsTop(), syn_mult, syn_score, SeatID);
                        m_IsReadyToShot = true;
                        m_IsAutoShoot = true;
                        m_FireStormUI.TimeLeft(syn_timeleft);
                    }
                    else
                    {
                        m_FireStormUI.Init(m_TimeLeft, m_bet, m_IsPlayerSelf, pUICtrl.GetPlayerIsTop(), 1, 0, SeatID);
                    }

                    Debug.Log("[FireStorm] FireStorm_Board ", Debug.PrintLevel.all);
                });

                if (!isSyn)
                {
                    ShowDeclaredBoard(6, "SpecialDeclare_FireStorm", "Firestorm_freegame", 0, -1, 0, 0, 0, () =>
                    {

                    });

                    if (m_IsPlayerSelf)
                    {
                        if (AudioManager.Instance != null)
                        {
                            AudioManager.Instance.PlaySound("ready");
                        }
                    }
                    float time = 2.8f;
                    DOVirtual.DelayedCall(time, () =>
                    {
                        m_IsReadyToShot = true;
                        m_IsAutoShoot = true;
                        m_FireStormUI.TimeLeft(m_TimeLeft);
                        if (m_IsPlayerSelf)
                        {
                            if (AudioManager.Instance != null)
                            {
                                AudioManager.Instance.PlaySound("go");
                            }
                            InputController.Instance.MouseLeftBtnUp += PlayerShoot;
                        }
                    });
                    DOVirtual.DelayedCall(time + 1.3f, () =>
                    {
                        HideDeclaredBoard();
                    });
                }
            }
            else
            {
                // With no player at this seat, the run ends at once.
                Debug.LogError("[FireStorm Error] Player SeatID " + SeatID + "  isNull");
                HideDeclaredBoard();
                UnuseSkill();
            }

        }


        public void PlayChangeAudio()
        {
            if (AudioManager.Instance != null)
            {

                AudioManager.Instance.PlaySound("Firestorm_change");
            }
        }
        /// <summary>
        /// Manual shot on mouse release, counted together with automatic shots toward m_MAX_BULLET.
        /// Only the first m_LEGAL_NUMBER - 6 manual shots in each one-second window are sent to the
        /// server, with bullet id "1"; later shots are only drawn, with id "0". With m_LEGAL_NUMBER
        /// at 9, the first 3 are sent and the 4th onward are only drawn.
        /// </summary>
        public void PlayerShoot()
        {
            if (!m_IsReadyToShot)
            {
                return;
            }

            if (m_Current_Bullet_Count >= m_MAX_BULLET)
            {
                SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_MAX", ESystemMsgType.NormaldMsg);
                return;
            }
            m_Current_Bullet_Count += 1;

            // Aims at the mouse while the button is held; otherwise the previous m_BulletFirePos
            // is reused.
            if (InputController.Instance.GetMouseLeftBtnPress())
            {
                m_BulletFirePos = InputController.Instance.GetMousePos();
            }

            m_WeaponManager.SetWeaponTurn(m_BulletFirePos, SeatID);
            
            if (m_CurrentShootNumber >= m_LEGAL_NUMBER - 6)
            {
                m_WeaponManager.VisualEffects(SeatID, "0", m_FireStormWeaponID, m_FireStormWeaponID, m_BulletFirePos, 0);
            }
            else
            {
                m_Object.SendShoot(SeatID, m_BulletFirePos.x, m_BulletFirePos.y);
                m_WeaponManager.VisualEffects(SeatID, "1", m_FireStormWeaponID, m_FireStormWeaponID, m_BulletFirePos, 0);
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound("Firestorm_shoot");
            }
            m_CurrentShootNumber += 1;
        }

        /// <summary>
        /// Called by Update every 0.16 s. The first m_MAXSHOOT_NUMBER (6) calls in a window send
        /// the shot and use bullet id "1". A seventh call before the window resets is only drawn,
        /// with id "0".
        /// </summary>
        private void PlayerAutoShoot()
        {
            m_CurrentAutoShootNumber += 1;
            m_Current_Bullet_Count += 1;
            m_BulletID = "0";


            if (InputController.Instance.GetMouseLeftBtnPress())
            {
                m_BulletFirePos = InputController.Instance.GetMousePos();
            }

            if (m_CurrentAutoShootNumber <= m_MAXSHOOT_NUMBER)
            {
                m_Object.SendShoot(SeatID, m_BulletFirePos.x,m_BulletFirePos.y);
                m_BulletID = "1";
            }
            m_WeaponManager.SetWeaponTurn(m_BulletFirePos, SeatID);
            m_WeaponManager.VisualEffects(SeatID, m_BulletID, m_FireStormWeaponID, m_FireStormWeaponID, m_BulletFirePos, 0);
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound("Firestorm_shoot");
            }
        }

        /// <summary>
        /// Runs from the intro sequence. It stops the four other skill types for this seat; for the
        /// local player it also disables turning and firing and turns the weapon to angle 0.
        /// </summary>
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID);

            //瞄準到正下方
            if (m_IsPlayerSelf)
            {
                m_WeaponManager.m_bCanTurnWeapon = false;
                m_WeaponManager.m_bEnableFire = false;
                m_WeaponManager.SetWeaponTurn(0, SeatID);
            }
            Debug.Log("[FireStorm] StopOtherSkill ", Debug.PrintLevel.all);
        }
        // PlayerID SeatID, X, Y
        public void OtherShoot(int _seat,float x, float y)
        {
            if (!m_IsReadyToShot)
            {
                return;
            }

            BulletFireStormData shootdata = new BulletFireStormData();
            shootdata.SeatID = _seat;
            shootdata.Vect = new Vector2(x, y);

            if (m_OtherShootData.Count > 20)
            {
                m_OtherShootData.RemoveAt(0);
            }
            m_OtherShootData.Add(shootdata);
        }
        /// <summary>
        /// Called as a bullet lands. The floor at zero keeps extra calls from pushing the count
        /// negative.
        /// </summary>
        public void BulletHit()
        {
            m_Current_Bullet_Count -= 1;
            if (m_Current_Bullet_Count < 0)
            {
                m_Current_Bullet_Count = 0;
            }
        }
        /// <summary>
        /// Ends the run's visible state. Nulling m_Timer and m_FireStormUI stops Update's timeout
        /// and end checks. The scoring and result boards are destroyed, and the local player's bet
        /// button and fish transparency are restored. Weapon and UI locks are left to Destroy.
        /// </summary>
        public override void UnuseSkill()
        {
            m_Timer = null;
            m_Seq = null;
            m_FireStormUI = null;
            if (m_PlayerScoringBoard != null)
            {
                Destroy(m_PlayerScoringBoard);
            }
            if (m_FireStormResult != null)
            {
                Destroy(m_FireStormResult);
            }

            if (m_IsPlayerSelf)
            {
                PlayerUICtrl pUICtrl = m_PlayerUI.GetPlayerUICtrl(SeatID);
                pUICtrl.BetBtnSetActive(true);
                UnitySteer2D.Behaviors.FishMaintainer.Instance.TransparentFireStormFish(false);
            }
            m_PlayerScoringBoard = null;
            m_FireStormResult = null;

            m_OtherShootData.Clear();
            m_OtherShootData = null;
            base.UnuseSkill();
        }

        /// <summary>
        /// Removes the gun-load handler and restores the player's normal weapon. For the local
        /// player it also releases the UI click, skill move and bet-change locks taken in UseSkill.
        /// </summary>
        public override void Destroy()
        {
            if (m_WeaponManager != null)
            {
                if (m_WeaponManager.m_WeaponUIManager[SeatID] != null)
                {
                    m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;
                }
                ChangePlayerWeaponToDefault();
            }
            if (m_IsPlayerSelf)
            {
                //超武結束後解除
                m_SkillSystem.SetUnLockUIClick();
                m_SkillSystem.MoveSkill(false);
                if (m_PlayerUI != null)
                {
                    m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
                }
            }
            base.Destroy();
        }

        /// <summary>
        /// Switches the seat back to the player's own weapon and resets bullet lifetime. For the
        /// local player, turning stays off for 0.5 s; then turning, fire, auto-shoot and the weapon
        /// manager rental are all restored.
        /// </summary>
        private void ChangePlayerWeaponToDefault()
        {
            Player player = m_GameSystem.getPlayer(SeatID);
            if (player != null)
            {
                m_WeaponManager.SetWeaponTurn(0, SeatID);
                m_WeaponManager.ChangeWeaponUI(SeatID, player.weapon, false, true, false);

                m_WeaponManager.SetBulletLifeTime(0);

                if (m_IsPlayerSelf)
                {
                    m_WeaponManager.m_bCanTurnWeapon = false;                 

                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        m_WeaponManager.m_bCanTurnWeapon = true;
                        m_WeaponManager.RentWeaponManager(false);
                        m_WeaponManager.m_bPauseAutoShoot = false;
                        m_WeaponManager.m_bEnableFire = true;
                    });
                }
            }
            Debug.Log("[FireStorm] ChangePlayerWeaponToDefault ", Debug.PrintLevel.all);
        }

        /// <summary>
        /// Shows one scored hit, adding the win to the board first. When the fish exists, double,
        /// winnings and boss kinds get a stay time from FishMaintainer adjusted by
        /// GetQueueStayTime, while other kinds get 0. The fish is then marked, burned, awarded and
        /// killed, with extra-time and multiplier items flying from its position to the board.
        /// Without the fish, coins and items drop from a fixed side point.
        /// </summary>
        public void SetFireStormScore(float _get_Time, int _get_Multi,int _Seat,int FishID,double Win, int Odds,int _Bet,float DelayTime=0)
        {
            UnitySteer2D.Behaviors.Fish2D fish = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishBySID(FishID);
            m_FireStormUI.PreAddScore(Win);
            //----炸魚之前預先加分 不過怪物會飛走

            if (fish != null)
            {
                float FishStayTime = 0f;
                if (FishRules.IsDoubleFish(fish.kind) ||
             FishRules.IsWinningsFish(fish.kind) ||
                (FishRules.IsBossFish(fish.kind)))
                {
                
                    FishStayTime = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishStayTime((int)fish.kind, false, FishRules.IsWinningsFish(fish.kind), Odds)
                    ;
                    FishStayTime = GetQueueStayTime(FishStayTime);
                }

                AddFishIDToDeclared(fish.sid);
                m_SkillSystem.CreateDieFishBurneffect(fish);

                DieFishData Data = GetDieFishData(fish, Win, Odds, (int)SkillType, FishStayTime);

                m_SkillSystem.SendShowFishAward(SeatID, Data, false, CreditType.skFireStormHit, 0);

                // The multiplier item is shifted 50 units right when a time item also drops, and
                // it is launched m_OTHER_SHOOT_TIME (0.1 s) later.
                Vector3 _Multi_move = Vector3.zero;

                if (_get_Time != 0)
                {
                    DropItemManager.Instance.GetItem(_get_Time, 0, Data.Pos, _Seat, m_FireStormUI.GetSecPos());
                    _Multi_move += new Vector3(50, 0, 0);
                }
                if (_get_Multi != 0)
                {
                    DOVirtual.DelayedCall(m_OTHER_SHOOT_TIME, () =>
                    {
                        DropItemManager.Instance.GetItem(0, _get_Multi, Data.Pos+ _Multi_move, _Seat, m_FireStormUI.GetMultiPos());

                    });
                }

                fish.Kill(SeatID, true, FishStayTime, 3.0f, (int)SkillType);
            }
            else
            {
                // Fixed drop point: x is -1200 for seats 0 and 2 and 1200 otherwise; y is 320 when
                // the main player sits above seat 1 and -320 otherwise. For seat 1 seen from main
                // seat 3, this gives (1200, 320). No offset is applied here, so both items start
                // from the same point.
                Vector3 DropPos = new Vector3(SeatID == 0 || SeatID == 2 ? -1200 : 1200, m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320, 0);
                Vector3 _Multi_move = Vector3.zero;

                DropItemManager.Instance.DropCoins(50, Win, (int)SkillType, SeatID, DropPos, -1, -1, 0, 1.5f);

                if (_get_Time != 0)
                {
                    DropItemManager.Instance.GetItem(_get_Time, 0, DropPos, _Seat, m_FireStormUI.GetSecPos());
                }
                if (_get_Multi != 0)
                {
                    DOVirtual.DelayedCall(m_OTHER_SHOOT_TIME, () =>
                    {
                        DropItemManager.Instance.GetItem(0, _get_Multi, DropPos + _Multi_move, _Seat, m_FireStormUI.GetMultiPos());

                    });
                }

            }
        }
        /// <summary>
        /// Stores the server's totals and sets ServerSettleFlag, which Update needs before it shows
        /// the win board without the timeout fallback.
        /// </summary>
        public void SetFireStormScoreWithExplosion(int Seat,double Wins,int TotalMul,int TotalOdd)
        {
            Result_Odds = TotalOdd;
            Result_WinScore = Wins;
            Result_Multi = TotalMul;
            ServerSettleFlag = true;
            Debug.Log("[FireStorm] SetFireStormScoreWithExplosion ", Debug.PrintLevel.all);
        }


        /// <summary>
        /// Handler for the reward's finish event. After the given delay it unsubscribes itself,
        /// drops coins for the total win using Result_Odds, and ends the run through UnuseSkill.
        /// </summary>
        private void EventAfterAward(float time)
        {
            DOVirtual.DelayedCall(time, () =>
            {
                m_FireStormReward.Event_FinshReward -= EventAfterAward;
                DropItemManager.Instance.DropCoins(Result_Odds, Result_WinScore, 0, SeatID, new Vector3(0, 0, 0));

                UnuseSkill();
            });
        }

        /// <summary>
        /// Called every frame after time runs out; only the first call acts, because it clears
        /// m_IsReadyToShot. Removing PlayerShoot when it was never added, as in a resumed run, has
        /// no effect.
        /// </summary>
        private void ShowResultScore()
        {
            if (m_IsReadyToShot)
            {
                InputController.Instance.MouseLeftBtnUp -= PlayerShoot;
                m_IsReadyToShot = false;
                m_IsAutoShoot = false;
            }
        }

        /// <summary>
        /// Restarts m_Timer so the timeout counts again from here. After 1.5 s it loads the
        /// language-specific result prefab, falling back to EN for any language other than EN, CHT,
        /// CHS and JP. Other seats' results go to the seat's declare anchor at half scale, and
        /// EventAfterAward is hooked to the reward's finish event.
        /// </summary>
        private void ShowWinBoard()
        {
            m_Timer.Reset();
            m_Seq = DOTween.Sequence();
            m_Seq.AppendInterval(1.5f);
            m_Seq.AppendCallback(() =>
            {
                Debug.LogWarning("m_Seq.AppendCallback");

                // The board position is read when this callback runs, before the prefab loads, and
                // is then passed to the reward.
                Vector3 _pos = m_PlayerScoringBoard.transform.position ;
                Player player = m_GameSystem.getPlayer(SeatID);
                if (player != null)
                {
                    string currentLanguage = LanguageManager.Instance.GetLanguage();

                    if (currentLanguage != "EN" && currentLanguage != "CHT" && currentLanguage != "CHS" && currentLanguage != "JP")
                    {
                        currentLanguage = "EN";
                    }
                    SourceManager.Instance.Load("games", "FireStormYouWin_" + currentLanguage, (UnityEngine.Object resultPrefab) =>
                    {
                        PlayerUICtrl pUICtrl = m_PlayerUI.GetPlayerUICtrl(SeatID);
                        m_FireStormResult = Instantiate(resultPrefab, pUICtrl.gameObject.transform) as GameObject;
                        m_FireStormResult.transform.localPosition = new Vector3(0, 0, 0);
                        if (!m_IsPlayerSelf)
                        {

                            GameObject Anchor = pUICtrl.SpecialDeclaredAnchor;
                            RectTransform DeclaredPos = Anchor.GetComponent<RectTransform>();
                            Vector3 Temppos = Anchor.transform.position;
                            m_FireStormResult.transform.position = Temppos;
                            m_FireStormResult.transform.localScale = Vector3.one * 0.5f;
                        }

                        m_FireStormReward = m_FireStormResult.GetComponentInChildren<FireStormReward>();

                        m_FireStormReward.SetData(Result_Multi, _pos, Result_WinScore, pUICtrl.GetPlayerIsTop(), m_IsPlayerSelf);
                        m_FireStormReward.SetFireEffectScale(m_IsPlayerSelf );
                        //Fire特效Scale
                        m_FireStormReward.Event_FinshReward += EventAfterAward;

                        if (m_IsPlayerSelf)
                        {
                            if (AudioManager.Instance != null)
                            {
                                AudioManager.Instance.PlaySound("25_bonus_result4");
                            }
                        }

                        // Consistency check: the win divided by the multiplier should equal the
                        // board score; for example, 600 at multiplier 3 expects 200. A mismatch is
                        // only logged.
                        if (Result_WinScore / Result_Multi != m_FireStormUI.GetScoreValue())
                        {
                            Debug.LogError("[FireStorm] UI Score "+ m_FireStormUI.GetScoreValue()+" No Nuulti Score "+(Result_WinScore / Result_Multi));
                        }
                    });
                }
            });
        }
        public FireStormUI GetFireStormUI()
        {
            return m_FireStormUI;
        }

        /// <summary>
        /// Joins a run already in progress: it starts the timer, stores the synced values and goes
        /// straight to ChangeFireStormWeapon without the intro. The score is stored per multiplier,
        /// so a score of 900 with mult 3 is kept as 300 and passed to the board with multiplier 3.
        /// </summary>
        public void SetSynFireStormStatus(int mult, float time, double score, int seat, int bet)
        {
            base.UseSkill();
            //--------------時間
            m_TotalExistTimer = m_TOTAL_EXIST_TIME;
            m_Timer = new Timer();
            m_Timer.Reset();

            m_ReceiveExplosion = false;
            isSyn = true;
            syn_mult = mult;
            syn_timeleft = time;
            syn_bet = bet;
            syn_score = score / mult;
            syn_seat = seat;

            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;
            m_WeaponManager.m_WeaponUIManager[seat].FinishLoadGunAction += OnWeaponChangeFinished;
            m_GunObject.SetActive(false);
            ChangeFireStormWeapon();
        }

    }
}
