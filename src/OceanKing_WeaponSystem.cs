/*
 * Runs the weapons for every seat at the table: it aims each gun, spawns pooled bullets of the
 * right kind, drives lock-on beams and relays player input and bullet results as static events.
 * Initialize builds one slot per PlayerTrans entry in each of several parallel per-seat lists, so
 * a seat or gun index addresses the same player in all of them. TouchsControl turns the local
 * player's input into shoot events, and ShootBullet creates bullets for any seat with a bullet
 * type of 0 to 4. While a gun animation flag is set, input and manual weapon switching are blocked
 * until OnGunAnimeEnd clears the flag. Feature weapons (types 3 and 4) are tracked as a queue of
 * IDs that is consumed when they fire.
 */
using UnityEngine;
using System.Collections.Generic;
using OceanKing;
using PathologicalGames;
public class OceanKing_WeaponSystem : MonoBehaviour
{

    public delegate void ShootAction(int _mouseX, int _mouseY,int _gunType,int _bulletType, int _playerSeatID);
    public delegate void ExplosionAction(string _bulletID, int _bulletType, List<int> _fishID, int _seatID);
    public delegate void FeatureShootAction(int _mouseX, int _mouseY, int _gunType, int _bulletType, string _featureID, int _iFeatureType);
    public delegate void FeatureExplosionAction(string _feature_id, List<int> _veciFishID, int stage = 0);
    public delegate void DrillExplosionTiggerAction(string strFeatureID, int stage = 0);
    public delegate void BulletUnloadAction(string _bulletID, bool needReturnBet);
    public delegate void EletricGunAction();
    #region WeaponSystem - INFO

    public int PlayerID;

    private static OceanKing_WeaponSystem _instance = null;

    /// <summary>
    /// Lazily resolves the instance by scene path if it is read before Start has run. Start also
    /// assigns it, and OnDestroy clears it.
    /// </summary>
    public static OceanKing_WeaponSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                // It's not, then we try to find it
                _instance = GameObject.Find("/Managers/WeaponSystem").GetComponent<OceanKing_WeaponSystem>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Per-seat lists, set in the Inspector and indexed by seat: PlayerTrans decides how many seats
    /// Initialize creates, and the other lists must have at least that many entries.
    /// </summary>
    public List<Transform> PlayerTrans = new List<Transform>();
    public List<Transform> WeaponDummyAnchors = new List<Transform>();
    public List<Transform> BulletRepawns = new List<Transform>();
    /// <summary>
    /// Indexes 0 to 4 hold the local player's prefabs by bullet type. CreateBullets reads other
    /// seats' prefabs at the bullet type plus 5.
    /// </summary>
    public List<GameObject> BulletPrefabs = new List<GameObject>();
    /// <summary>
    /// Seconds between automatic shots while a lock target is held. It is copied into
    /// m_fLockDelayTime whenever a lock is armed.
    /// </summary>
    public float LockWeaponFreq = 0.8f;
    private List<OceanKing_WeaponController> m_WeaponControls = new List<OceanKing_WeaponController>();

    /// <summary>
    /// One beam per seat. m_LockFish holds each seat's current target, or null when that seat has
    /// no lock.
    /// </summary>
    public List<OceanKing_LockBullet> m_LockThunder = new List<OceanKing_LockBullet>();
    public List<GameObject> m_LockFish = new List<GameObject>();
    /// <summary>
    /// Weapon and bullet types are always written together with the same value, by ChangeWeapon,
    /// ChangePlayerWeapon and ReleaseFeatureWeapon.
    /// </summary>
    private List<int> m_WeaponType = new List<int>();
    private List<int> m_BulletType = new List<int>();

    private List<bool> m_bIsFiring = new List<bool>();
    /// <summary>
    /// True while a seat's gun animation plays. It blocks TouchsControl and ChangePlayerWeapon for
    /// the local seat.
    /// </summary>
    private List<bool> m_bIsAnime = new List<bool>();
    private List<float> m_FireCounter = new List<float>();
    private float m_FireDelayTime = 0.2f;
    private float m_PlayerAngle;
    private string m_bulletID;
    private string m_strFeatureID;
    private Vector3 m_LastTouchPos;

