/*
 * Drives one seat's turret visuals: it holds the gun objects loaded for that seat, switches
 * between them, loads missing guns asynchronously through SourceManager, and rotates or positions
 * the gun and its base. InitItem assigns the seat, Start clears the gun lists and hides the skins,
 * and PlayerJoin and PlayerLeft show or hide the skins for the matching seat. ChangeGun is the
 * main entry point: it activates a cached gun, hides or prunes the others and requests a load when
 * nothing matched. The load callback adds the new gun to m_GunObjList and can make it
 * m_CurrentGun. Shooting, the parameterless fire position and both rotation overloads act on
 * m_CurrentGun, so they work only after InitDefaultGun, ChangeGun or a finished load has set a
 * gun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using EntityLibrary;
using ALLAVEX;
using DG.Tweening;

namespace JallaNia
{
    public class WeaponUIManager : MonoBehaviour
    {
        public Dictionary<int, System.DateTime> m_WeaponTiming = new Dictionary<int, System.DateTime>();

        /// <summary>
        /// Every gun object held for this seat, each entry pairing a gun id with its instance and
        /// GunManager; ChangeGun looks up and prunes this list, while InitDefaultGun and the load
        /// callback append to it.
        /// </summary>
        private List<GunStruct> m_GunObjList = new List<GunStruct>();
        /// <summary>
        /// Base under the gun; Start hides it, PlayerJoin shows it, and it is rotated together with
        /// the current gun.
        /// </summary>
        [SerializeField] GameObject m_WeaponBaseSkin;
        /// <summary>
        /// Parent of every gun instance; loaded guns and the default gun are reparented under it,
        /// and it stays hidden until the player joins.
        /// </summary>
        [SerializeField] GameObject m_WeaponSkin;
        /// <summary>
        /// Scene gun reused by InitDefaultGun instead of loading a prefab.
        /// </summary>
        [SerializeField] GameObject m_DefaultGun;
        GameSystem m_GameSystem;
        WeaponSystem m_WeaponSys;
        /// <summary>
        /// Seat this manager represents, set by InitItem; PlayerJoin and PlayerLeft ignore other
        /// seats, and SetGunBasePos and the skill lookups use it.
        /// </summary>
        int m_iPlayerIndex;
        /// <summary>
        /// Set at the end of Start; DelayRotateGear waits for it before rotating.
        /// </summary>
        bool m_bInitFinished = false;
        /// <summary>
        /// Replaced in Start and PlayerJoin and cleared in PlayerLeft.
        /// </summary>
        [System.NonSerialized] public DynamicList<SkillModel> UsingSkills = new DynamicList<SkillModel>();
        public System.Action ChangeWeaponWindowAction;
        public System.Action StartLoadGunAction;
        /// <summary>
        /// Invoked with the gun id after InitDefaultGun or an asynchronous load finishes, even when
        /// instantiation failed.
        /// </summary>
        public System.Action<int> FinishLoadGunAction;
        /// <summary>
        /// Set by ChangeGun and consumed by the next InitDefaultGun call or load callback, which
        /// calls the new gun's Manager.Init once more and then clears the flag.
        /// </summary>
        bool m_bChangeWeapon;
        bool m_bIsPlayerSelf;
        /// <summary>
        /// GunStruct is a struct, so this holds a copy of a list entry; the object and manager
        /// references are shared with the list.
        /// </summary>
        GunStruct m_CurrentGun;
        /// <summary>
        /// Latest id passed to ChangeGun or InitDefaultGun; a load callback compares its own id
        /// against this value before taking over as the current gun.
        /// </summary>
        int m_iRequestedGunID;
        /// <summary>
        /// Running slide-in coroutine; GunAppearAnim stops it before starting another, so two
        /// slides never overlap.
        /// </summary>
        Coroutine m_ChangeGunCoroutine;
        #region manager funcs
        // Use this for initialization
        void Start()
        {
            // InitGunTube empties both gun lists and hides the weapon skin, so the skins stay
            // hidden until PlayerJoin.
            InitGunTube();
            m_WeaponBaseSkin.SetActive(false);
            UsingSkills = new DynamicList<SkillModel>();
            m_bInitFinished = true;
        }

        void OnDestroy()
        {//不要寫OnEnable or OnDisable or Update，thrash large memory when switching scene
            if (GameClient.Instance.getGameSystem().getMainPlayerSeat() != m_iPlayerIndex)
                return;
        }
        #endregion
        #region flow functions
        public void PlayerJoin(int iSeatID)
        {
            // Each seat has its own manager; a join for another seat is logged and ignored.
            if (m_iPlayerIndex != iSeatID)
            {
                Debug.LogError("PlayerJoin Error: Active wrong weapon(m_iPlayerIndex != iSeatID): m_iPlayerIndex = " + m_iPlayerIndex + " iSeatID = " + iSeatID);
                return;
            }

            // Places the base and the gun above or below centre by seat before showing them.
            SetGunBasePos();
            m_WeaponSkin.SetActive(true);
            m_WeaponBaseSkin.SetActive(true);
            UsingSkills = new DynamicList<SkillModel>();
        }
        public void PlayerLeft(int iSeatID)
        {
            if (m_iPlayerIndex != iSeatID)
                return;

            m_WeaponSkin.SetActive(false);
            m_WeaponBaseSkin.SetActive(false);
            UsingSkills.Clear();
        }
        #endregion

        /// <summary>
        /// Rotate the weapon or weapon base to angle
        /// </summary>
        public void TurnWeaponDirection(float rotateValue)
        {
            if (m_GameSystem == null)
            {
                m_GameSystem = GameClient.Instance.getGameSystem();
                if (m_GameSystem == null)
                    return;
            }
            if (m_CurrentGun.GunObj == null)
                return;
            // The branch depends on the local player's seat, not m_iPlayerIndex: for seats 0 and 1
            // the angle is negated, so rotateValue 30 gives z -30; for any other seat it gives z
            // 30.
            if (m_GameSystem.getMainPlayerSeat() == 0 || m_GameSystem.getMainPlayerSeat() == 1)
            {
                m_CurrentGun.GunObj.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * -1f);
                m_WeaponBaseSkin.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * -1f);
            }
            else
            {
                m_CurrentGun.GunObj.transform.localEulerAngles = new Vector3(0f, 0f, rotateValue);
                m_WeaponBaseSkin.transform.localEulerAngles = new Vector3(0f, 0f, rotateValue);
            }
        }
        /// <summary>
        /// Rotate the other weapon's weapon or weapon base
        /// </summary>
        public void TurnWeaponDirection(float rotateValue, int iSeatID)
        {
            if (m_GameSystem == null)
            {
                m_GameSystem = GameClient.Instance.getGameSystem();
                if (m_GameSystem == null)
                    return;
            }
            int iMySeatID = m_GameSystem.getMainPlayerSeat();
            // This overload turns only other players' turrets and returns early for the local
            // player's seat.
            if (iMySeatID == iSeatID)
                return;
            if (m_CurrentGun.GunObj == null)
                return;
            // Seats 0 and 1 negate the angle; higher seats add a 180 degree flip about X and keep
            // the angle, so 30 gives (180, 0, 30).
            if (iSeatID == 0 || iSeatID == 1)
            {
                m_CurrentGun.GunObj.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * -1f);
                m_WeaponBaseSkin.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * -1f);
            }
            else
            {
                m_CurrentGun.GunObj.transform.localRotation = Quaternion.Euler(180f, 0, rotateValue);
                m_WeaponBaseSkin.transform.localRotation = Quaternion.Euler(180f, 0, rotateValue);
            }
        }
        /// <summary>
        /// Returns the Euler angles the rotation overloads would apply, without touching any
        /// transform: seats 0 and 1 give (0, 0, -value); a higher seat gives (0, 0, value) when it
        /// is the local player's seat and (180, 0, value) otherwise.
        /// </summary>
        public Vector3 GetTurnWeaponDegree(int iSeatID, float rotateValue)
        {
            Vector3 Tmp = new Vector3(0f, 0f, rotateValue * -1f);
            if (iSeatID > 1)
            {
                if (m_GameSystem == null)
                    m_GameSystem = GameClient.Instance.getGameSystem();
                if (iSeatID == m_GameSystem.getMainPlayerSeat())
                    Tmp = new Vector3(0f, 0f, rotateValue);
                else
                    Tmp = new Vector3(180f, 0f, rotateValue);
            }
            return Tmp;
        }

        /// <summary>
        /// Init this weapon to the correspond gorup
        /// </summary>
        public void InitItem(int ID)
        {
            // Negative ids are ignored, and the previous seat is kept.
            if (ID < 0)
                return;
            m_iPlayerIndex = ID;
        }
        public Vector3 GetBaseShootPos()
        {
            Vector3 _BaseShootPos;
            // Reflects the base position through the muzzle point, muzzle + (muzzle - base): a
            // base at (0,0,0) and a muzzle at (0,1,0) give (0,2,0). Needs a current gun with a
            // manager.
            _BaseShootPos = GetBulletFirePos().transform.position * 2f - GetGunBasePos();
            return _BaseShootPos;
        }

        /// <summary>
        /// Rotate the weapon and weapon base to let the circular gear to the position closer to player
        /// </summary>
        public void RotateGear()
        {
            StartCoroutine(DelayRotateGear());
        }

        /// <summary>
        /// Checks once per frame, for up to 1000 frames, until Start has finished, so RotateGear
        /// can be called before Start runs. It then sets both skins to the same fixed rotation and
        /// logs the frame count reached.
        /// </summary>
        IEnumerator DelayRotateGear()
        {
            int count = 0;
            bool baseRotated = false;
            while (count < 1000)
            {
                yield return null;
                count++;
                if (m_bInitFinished == true)
                {
                    m_WeaponSkin.transform.localRotation = new Quaternion(0, 0, 180, 0);
                    m_WeaponBaseSkin.transform.localRotation = new Quaternion(0, 0, 180, 0);
                    baseRotated = true;
                    break;
                }
            }

            if (baseRotated == false)
            {
                Debug.LogError("gear not rotated");
            }
            else
            {
                ValriZo.Global.DebugLog("gear rotated at frame: " + count);
            }
        }
        #region change weapon
        /// <summary>
        /// Init the gun_tube list
        /// </summary>
        public void InitGunTube()
        {
            // Both lists are emptied together, so no id is left marked as downloading without a
            // matching entry.
            m_GunObjList.Clear();

            m_DownloadedGunID.Clear();
            GenericTable<GunTemplate> tab = TableManager.GetGunTemplateTable();

            m_WeaponSkin.SetActive(false);
        }
        public void SetGunBasePos()
        {
            // Seats 0 and 1 sit at y -43 and higher seats at y 43, the same seat split the
            // rotation methods use.
            if (m_iPlayerIndex < 2)
            {
                m_WeaponBaseSkin.transform.localPosition = new Vector3(0, -43, 0);
                m_WeaponSkin.transform.localPosition = new Vector3(0, -43, 0);
            }
            else
            {
                m_WeaponBaseSkin.transform.localPosition = new Vector3(0, 43, 0);
                m_WeaponSkin.transform.localPosition = new Vector3(0, 43, 0);
            }
        }
        public Vector3 GetGunBasePos()
        {
            return m_WeaponBaseSkin.transform.position;
        }
        private List<int> m_DownloadedGunID = new List<int>(); //記錄哪些砲管在下載，避免重複下載

        /// <summary>
        /// Use the default gun of this seat as the gun with the given id
        /// </summary>
        public void InitDefaultGun(int _seatId, int _gunId)
        {
            if (m_DefaultGun == null)
            {
                Debug.LogError("DefaultGun = null!!");
                return;
            }
            // Recorded so that a pending load callback for a different id won't replace the
            // default gun as current.
            m_iRequestedGunID = _gunId;
            GunStruct tGunStruct = default(GunStruct);
            tGunStruct.GunID = _gunId;
            tGunStruct.GunObj = m_DefaultGun;
            if (tGunStruct.GunObj == null)
            {
                Debug.LogError("Load Gun Tube " + _gunId + " Fail!");
            }
            else
            {
                tGunStruct.GunObj.transform.SetParent(m_WeaponSkin.transform);
                tGunStruct.GunObj.transform.localScale = Vector3.one;
                tGunStruct.GunObj.transform.localPosition = Vector3.zero;
                tGunStruct.GunObj.transform.rotation = new Quaternion(0, 0, 0, 0);
                tGunStruct.GunObj.SetActive(true);
                GunManager tGunManager = tGunStruct.GunObj.GetComponent<GunManager>();
                if (tGunManager != null)
                    tGunManager.Init();
                tGunStruct.Manager = tGunManager;
                // The default gun joins m_GunObjList under the given id, so later ChangeGun calls
                // can find, hide or remove it like any loaded gun.
                m_GunObjList.Add(tGunStruct);
            }
            ValriZo.Global.DebugLog("Finish load gunID: " + _gunId);
            if (FinishLoadGunAction != null)
            {
                FinishLoadGunAction.Invoke(_gunId);
            }
            if (m_bChangeWeapon == true)
            {
                m_bChangeWeapon = false;
                tGunStruct.Manager.Init();
            }
            m_CurrentGun = tGunStruct;
        }

        /// <summary>
        /// Change to the gun with the given id, loading it if needed
        /// </summary>
        /// <param name="ID"></param>
        /// <returns>returned gun go if not need to download, null on the other hand</returns>
        public GameObject ChangeGun(int ID, bool IsPlayerSelf
            , bool ForceRotate = false
            , bool UseAppearAnim = false
            , bool UseLeavaAnim = false)
        {
            m_bIsPlayerSelf = IsPlayerSelf;
            m_iRequestedGunID = ID;
            m_bChangeWeapon = true;
            GameObject ReGun = null; //返回不需要下載的GunGO
            bool HasFoundItem = false;
            // A single pass over the list. The first entry with the requested id is shown and made
            // current. Every other entry is either sent off with a leave animation or hidden, and
            // it is removed unless the id checks below exempt it. For example, without a leave
            // animation, a list [50001, 60005, 70002] with ID 60005 keeps 50001 hidden, shows
            // 60005, and hides and removes 70002.
            for (int i = 0; i < m_GunObjList.Count; i++)
            {
                GunStruct tGun = m_GunObjList[i];
                if (tGun.GunID == ID)
                {
                    GameObject GunGO = tGun.GunObj;
                    // Later duplicates of the same id are left as they are, neither shown nor
                    // hidden.
                    if (HasFoundItem == true)
                        continue;
                    //Case: player change weapon
                    {
                        if (ForceRotate)
                            GunGO.transform.localRotation = Quaternion.identity;
                    }
                    if (UseAppearAnim == true)
                        tGun.Manager.GunAppearAnim(m_bIsPlayerSelf, UseLeavaAnim);
                    else
                    {
                        GunGO.transform.localPosition = Vector3.zero;
                        GunGO.SetActive(true);
                    }
                    ReGun = GunGO;
                    HasFoundItem = true;
                    m_CurrentGun = tGun;
                    // Init runs on the gun that becomes current whether or not the appear
                    // animation is used.
                    m_CurrentGun.Manager.Init();
                }
                //如果不是多次發射的道具或改變成基本砲管           
                else if (UseLeavaAnim == true)
                {
                    tGun.Manager.GunLeaveAnim();
                    // Ids 50001 and 50002 are not removed in this branch; they are only animated
                    // away.
                    if (tGun.GunID != 50001
                        && tGun.GunID != 50002
                        && tGun.GunObj != null)
                    {
                        // Removing at i and stepping i back keeps the next entry from being
                        // skipped. Dropping the id from m_DownloadedGunID lets a later request
                        // load it again, and DeleteGun releases its bundle.
                        m_GunObjList.Remove(m_GunObjList[i]);
                        i--;
                        //記錄哪些砲管被刪掉
                        m_DownloadedGunID.Remove(tGun.GunID);
                        tGun.Manager.DestoryGun();
                        DeleteGun(tGun.GunID);
                        Resources.UnloadUnusedAssets();
                    }
                }
                else
                {
                    if (tGun.GunObj != null)
                        tGun.GunObj.SetActive(false);
                    // Without a leave animation, removal also depends on the requested id: when ID
                    // is one of the listed ids, the other guns are only hidden and stay cached;
                    // otherwise every gun except 50001 and 50002 is removed.
                    if (ID != 55001
                        && ID != 30031
                        && ID != 54001
                        && ID != 54002
                        && ID != 10012
                        && ID != 56001
                        && tGun.GunID != 50001
                        && tGun.GunID != 50002
                        && tGun.GunObj != null)
                    {
                        m_GunObjList.Remove(m_GunObjList[i]);
                        i--;
                        //記錄哪些砲管被刪掉
                        m_DownloadedGunID.Remove(tGun.GunID);
                        tGun.Manager.DestoryGun();
                        DeleteGun(tGun.GunID);
                        Resources.UnloadUnusedAssets();
                    }
                }
            }

            // A load starts only when no cached gun matched and no load for this id is pending, so
            // repeated requests during a download don't load it twice. In that case null is
            // returned and the gun arrives through the callback.
            if (ReGun == null && !m_DownloadedGunID.Contains(ID)) //是否沒有找到任何砲管
            {
                Global.DebugLog("[WeaponUIManager] m_GunObject[" + ID + "]");
                m_DownloadedGunID.Add(ID);
                LoadGun(ID, UseAppearAnim, UseLeavaAnim);
            }
            if(m_bIsPlayerSelf)
            {
                if (m_GameSystem == null)
                {
                    m_GameSystem = ValriZo.GameClient.Instance.getGameSystem();
                }
                // The speed icon is shown for ids above 60000, so 60005 shows it and 30031 hides
                // it.
                PlayerUIManager.Instance.SetWeaponSpeedIconEnable(m_GameSystem.getMainPlayerSeat(), ID > 60000);
            }
            return ReGun;
        }

        public void GunAppearAnim(GameObject GunObj, bool HasLeaveAnim = false)
        {
            if (GunObj == null) return;
            GunObj.transform.localRotation = Quaternion.identity;
            // Starts 150 units below the rest position so that MoveGun can slide it up to y 0.
            GunObj.transform.localPosition = new Vector3(0f, -150f, 0f);
            GunObj.SetActive(true);
            if (m_ChangeGunCoroutine != null)
                StopCoroutine(m_ChangeGunCoroutine);
            m_ChangeGunCoroutine = StartCoroutine(MoveGun(GunObj, HasLeaveAnim));
        }

        /// <summary>
        /// Firing through WeaponManager is disabled for the whole slide. With a leave animation,
        /// the slide waits 0.5 s, the same time as GunLeaveAnim's 0.3 s delay plus its 0.2 s drop.
        /// </summary>
        IEnumerator MoveGun(GameObject GunObj, bool HasLeaveAnim = false)
        {
            WeaponManager.Instance.m_bEnableFire = false;
            yield return
                GunObj.transform
                .DOLocalMoveY(0, 0.2f).SetDelay(HasLeaveAnim ? 0.5f : 0f)
                .WaitForCompletion();
            WeaponManager.Instance.m_bEnableFire = true;
            m_ChangeGunCoroutine = null;

        }

        /// <summary>
        /// Rotates the gun back to zero over 0.3 s and, after a 0.3 s delay, drops it to y -150 in
        /// 0.2 s; the object is deactivated only when the drop completes.
        /// </summary>
        public void GunLeaveAnim(GameObject GunObj)
        {
            if (GunObj == null) return;
            GunObj.transform
                .DOLocalRotate(new Vector3(0f, 0f, 0f), 0.3f)
                .SetEase(Ease.OutCubic);
            GunObj.transform
                .DOLocalMoveY(-150f, 0.2f).SetDelay(0.3f)
                .OnComplete(() => GunObj.SetActive(false));

        }

        //Load Gun from Resource
        void LoadGun(int ID
            , bool UseAppearAnim = false
            , bool UseLeavaAnim = false)
        {
            // Every id goes through the default case: the prefab name comes from the gun template
            // table, and an empty name aborts without calling the loader.
            switch (ID)
            {
                default:
                    GunTemplate tGun = TableManager.GetGunTemplate((uint)ID);
                    string sGun = tGun.PrefabName;
                    if (string.IsNullOrEmpty(sGun))
                    {
                        Debug.LogError("Can't find gun prefab from id, fail to load gun");
                        return;
                    }
                    // The callback runs whenever the asset arrives. It sets m_CurrentGun only if
                    // this id is still the most recently requested gun.
                    SourceManager.Instance.LoadWeapon(sGun, (GameObject gunPrefab) =>
                    {
                        GunStruct tGunStruct = default(GunStruct);
                        tGunStruct.GunID = ID;
                        // Each arrival creates a fresh instance, parented under m_WeaponSkin at
                        // local origin with unit scale.
                        tGunStruct.GunObj = Instantiate(gunPrefab) as GameObject;
                        if (tGunStruct.GunObj == null)
                        {
                            Debug.LogError("Load Gun Tube " + ID + " Fail!");
                        }
                        else
                        {
                            tGunStruct.GunObj.transform.SetParent(m_WeaponSkin.transform);
                            tGunStruct.GunObj.transform.localScale = Vector3.one;
                            tGunStruct.GunObj.transform.localPosition = Vector3.zero;
                            tGunStruct.GunObj.transform.rotation = new Quaternion(0, 0, 0, 0);
                            GunManager tGunManager = tGunStruct.GunObj.GetComponent<GunManager>();
                            if (tGunManager != null)
                                tGunManager.Init();
                            tGunStruct.Manager = tGunManager;
                            if (UseAppearAnim == true)
                                tGunManager.GunAppearAnim(m_bIsPlayerSelf, UseLeavaAnim);
                            // Added to the list even when it is no longer the requested gun, so a
                            // later ChangeGun can reuse or prune it.
                            m_GunObjList.Add(tGunStruct);
                        }
                        ValriZo.Global.DebugLog("Finish load gunID: " + ID);
                        if (FinishLoadGunAction != null)
                        {
                            FinishLoadGunAction.Invoke(ID);
                        }
                        if (m_bChangeWeapon == true)
                        {
                            m_bChangeWeapon = false;
                            tGunStruct.Manager.Init();
                        }
                        if (m_iRequestedGunID == ID)
                            m_CurrentGun = tGunStruct;
                    });
                    break;
            }
        }
        void DeleteGun(int ID)
        {
            // Releases the weapon bundle named by the template's prefab; ChangeGun calls it right
            // after the gun's own DestoryGun.
            switch (ID)
            {
                default:
                    GunTemplate tGun = TableManager.GetGunTemplate((uint)ID);
                    string sGun = tGun.PrefabName;
                    SourceManager.Instance.DeleteWeaponBundle(sGun);
                    break;
            }
        }
        /// <summary>
        /// Hides every cached gun without removing it, so ChangeGun can show them again.
        /// </summary>
        public void DisableAllGunSkin()
        {
            for (int i = 0; i < m_GunObjList.Count; i++)
            {
                if (m_GunObjList[i].GunObj != null)
                    m_GunObjList[i].GunObj.SetActive(false);
            }
        }

        /// <summary>
        /// 轉換成普通砲
        /// </summary>
        /// <param name="_active">若執行false也是弄成普通砲，故會以player的weapon決定顯示的普通砲</param>
        public void SetActiveNormalGun(int iSeatID, bool _active)
        {
            // Activation is skipped while any of the Drill, Electric or FireStorm skills is found
            // for this manager's seat; deactivation always goes ahead.
            if (_active)
            {
                if (ValriZo.GameClient.Instance.getSkillSystem().FindSkill(ESkillType.Drill, m_iPlayerIndex) != null ||
                    ValriZo.GameClient.Instance.getSkillSystem().FindSkill(ESkillType.Electric, m_iPlayerIndex) != null ||
                    ValriZo.GameClient.Instance.getSkillSystem().FindSkill(ESkillType.FireStorm, m_iPlayerIndex) != null)
                    return;
            }

            if (m_GameSystem == null)
                m_GameSystem = ValriZo.GameClient.Instance.getGameSystem();
            // The gun to toggle is the player's current weapon id from the game system, so only
            // cached entries with that id are affected; if none is cached, nothing happens.
            int _ID = m_GameSystem.getPlayer(iSeatID).weapon;
            for (int i = 0; i < m_GunObjList.Count; i++)
            {
                GunStruct tempGun = m_GunObjList[i];
                if (tempGun.GunObj != null)
                {
                    if (tempGun.GunID == _ID)
                    {
                        if (_active == true)
                        {
                            tempGun.Manager.Init();
                            tempGun.Manager.GunAppearAnim(m_bIsPlayerSelf);
                            if (iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat())
                            {
                                PlayerUIManager.Instance.SetWeaponSpeedIconEnable(m_GameSystem.getMainPlayerSeat(), _ID > 60000);
                                // Index 1 when auto shoot is on and 0 otherwise.
                                int speedIndex = WeaponManager.Instance.IsAutoShoot ? 1 : 0;    //calculate 2x Button
                                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(speedIndex);
                            }
                        }
                        else
                        {
                            tempGun.Manager.GunLeaveAnim();
                            if(iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat())
                            {
                                PlayerUIManager.Instance.SetWeaponSpeedIconEnable(m_GameSystem.getMainPlayerSeat(), false);
                                int speedIndex = WeaponManager.Instance.IsAutoShoot ? 1 : 0;    //calculate 2x Button
                                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(speedIndex);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region gunManager
        public GameObject GetBulletFirePos()
        {
            // Depends on m_CurrentGun having a manager.
            return m_CurrentGun.Manager.GetBulletFirePos();
        }
        public GameObject GetBulletFirePos(int iIndex)
        {
            GameObject GO = GetGunObject(iIndex);
            if (GO != null)
            {
                // The lookup goes by gun id through GetGunObject, whatever the parameter name
                // says; the manager may sit on a child object and may be inactive.
                GunManager gm = GO.GetComponentInChildren<GunManager>(true);
                if (gm != null)
                {
                    return gm.GetBulletFirePos();
                }
                else
                {
                    Debug.LogError("[WeaponUIManager] m_GunObjList[" + iIndex + "].GetComponent<GunManager>() = null");
                    return null;
                }
            }
            else
            {
                Debug.LogError("[WeaponUIManager] m_GunObjList[" + iIndex + "].GetComponent<GunManager>() = null");
                return null;
            }

        }
        /// <summary>
        /// Shoot function for weapon the turret, in fact, just an
        /// intermediate function to call turret's own shoot function
        /// </summary>
        public void ShootSparkles()
        {
            if (m_CurrentGun.Manager == null)
            {
                ValriZo.Global.DebugLog("gunManager = null");
                return;
            }
            m_CurrentGun.Manager.Shoot();
        }
        /// <summary>
        /// Shoot function for weapon the turret, in fact, just an
        /// intermediate function to call turret's own shoot function
        /// </summary>
        public void ShootEffects()
        {
            if (m_CurrentGun.Manager == null)
            {
                ValriZo.Global.DebugLog("gunManager = null");
                return;
            }
            m_CurrentGun.Manager.ShootEffect();
        }
        public GameObject GetWeaponParent()
        {
            return m_WeaponSkin;
        }

        public GameObject GetGunObject(int index)
        {
            // Returns the first entry with this gun id; logs an error and returns null when none
            // is cached.
            for (int i = 0; i < m_GunObjList.Count; ++i)
            {
                if (m_GunObjList[i].GunID == index)
                    return m_GunObjList[i].GunObj;
            }
            Debug.LogError("GetGunObj fail, index = " + index);
            return null;
        }
        public GunManager GetGunManager(int index)
        {

            GameObject GunGo = GetGunObject(index);

            if (GunGo == null)
            {
                Debug.LogWarning("GetGunManager fail, index = " + index);
                return null;
            }
            // Unlike GetBulletFirePos(int), this checks only the root object, not its children.
            GunManager manager = GunGo.GetComponent<GunManager>();
            return manager;
        }
        public GameObject GetCurrentGun()
        {
            {
                if (m_CurrentGun.GunObj != null)
                    return m_CurrentGun.GunObj;
            }
            return null;
        }
        public GameObject GetDefaultGun()
        {
            {
                if (m_DefaultGun != null)
                    return m_DefaultGun;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Value type: copies taken from m_GunObjList are independent of the list entry, but their
        /// GunObj and Manager still point at the same objects.
        /// </summary>
        private struct GunStruct
        {
            public GameObject GunObj;
            public int GunID;
            public GunManager Manager;
        }
    }
}