    /// <summary>
    /// Queue of feature weapons the local player holds, as type and ID pairs. Duplicate IDs are
    /// ignored when recording.
    /// </summary>
    private List<FeatureWeaponInfo> m_FeatureWeaponInfoList = new List<FeatureWeaponInfo>(5);

    /// <summary>
    /// Per-seat time of the last lock shot and the delay between lock shots. A delay of 0 or less
    /// means the lock is disarmed.
    /// </summary>
    private List<float> m_fLastTime = new List<float>();
    private List<float> m_fLockDelayTime = new List<float>();
    #endregion
    #region WeaponSystem - EVENT

    /// <summary>
    /// Static events for outside listeners. Every raise checks for null, so nothing happens when no
    /// one has subscribed.
    /// </summary>
    public static event ShootAction OnShootEvent;
    public static event FeatureShootAction OnFeatureShootEvent;
    public static event ExplosionAction OnExplosionEvent;
    public static event FeatureExplosionAction OnFeatureExplosionEvent;
    public static event DrillExplosionTiggerAction OnDrillExplosionTiggerEvent;
    public static event BulletUnloadAction OnBulletUnload;
    public static event EletricGunAction OnEletricFinish;

    #endregion
    #region Unity Monobehavior

    void OnEnable()
    {
    }

    void OnDisable()
    {

    }

    void Start()
    {
        //Init System
        _instance = this;
        // Runs after _instance is set, and reads the seat ID from PlayerInfoManager, which must
        // already exist.
        Initialize();

    }


    void OnDestroy()
    {
        _instance = null;
    }

    void FixedUpdate()
    {
        UpdateLockState();
    }
    #endregion

    #region Weapon System - PRIVATE FUNCTION

    /// <summary>
    /// System初始化
    /// </summary>
    void Initialize()
    {
        // Builds one entry per PlayerTrans in each per-seat list and tells each controller its
        // index. ResetInitialize later writes into these same slots, so it needs this to have run
        // first.
        PlayerID = PlayerInfoManager.Instance.m_iSeatID;
        int idx = 0;
        foreach (Transform t in PlayerTrans)
        {
            OceanKing_WeaponController controller = t.gameObject.GetComponent<OceanKing_WeaponController>();
            controller.WeaponIndex = idx;
            m_WeaponControls.Add(controller);
            m_bIsFiring.Add(false);
            m_bIsAnime.Add(false);
            m_FireCounter.Add(0f);
            controller.Init(0);
            m_WeaponType.Add(0);
            m_BulletType.Add(0);
            m_LockFish.Add(null);
            m_fLastTime.Add(0f);
            m_fLockDelayTime.Add(0f);
            idx++;
        }

        // Sets the remembered bullet ID to empty, so nothing is remembered before the first bullet
        // is created.
        m_bulletID = string.Empty;
    }
    /// <summary>
    /// Seeds m_LastTouchPos with a screen point 150 units above the local gun's anchor. Until the
    /// first real touch, non-touch shots from TouchsControl aim straight up from the gun.
    /// </summary>
    public void InitPlayerGunPoint()
    {

        Vector3 pos;
        int iSeat = PlayerInfoManager.Instance.m_iSeatID;
        int iPlayerDefaultHeight = 150;
        // Maps seats onto anchor indexes: seat 2 uses anchor 1 and seat 3 uses anchor 0, while
        // seats 0 and 1 keep their own.
        if (iSeat == 2) //AnChors mapping problem
            iSeat = 1;
        else if (iSeat == 3)
            iSeat = 0;

        pos = WeaponDummyAnchors[iSeat].transform.position + new Vector3(0, iPlayerDefaultHeight, 0);
        m_LastTouchPos = Camera.main.WorldToScreenPoint(pos);
    }

    /// <summary>
    /// Puts a seat back to weapon type 0 and fades its gun to half opacity.
    /// </summary>
    public void CloseWeapon(int _GunIndex)
    {
        //switch weapon
        ChangeWeapon(_GunIndex, 0);
        bool isOtherPlayer = PlayerInfoManager.Instance.IsOtherPlayersSeat(_GunIndex);
        m_WeaponControls[_GunIndex].SetTransparent(0.5f, isOtherPlayer);
    }
    /// <summary>
    /// A negative bet means no bet was given and is ignored. The seat's UI is written only when its
    /// shown bet differs.
    /// </summary>
    public void CheckWeaponBetNumber(int _GunIndex, int _BetNumber)
    {
        if (_BetNumber < 0)
            return;
        int iBet = PlayerInfoManager.Instance.m_PlayerUIs[_GunIndex].GetBetNumber();
        if (iBet != _BetNumber)
        {
            PlayerInfoManager.Instance.m_PlayerUIs[_GunIndex].SetBetNumber(_BetNumber);
        }
    }
    /// <summary>
    /// The local gun is already aimed by TouchsControl, so only other seats are rotated toward
    /// _Reposition and have their bet display synced. Any bullet type outside 0 to 4 spawns
    /// nothing.
    /// </summary>
    public void ShootBullet(Vector3 _Reposition, int _GunIndex, string _Bulletid, int _BulletType, int _Bet = -1, string _strFeatureID = "")
    {

        if (_GunIndex != PlayerID)
        {
            AdjustGunRotation(_Reposition, _GunIndex);
            CheckWeaponBetNumber(_GunIndex, _Bet);
        }
        switch (_BulletType)
        {
            case 0:
                CreateBullets(_Reposition, _GunIndex, _Bulletid, _BulletType, _Bet);
                break;
            case 1:
                CreateBullets(_Reposition, _GunIndex, _Bulletid, _BulletType, _Bet);
                break;
            case 2:
                // A lock bullet targets whatever the seat has in m_LockFish, not _Reposition.
                CreateLockBullet(m_LockFish[_GunIndex], _GunIndex, _Bulletid, _Bet);
                break;
            case 3:
                CreateEletricBullet(_Reposition, _GunIndex, _Bulletid, _strFeatureID);
                break;
            case 4:
                CreateDrillBullet(_Reposition, _GunIndex, _Bulletid, _strFeatureID);
                break;
        }
    }
    private void CreateBullets(Vector3 _InitPos, int _GunIndex, string _Id, int _Type, int _Bet)
    {
        // Bet defaults to -1 in ShootBullet, so normal bullets sent without a bet are dropped
        // before the gun fires.
        if (_Bet < 0)
            return;
        m_WeaponControls[_GunIndex].Fire();
        Transform bullet;
        if (_GunIndex == PlayerID)
        {
            bullet = PoolManager.Pools["BulletPool_01"].Spawn(BulletPrefabs[_Type].transform);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._03_shoot, 0.45f, false);
        }
        else
        {
            // Other seats use the second prefab set from a separate pool. For example, bullet type
            // 1 spawns prefab 6 from BulletPool_02, and they play at a lower volume.
            _Type += 5;
            bullet = PoolManager.Pools["BulletPool_02"].Spawn(BulletPrefabs[_Type].transform);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._03_shoot, 0.15f, false);
        }

        GameObject go = bullet.gameObject;
        OceanKing_Bullet bulletLogic = go.GetComponent<OceanKing_Bullet>();
        float bulletAngle = 0.0f;

        bulletLogic.Init(_InitPos, _GunIndex, _Id, _Bet);

        m_bulletID = _Id;
        // Atan2(x, y) measures the angle clockwise from the +Y axis, and 57.29578 converts radians
        // to degrees. For example, a target at (100, 100) gives 45, which is negated for the Z
        // rotation so the bullet tilts right.
        bulletAngle = Mathf.Atan2(_InitPos.x,_InitPos.y) * 57.29578f;
        go.transform.position = BulletRepawns[_GunIndex].transform.position;
        go.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, bulletAngle * -1.0f);

    }


    /// <summary>
    /// Arms the seat's lock beam and starts its shot timer. From then on UpdateLockState
    /// repositions the beam each physics step and raises the repeated shoot events. The beam sound
    /// loops until CloseLockWeapon stops it.
    /// </summary>
    private void CreateLockBullet(GameObject _FishObj, int _GunIndex, string _Id, int _Bet)
    {
        if (_Bet < 0)
            return;
        // A lock gun always points straight ahead, so its anchor rotation is zeroed.
        WeaponDummyAnchors[_GunIndex].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        m_LockThunder[_GunIndex].gameObject.SetActive(true);

        m_LockThunder[_GunIndex].Init(_FishObj, PlayerTrans[_GunIndex], _Id, _GunIndex);
        m_fLastTime[_GunIndex] = Time.time;
        m_fLockDelayTime[_GunIndex] = LockWeaponFreq;
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._lacer_shoot, 1f, true);

    }
    /// <summary>
    /// Uses prefab 3 and spawns at the weapon anchor, not at BulletRepawns. Setting the animation
    /// flag blocks further input and switching for this seat until OnGunAnimeEnd.
    /// </summary>
    private void CreateEletricBullet(Vector3 _InitPos, int _GunIndex, string _Id, string _strFeatureID)
    {
        m_WeaponControls[_GunIndex].Fire();
        OceanKingSceneModule.Instance.TriggerCameraShake(1.5f, 10.0f);
        Transform bullet;
        int _Type = 3;
        if (_GunIndex == PlayerInfoManager.Instance.m_iSeatID)
        {
            bullet = PoolManager.Pools["BulletPool_01"].Spawn(BulletPrefabs[_Type].transform);
        }
        else
        {
            bullet = PoolManager.Pools["BulletPool_02"].Spawn(BulletPrefabs[_Type].transform);
        }

        GameObject go = bullet.gameObject;

        OceanKing_EletricBullet bulletLogic = go.GetComponent<OceanKing_EletricBullet>();

        bulletLogic.Init(_Id, _GunIndex,_strFeatureID);

        float bulletAngle = 0.0f;

        bulletAngle = Mathf.Atan2(_InitPos.x, _InitPos.y) * 57.29578f;
        go.transform.position = WeaponDummyAnchors[_GunIndex].transform.position;
        go.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, bulletAngle * -1.0f);

        m_bIsAnime[_GunIndex] = true;
        // Other seats' cannon sound plays at half volume.
        float volume = PlayerInfoManager.Instance.IsOtherPlayersSeat(_GunIndex) ? 0.5f : 1f;
        OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._drill_ready);
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._CannonShoot, volume, false);


    }
    /// <summary>
    /// Always spawns from BulletPool_01, whatever the seat. The bet passed to the bullet is the
    /// local player's bet at the current bet index.
    /// </summary>
    private void CreateDrillBullet(Vector3 _InitPos, int _GunIndex, string _Id, string _strFeatureID)
    {

        m_WeaponControls[_GunIndex].Fire();

        Transform bullet;
        {
            bullet = PoolManager.Pools["BulletPool_01"].Spawn(BulletPrefabs[4].transform);
        }


        GameObject go = bullet.gameObject;

        OceanKing_DrillBullet bulletLogic = go.GetComponent<OceanKing_DrillBullet>();
        float bulletAngle = 0.0f;

        bulletLogic.Init(_InitPos, _GunIndex, _Id, PlayerInfoManager.Instance.m_nBetNumber[PlayerInfoManager.Instance.m_iBetIndex], _strFeatureID);

        m_bulletID = _Id;
        bulletAngle = Mathf.Atan2(_InitPos.x, _InitPos.y) * 57.29578f;
        go.transform.position = WeaponDummyAnchors[_GunIndex].transform.position;
        go.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, bulletAngle * -1.0f);
        // Like the electric bullet, this holds the seat in animation until OnGunAnimeEnd.
        m_bIsAnime[_GunIndex] = true;
        OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._drill_ready);
    }

    private void UpdateLockState()
    {
        // Every seat is visited. A seat with no lock target is skipped, and a seat whose target
        // is no longer hittable has its lock closed.
        for (int i = 0; i < m_LockFish.Count; ++i)
        {
            // The target counts as lockable only while its 2D collider is enabled. Once the
            // collider is disabled, the next step closes the lock.
            if (m_LockFish[i] != null && m_LockFish[i].GetComponent<Collider2D>().enabled)
            {
                m_WeaponControls[i].Fire();
                m_LockThunder[i].gameObject.SetActive(true);
                Vector3 fishPos = m_LockFish[i].transform.position;
                // The beam is measured from a point 130 units above the gun (see ResetLockPos).
                Vector3 ajustPos = ResetLockPos(fishPos, i);
                // The beam sprite's Y scale grows with distance. For example, a target 500 units
                // away gives a scale of 0.8.
                float recTargetPos = ajustPos.magnitude * 0.0016f;
                // The offset is floored to whole units before the angle is taken. The angle is
                // then scaled by 0.97 and negated, as for bullets.
                float targetAngle = Mathf.Atan2((int)Mathf.Floor(ajustPos.x), (int)Mathf.Floor(ajustPos.y)) * 57.29578f;
                targetAngle *= 0.97f;
                m_LockThunder[i].ThunderBody.transform.rotation = Quaternion.Euler(0.0f, 0.0f, targetAngle * -1.0f);
                m_LockThunder[i].BodySprite.transform.localScale = new Vector3(1.0f, recTargetPos, 1.0f);
                m_LockThunder[i].ThunderEnd.transform.position = m_LockFish[i].transform.position;
                int local_X = (int)ajustPos.x;
                int local_Y = (int)ajustPos.y;
                // The shot fires only while the lock is armed (a positive delay) and the delay has
                // passed since m_fLastTime. CloseLockWeapon sets the delay to -1, which disarms
                // the lock. m_fLastTime is moved forward on each shot, so this fires once per
                // delay interval.
                if (OnShootEvent != null && m_fLockDelayTime[i] > 0 && Time.time - m_fLastTime[i] > m_fLockDelayTime[i])
                {
                    m_fLastTime[i] = Time.time;
                    // The event carries the local player's weapon type, bullet type and seat,
                    // together with this seat's target offset.
                    OnShootEvent(local_X, local_Y, m_WeaponType[this.PlayerID], m_BulletType[this.PlayerID], this.PlayerID);
                    Debug.Log("Lock Weapon is shooting", Debug.PrintLevel.all);
                }
            }
            else if (m_LockFish[i] != null)
            {
                CloseLockWeapon(i);
            }
        }

    }

    /// <summary>
    /// Clears the seat's target, hides its beam and sets the delay to -1, so UpdateLockState
    /// neither redraws the beam nor fires for this seat until a new lock is armed.
    /// </summary>
    public void CloseLockWeapon(int _GunIndex)
    {
        OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._lacer_shoot);
        m_LockFish[_GunIndex] = null;
        m_LockThunder[_GunIndex].gameObject.SetActive(false);
        m_fLockDelayTime[_GunIndex] = -1f;
    }


    public void ExplosionBullet(string _BulletID, int _BulletType, List<int> _FishID, int _iSeat)
    {
        if (OnExplosionEvent != null)
        {
            OnExplosionEvent(_BulletID, _BulletType, _FishID, _iSeat);
        }
    }
    public void BulletUnload(string _BulletID, bool needReturnBet)
    {
        if (OnBulletUnload != null)
        {
            OnBulletUnload(_BulletID, needReturnBet);
        }
    }

    /// <summary>
    /// Feature explosions are forwarded only for the local seat. Results from other seats are
    /// dropped here.
    /// </summary>
    public void ExplosionFeatureBullet(string _BulletID, int _BulletType, List<int> _FishID, int _iSeat, string _strFeatureID,int stage = 0)
    {
        if (_iSeat == PlayerID && OnFeatureExplosionEvent != null)
        {
            OnFeatureExplosionEvent(_strFeatureID, _FishID, stage);

        }
    }
    /// <summary>
    /// Gives the touch point relative to the gun by subtracting the gun's local X and Y, with Z
    /// forced to 0.
    /// </summary>
    private Vector3 ResetPos(Vector3 _TouchPos, int _GunIndex)
    {
        Vector3 resultV3;
        resultV3 = _TouchPos - new Vector3(PlayerTrans[_GunIndex].localPosition.x, PlayerTrans[_GunIndex].localPosition.y, 0);
        resultV3.z = 0;
        return resultV3;
    }
    /// <summary>
    /// Same as ResetPos, but the origin is raised 130 units above the gun. Both the lock beam and
    /// the lock shot offsets are measured from there.
    /// </summary>
    private Vector3 ResetLockPos(Vector3 _FishPos, int _GunIndex)
    {
        Vector3 resultV3;
        resultV3 = _FishPos - new Vector3(PlayerTrans[_GunIndex].localPosition.x, PlayerTrans[_GunIndex].localPosition.y + 130, 0);
        resultV3.z = 0;
        return resultV3;
    }



    /// <summary>
    /// Ignored while the local gun is animating. With the lock weapon (bullet type 2), a click
    /// works as a toggle. With any other weapon, the gun is aimed and one shoot event is raised.
    /// </summary>
    public void TouchsControl(bool IsTouch = false)
    {
        if (m_bIsAnime[PlayerID])
            return;
        if (m_BulletType[PlayerID] == 2) //LOCK WEAPON
        {
            Vector2 touches = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction raycast tests only what lies under the pointer.
            RaycastHit2D hit = Physics2D.Raycast(touches, Vector2.zero);
            // Clicking a different fish moves the lock to it. Clicking the fish already locked, or
            // anything that is not a fish, closes the lock.
            if (hit.collider != null && hit.collider.tag == "Fish" && m_LockFish[PlayerID] != hit.collider.gameObject)
            {
                m_LockFish[PlayerID] = hit.collider.gameObject;
                m_LockThunder[PlayerID].gameObject.SetActive(true);
                Vector3 fishPos = m_LockFish[PlayerID].transform.position;
                Vector3 ajustPos = ResetLockPos(fishPos, PlayerID);
                int local_X = (int)ajustPos.x;
                int local_Y = (int)ajustPos.y;
                m_fLastTime[PlayerID] = Time.time;
                m_fLockDelayTime[PlayerID] = LockWeaponFreq;
            }
            else
            {
                CloseLockWeapon(PlayerID);
            }
        }
        else
        {
            Vector3 touches;
            // A real touch updates m_LastTouchPos. A non-touch call reuses the last touch, or the
            // point seeded by InitPlayerGunPoint.
            if (IsTouch)
            {
                touches = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                m_LastTouchPos = Input.mousePosition;
            }
            else
            {
                touches = Camera.main.ScreenToWorldPoint(m_LastTouchPos);
            }
            Vector3 AjustTouches = ResetPos(touches, PlayerID);
            // Unlike bullets, this uses Atan2(y, x). Seats 0 and 1 subtract 90 and seats 2 and 3
            // add 90. For example, a touch straight above the gun gives 90, so seat 0 gets 0 and
            // seat 2 gets 180.
            float TargetAngle = Mathf.Atan2((int)Mathf.Floor(AjustTouches.y), (int)Mathf.Floor(AjustTouches.x)) * 57.29578f;
            m_PlayerAngle = (PlayerID > 1) ? TargetAngle + 90.0f : TargetAngle - 90.0f;
            WeaponDummyAnchors[PlayerID].localRotation = (m_WeaponType[PlayerID] != 2) ? Quaternion.Euler(0.0f, 0.0f, m_PlayerAngle) : Quaternion.Euler(0.0f, 0.0f, 0.0f);
            int local_X = (int)AjustTouches.x;
            int local_Y = (int)AjustTouches.y;
            // Feature weapons fire only if a queued ID of that type exists. The ID is removed
            // after its event is raised, so each one fires once. Without an ID, nothing is sent.
            if (m_WeaponType[PlayerID] == 4 || m_WeaponType[PlayerID] == 3)
            {
                 m_strFeatureID = GetFeatureWeaponID((WeaponType)m_WeaponType[PlayerID]);
                if (OnFeatureShootEvent != null && !string.IsNullOrEmpty(m_strFeatureID))
                {
                    // Defaults to 4. A BigBoss bullet type changes it to 3.
                    int iFeatureType = 4;
                    if (m_BulletType[PlayerID] == (int)BulletType.Drill)
                    {
                        iFeatureType = 4;
                    }
                    else if (m_BulletType[PlayerID] == (int)BulletType.BigBoss)
                    {
                        iFeatureType = 3;
                    }

                    OnFeatureShootEvent(local_X, local_Y, m_WeaponType[this.PlayerID], m_BulletType[PlayerID], m_strFeatureID, iFeatureType);
                    RemoveFeatureWeaponID(m_strFeatureID);
                    m_strFeatureID = string.Empty;
                }
                else
                {

                }
            }
            else if (OnShootEvent != null)
            {
                OnShootEvent(local_X, local_Y, m_WeaponType[this.PlayerID], m_BulletType[this.PlayerID], this.PlayerID);
            }
        }
    }
    /// <summary>
    /// Adds the pair unless its ID is already listed, so recording the same feature twice keeps a
    /// single entry.
    /// </summary>
    private void RecordFeatureWeaponID(WeaponType type ,string ID)
    {
        if(m_FeatureWeaponInfoList == null)
        {
            m_FeatureWeaponInfoList = new List<FeatureWeaponInfo>(5);
            m_FeatureWeaponInfoList.Add(new FeatureWeaponInfo(type, ID));
        }
        else
        {
            bool havyUsed = false;
            for(int i=0;i< m_FeatureWeaponInfoList.Count;i++)
            {
                if(m_FeatureWeaponInfoList[i].ID == ID)
                {
                    havyUsed = true;
                    break;
                }
                    
            }
            if(!havyUsed)
                m_FeatureWeaponInfoList.Add(new FeatureWeaponInfo(type, ID));
        }

    }
    /// <summary>
    /// Returns the ID of the first queued entry of the given type, or null when none matches.
    /// </summary>
    private string GetFeatureWeaponID(WeaponType type)
    {
        if(m_FeatureWeaponInfoList != null && m_FeatureWeaponInfoList.Count >0)
        {
            for(int i=0;i<m_FeatureWeaponInfoList.Count;i++)
            {
                if(m_FeatureWeaponInfoList[i].Type == type)
                {
                    return m_FeatureWeaponInfoList[i].ID;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Drops entries with this ID and reports whether any feature weapons remain queued.
    /// </summary>
    private bool RemoveFeatureWeaponID(string ID)
    {
        if (m_FeatureWeaponInfoList != null && m_FeatureWeaponInfoList.Count > 0)
        {
            for (int i = 0; i < m_FeatureWeaponInfoList.Count; i++)
            {
                if (m_FeatureWeaponInfoList[i].ID == ID)
                {
                    m_FeatureWeaponInfoList.RemoveAt(i);
                }
            }
        }
        return m_FeatureWeaponInfoList != null && m_FeatureWeaponInfoList.Count > 0;
    }
    /// <summary>
    /// Switches the local gun to the oldest queued feature weapon, passing its ID again. That ID is
    /// already listed, so it is not added twice. With an empty queue the gun goes back to type 0.
    /// </summary>
    private void SetNextFeatureWeaponType()
    {
        if(m_FeatureWeaponInfoList != null && m_FeatureWeaponInfoList.Count > 0)
        {
            ChangeWeapon(PlayerID, (int)m_FeatureWeaponInfoList[0].Type, GetFeatureWeaponID(m_FeatureWeaponInfoList[0].Type));
        }
        else
        {
            ChangeWeapon(PlayerID, 0);
        }

    }

    /// <summary>
    /// 恢復武器槍管角度於原本值
    /// </summary>
    /// <param name="_GunIndex">武器孔位</param>
    public void ResetGunRotation(int _GunIndex)
    {
        WeaponDummyAnchors[_GunIndex].localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Clearing the flag unblocks input. For the local seat, the gun then moves on to the next
    /// queued feature weapon or type 0.
    /// </summary>
    public void OnGunAnimeEnd(int _GunIndex)
    {
        m_bIsAnime[_GunIndex] = false;
        if (_GunIndex == this.PlayerID)
        {
            SetNextFeatureWeaponType();
        }
    }
    public void OnGunAnimeBegin(int _GunIndex)
    {
        m_bIsAnime[_GunIndex] = true;
    }
    /// <summary>
    /// Cycles the local gun through 0, 1 and 2, wrapping back to 0. Leaving the lock gun (type 2)
    /// closes its lock. From feature types 3 or 4, the next index exceeds 2, so the gun also drops
    /// to 0.
    /// </summary>
    public void ChangePlayerWeapon()
    {
        if (m_bIsAnime[PlayerID])
        {
            Debug.LogError("[OC_WeaponSystem].ChangePlayerWeapon is not allow IsAnime true");
            return;
        }

        int iNextWeaponIndex = m_WeaponType[PlayerID] + 1;
        if (iNextWeaponIndex > 2)
        {
            iNextWeaponIndex = 0;
            if (m_WeaponType[PlayerID] == 2)
            {
                CloseLockWeapon(PlayerID);
            }
        }
        m_WeaponType[PlayerID] = iNextWeaponIndex;
        m_BulletType[PlayerID] = iNextWeaponIndex;
        m_bIsAnime[PlayerID] = false;
        m_WeaponControls[PlayerID].ChangeWeapon(iNextWeaponIndex, true);
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._gunswitch_on, 1.0f, false);
    }


    /// <summary>
    /// 切換武器
    /// </summary>
    /// <param name="_WeaponIndex">武器孔位</param>
    /// <param name="_ChangeType">武器類型</param>
    public void ChangeWeapon(int _WeaponIndex, int _ChangeType ,string _strFeatureID = "")
    {
        // Types 5 and above are rejected with an error and change nothing.
        if (_ChangeType >= 5)
        {
            Debug.LogError("警告：超出目前系統設定武器範圍");
            return;
        }

        if (_ChangeType == 2)
        {
            WeaponDummyAnchors[_WeaponIndex].transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        m_WeaponControls[_WeaponIndex].ChangeWeapon(_ChangeType, (_WeaponIndex == PlayerID)?true:false);
        m_WeaponType[_WeaponIndex] = _ChangeType;
        m_BulletType[_WeaponIndex] = _ChangeType;
        m_bIsAnime[_WeaponIndex] = false;
        // A feature ID is remembered and queued only for the local seat, a non-zero type and a
        // non-empty ID.
        if(_WeaponIndex == PlayerID && _ChangeType != 0 && !string.IsNullOrEmpty(_strFeatureID))
        {
            this.m_strFeatureID = _strFeatureID;
            RecordFeatureWeaponID((WeaponType)_ChangeType, this.m_strFeatureID);
        }
    }
    public void SetGunStatus(int seat, float fTransparent)
    {
        bool isOtherPlayer = PlayerInfoManager.Instance.IsOtherPlayersSeat(seat);

        m_WeaponControls[seat].SetTransparent(fTransparent, isOtherPlayer);
    }

    /// <summary>
    /// True only while the local gun holds one of the feature types, 3 or 4.
    /// </summary>
    public bool IsFeatureWeaponUsed()
    {
        if (m_WeaponType[PlayerID] == 4 || m_WeaponType[PlayerID] == 3)
        {
            return true;
        }
        else
            return false;
    }
    public string PlayingFeatureID
    {
        get { return this.m_strFeatureID;}
    }
    /// <summary>
    /// Puts the local gun back to type 0 and clears the playing feature ID. The queued feature list
    /// is not changed here.
    /// </summary>
    public void ReleaseFeatureWeapon()
    {
        int _ChangeType = 0;
        m_WeaponType[PlayerID] = _ChangeType;
        m_BulletType[PlayerID] = _ChangeType;
        m_bIsAnime[PlayerID] = false;
        m_WeaponControls[PlayerID].ChangeWeapon(_ChangeType, true);
        m_strFeatureID = string.Empty;

        OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._drill_ready);
    }


    /// <summary>
    /// Restores every seat's slot to its initial values in place, then despawns every bullet in
    /// both pools. The lists must already have been sized by Initialize.
    /// </summary>
    public void ResetInitialize()
    {
        int idx = 0;
        foreach (Transform t in PlayerTrans)
        {
            OceanKing_WeaponController controller = t.gameObject.GetComponent<OceanKing_WeaponController>();
            m_bIsFiring[idx] = false;
            m_bIsAnime[idx] = false;
            m_FireCounter[idx] = 0f;
            controller.Init(0);
            m_WeaponType[idx] = 0;
            m_BulletType[idx] = 0;
            m_LockFish[idx] = null;
            m_fLastTime[idx] = 0f;
            m_fLockDelayTime[idx] = 0f;
            idx++;
        }

        PoolManager.Pools["BulletPool_01"].DespawnAll();
        PoolManager.Pools["BulletPool_02"].DespawnAll();
    }
    /// <summary>
    /// Aims another seat's gun with the same angle rule as TouchsControl. _Target is expected to
    /// already be relative to that gun. A lock gun stays at zero rotation.
    /// </summary>
    private void AdjustGunRotation(Vector3 _Target, int _GunIndex)
    {

        float TargetAngle = Mathf.Atan2((int)Mathf.Floor(_Target.y), (int)Mathf.Floor(_Target.x)) * 57.29578f; ;
        m_PlayerAngle = (_GunIndex > 1) ? TargetAngle + 90.0f : TargetAngle - 90.0f;
        WeaponDummyAnchors[_GunIndex].localRotation = (m_WeaponType[_GunIndex] != 2) ? Quaternion.Euler(0.0f, 0.0f, m_PlayerAngle) : Quaternion.Euler(0.0f, 0.0f, 0.0f);

    }
    private void CheckPlayerData()
    {

    }
    #endregion

}
