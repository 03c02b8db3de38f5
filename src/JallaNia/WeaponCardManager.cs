/*
 * Drives the main player's weapon-card buttons (electric and drill) and turns the player's choices
 * into switch-weapon requests for the skill system. Init gathers the serialized card buttons and
 * subscribes to SkillSystem events, the WeaponManager fire toggle and the scene-loaded event. The
 * first item-info event (InitUI) fills tier data and captures the player's seat and UI controller.
 * A tier choice opens the use page, and StartWeaponCard then equips, changes, resets the bet or
 * reuses, based on the shared fields m_curSKCType, m_curTierBtn, m_selectedTierBtn, m_status and
 * m_switchToSkill. Skill callbacks and UI events move that state on, and a 70-second coroutine
 * resets everything if OnSkillFinish never arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace JallaNia
{
    public class WeaponCardManager : MonoBehaviour
    {
        /// <summary>
        /// Member names are the level strings used throughout, and the integer values are the tier
        /// indexes passed to GetTierButton. For example, "A" parses to 2. Enum.IsDefined on a
        /// string is case-sensitive, so "a" matches no level.
        /// </summary>
        public enum WeaponCardLevel
        {
            SS = 0,
            S = 1,
            A = 2,
            B = 3,
            C = 4
        }

        /// <summary>
        /// Records which request is in flight, so OnSkillReuse and DeclareFinish know how to
        /// continue. ResetWeaponCardBet sets ResetBet, OnClickClose sets Close, and the callbacks
        /// put it back to None.
        /// </summary>
        private enum WeaponCardStatus
        {
            None = 0,
            ResetBet = 1,
            Reuse = 2,
            Close = 3
        }

        /// <summary>
        /// Active only while at least one card button reports an open toggle; OnToggleFinish keeps
        /// this in step.
        /// </summary>
        [SerializeField] private GameObject m_BackGroundBtn;

        [SerializeField] private WeaponCardButton m_SKC_ElectricBtn;
        [SerializeField] private WeaponCardButton m_SKC_DrillBtn;
        [SerializeField] private WeaponCardUsePage m_WeaponCardUsePage;
        [SerializeField] private WeaponCardTogglePosition m_WeaponCardTogglePosition;
        /// <summary>
        /// Used as the lock argument in SetWeaponCardValues. When true, the tier buttons stay
        /// non-interactable after a card is set, even though the UI SetClickable command is still
        /// sent true.
        /// </summary>
        [SerializeField] private bool m_bIsBtnLocked     = true;


        private bool m_bIsInitialized = false;
        /// <summary>
        /// Kept parallel to m_WeaponCardTypes: entry i of that array is the type of button i, and
        /// GetButton depends on this.
        /// </summary>
        private List<WeaponCardButton> m_WeaponCardBtns = new List<WeaponCardButton>();
        /// <summary>
        /// Buttons whose toggle last reported shown. Contains checks keep each button in the list
        /// at most once.
        /// </summary>
        private List<WeaponCardButton> m_ToggledWeaponCardBtns = new List<WeaponCardButton>();
        private ESkillType[] m_WeaponCardTypes;
        /// <summary>
        /// The card currently equipped, or None. m_curTierBtn is its confirmed tier.
        /// m_selectedTierBtn is a tier chosen in StartWeaponCard that SetWeaponCardValues has not
        /// yet confirmed.
        /// </summary>
        private ESkillType m_curSKCType = ESkillType.None;
        private SkillSystem m_SkillSys;
        private PlayerUICtrl m_playerUICtrl;
        private WeaponCardTierBtn m_curTierBtn;
        private WeaponCardTierBtn m_selectedTierBtn;

        /// <summary>
        /// The use count from the last StartWeaponCard. DeclareFinish replays it in the ResetBet
        /// path, and SelectWeaponCard sets it back to 1.
        /// </summary>
        private int m_iUseCount       = 1;
        /// <summary>
        /// The final interactable value after the lock override. InitUI reapplies it when no tier
        /// is selected or equipped.
        /// </summary>
        private bool m_bIsClickable;
        private bool m_bIsSceneLoadFinished;
        /// <summary>
        /// Stays -1 until the first InitUI, so IsUsingOtherSkill looks up seat -1 before that.
        /// </summary>
        private int m_iPlayerSeat     = -1;
        /// <summary>
        /// Maps bag item ids to card types. All five level variants of a card map to the same type,
        /// because the level comes separately from iUseItemLevel in CheckBagItemUsage.
        /// </summary>
        private Dictionary<string, ESkillType> m_ItemNameDict = new Dictionary<string, ESkillType>()
        {
            {"ts_skc_electric_ss", ESkillType.Ts_skc_electric},
            {"ts_skc_electric_s",  ESkillType.Ts_skc_electric},
            {"ts_skc_electric_a",  ESkillType.Ts_skc_electric},
            {"ts_skc_electric_b",  ESkillType.Ts_skc_electric},
            {"ts_skc_electric_c",  ESkillType.Ts_skc_electric},
            {"ts_skc_drill_ss",    ESkillType.Ts_skc_drill},
            {"ts_skc_drill_s",     ESkillType.Ts_skc_drill},
            {"ts_skc_drill_a",     ESkillType.Ts_skc_drill},
            {"ts_skc_drill_b",     ESkillType.Ts_skc_drill},
            {"ts_skc_drill_c",     ESkillType.Ts_skc_drill},
        };

        /// <summary>
        /// Skill types that do not block weapon cards in IsUsingOtherSkill. SetWeaponCardValues
        /// also ignores UI events that carry one of these types.
        /// </summary>
        private List<ESkillType> m_ignoreList        = new List<ESkillType>() { ESkillType.Freeze, ESkillType.Summon, ESkillType.Bomb, ESkillType.MultiBomb, ESkillType.Wind, ESkillType.LuckyCat };
        /// <summary>
        /// The card types themselves, also excluded from the IsUsingOtherSkill check, so an active
        /// card never counts as another skill.
        /// </summary>
        private List<ESkillType> m_weaponCardTypeList = new List<ESkillType>() { ESkillType.Ts_skc_electric, ESkillType.Ts_skc_drill };

        /// <summary>
        /// The last value from EnableFireEvent. It starts false, so CheckWeaponCardUsable enables
        /// nothing until the first event reports true.
        /// </summary>
        private bool m_bIsEnableFire;
        /// <summary>
        /// The card to open after the current one is put away. ChangeWeaponCard sets it, and
        /// UnequipWeaponCard consumes and clears it.
        /// </summary>
        private ESkillType m_switchToSkill               = ESkillType.None;
        private WeaponCardStatus m_status;

        /// <summary>
        /// Seconds passed to every card button's StartCoolDown and, in OnSkillReuse, to the UI as
        /// fCoolDown.
        /// </summary>
        [SerializeField] private float m_fCoolDown       = 3.0f;
        private WeaponCardButton m_buttonInCoolDown;

        /// <summary>
        /// Handle for the single timeout coroutine, so a restart or OnSkillFinish can stop it.
        /// m_timeOut is in seconds, used with WaitForSeconds.
        /// </summary>
        private Coroutine m_timeOutCoroutine;
        private const float m_timeOut = 70;

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Removes the handlers Init added, so SkillSystem and WeaponManager stop calling into a
        /// destroyed component. The SceneLoading handler is removed by OnSceneLoadFinish itself.
        /// </summary>
        private void OnDestroy()
        {
            if (m_SkillSys != null)
            {
                m_SkillSys.Event_Skc_SKillStart -= OnSkillStart;
                m_SkillSys.Event_Skc_SkillUse -= OnSkillUse;
                m_SkillSys.Event_Skc_SKillFinish -= OnSkillFinish;
                m_SkillSys.Event_Skc_ItemInfo -= InitUI;
                m_SkillSys.Event_Skc_Reuse -= OnSkillReuse;
            }

            if (WeaponManager.Instance != null)
            {
                WeaponManager.Instance.EnableFireEvent -= OnEnableFire;
            }

            if (m_timeOutCoroutine != null)
            {
                StopCoroutine(m_timeOutCoroutine);
            }
        }

        /// <summary>
        /// Entry point for a tier choice, from CheckBagItemUsage and from the pending switch in
        /// UnequipWeaponCard. The use page opens only if tierBtn is non-null and no other blocking
        /// skill is active. Open toggles are closed in every case.
        /// </summary>
        public void SelectWeaponCard(ESkillType SKCType, WeaponCardTierBtn tierBtn)
        {
            // Reset even when the page does not open, so a later StartWeaponCard without an
            // explicit count starts from 1.
            m_iUseCount = 1;

            if (tierBtn != null && !IsUsingOtherSkill() && m_WeaponCardUsePage != null)
            {
                m_WeaponCardUsePage.Show(SKCType, tierBtn);
            }

            OnClickBackGround();
        }

        /// <summary>
        /// Stores the selection, then chooses one branch in order. Example: nothing equipped and
        /// drill "S" chosen leads to the equip request. Electric equipped and drill chosen leads to
        /// ChangeWeaponCard. Electric equipped and electric chosen leads to ResetWeaponCardBet. If
        /// m_SkillSys is null, only m_selectedTierBtn and m_iUseCount change.
        /// </summary>
        public void StartWeaponCard(ESkillType SKCType, WeaponCardTierBtn tierBtn, int iUseCount)
        {
            m_selectedTierBtn = tierBtn;
            m_iUseCount = iUseCount;

            if (m_SkillSys != null)
            {
                // Each start restarts the 70-second window. OnSkillFinish and OnDestroy stop it.
                StartTimeOutCountDown();

                // Disables the tier buttons and closes the toggles while the request is pending.
                SetButtonsClickable(false, true);

                // Status is checked first. When DeclareFinish replays a ResetBet with the same
                // card type, this branch sends it to ReuseWeaponCard. Otherwise the same-type
                // branch would call ResetWeaponCardBet again and loop.
                if (m_status == WeaponCardStatus.ResetBet || m_status == WeaponCardStatus.Reuse)
                {
                    ReuseWeaponCard(SKCType, tierBtn, iUseCount);
                }
                else if(m_curSKCType != ESkillType.None && m_curSKCType != SKCType)
                {
                    ChangeWeaponCard(SKCType, tierBtn);
                }
                else if (SKCType == m_curSKCType && SKCType !=  ESkillType.None)
                {
                    ResetWeaponCardBet(SKCType);
                }
                else if (m_curSKCType == ESkillType.None)
                {
                    // Reached only with nothing equipped; tierBtn must be non-null here because
                    // its level is read directly.
                    EquipWeaponCard(SKCType, tierBtn.m_sLevel, iUseCount);
                }
            }
        }


        /// <summary>
        /// Subscribes this manager to the UI object for the card: Set goes to SetWeaponCardValues,
        /// Close to OnClickClose, Shoot to OnClickShoot and Finish to UnequipWeaponCard. Pair each
        /// call with UnequipWeaponCard, because C# events keep duplicate subscriptions. Unknown
        /// types do nothing.
        /// </summary>
        public void EquipWeaponCard(ESkillType skcType)
        {
            switch (skcType)
            {
                case ESkillType.Ts_skc_electric:
                    if (m_playerUICtrl != null)
                    {
                        WeaponCardUI_Electric ui = m_playerUICtrl.GetWeaponCardUIByType(skcType) as WeaponCardUI_Electric;
                        if (ui != null)
                        {
                            ui.OnElectricSet += SetWeaponCardValues;
                            ui.OnElectricClose += OnClickClose;
                            ui.OnElectricShoot += OnClickShoot;
                            ui.OnElectricFinish += UnequipWeaponCard;
                        }
                    }

                    break;

                case ESkillType.Ts_skc_drill:
                    if (m_playerUICtrl != null)
                    {
                        WeaponCardUI_Drill ui = m_playerUICtrl.GetWeaponCardUIByType(skcType) as WeaponCardUI_Drill;
                        if (ui != null)
                        {
                            ui.OnDrillSet += SetWeaponCardValues;
                            ui.OnDrillClose += OnClickClose;
                            ui.OnDrillShoot += OnClickShoot;
                            ui.OnDrillFinish += UnequipWeaponCard;
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The switch branches on removeType, but the UI object is fetched by m_curSKCType, so both
        /// are expected to name the same card. Handlers are removed only when m_SkillSys exists.
        /// The selection is then cleared, tier buttons reset and the current type set to None.
        /// </summary>
        public void UnequipWeaponCard(ESkillType removeType)
        {
            if (m_SkillSys != null)
            {
                switch (removeType)
                {
                    case ESkillType.Ts_skc_electric:
                        if (m_playerUICtrl != null)
                        {
                            WeaponCardUI_Electric ui = m_playerUICtrl.GetWeaponCardUIByType(m_curSKCType) as WeaponCardUI_Electric;
                            if (ui != null)
                            {
                                ui.OnElectricSet -= SetWeaponCardValues;
                                ui.OnElectricClose -= OnClickClose;
                                ui.OnElectricShoot -= OnClickShoot;
                                ui.OnElectricFinish -= UnequipWeaponCard;
                            }
                        }
                        break;

                    case ESkillType.Ts_skc_drill:
                        if (m_playerUICtrl != null)
                        {
                            WeaponCardUI_Drill ui = m_playerUICtrl.GetWeaponCardUIByType(m_curSKCType) as WeaponCardUI_Drill;
                            if (ui != null)
                            {
                                ui.OnDrillSet -= SetWeaponCardValues;
                                ui.OnDrillClose -= OnClickClose;
                                ui.OnDrillShoot -= OnClickShoot;
                                ui.OnDrillFinish -= UnequipWeaponCard;
                            }
                        }
                        break;

                    default:
                        break;
                }

            }

            if (m_curTierBtn != null)
            {
                // Clears the selected flag before the reference is dropped, so the tier button
                // does not stay marked.
                m_curTierBtn.m_bIsSelected = false;
                Debug.LogError("UnequipWeaponCard m_bIsSelected " + m_curTierBtn.m_bIsSelected);
                m_curTierBtn = null;
            }

            ResetTierButtons();
            // Cleared before the pending switch is handled. This way, the StartWeaponCard that
            // follows from the use page finds nothing equipped and takes the equip branch.
            m_curSKCType = ESkillType.None;

            // A change started in ChangeWeaponCard completes here. The use page opens for the new
            // card with the tier that StartWeaponCard stored in m_selectedTierBtn.
            if (m_switchToSkill != ESkillType.None)
            {
                SelectWeaponCard(m_switchToSkill, m_selectedTierBtn);
                m_switchToSkill = ESkillType.None;
            }
        }




        /// <summary>
        /// Returns 0 when sLevel is not a level name, the card type has no registered button, or
        /// the button has no tier for that level.
        /// </summary>
        public double GetWeaponCardBet(ESkillType skcType, string sLevel)
        {
            WeaponCardTierBtn tierBtn = GetTierButton(skcType, sLevel);
            if (tierBtn != null)
            {
                return tierBtn.m_dBet;
            }

            return 0;
        }

        /// <summary>
        /// Example: "SS" gives 0, "C" gives 4, and any string that is not a member name gives -1.
        /// </summary>
        public int ParseWeaponCardLevel(string sLevel)
        {
            if (Enum.IsDefined(typeof(WeaponCardLevel), sLevel))
            {
                return (int)Enum.Parse(typeof(WeaponCardLevel), sLevel);
            }
            return -1;
        }

        /// <summary>
        /// Count held by the confirmed tier, or 0 when no tier is confirmed.
        /// </summary>
        public int GetCurrentWeaponCardCount()
        {
            if (m_curTierBtn != null)
            { 
                return m_curTierBtn.m_iCount;
            }
            return 0;
        }

        /// <summary>
        /// Sends a close request (false, -1) to the shared toggle position once for each registered
        /// card button. With no buttons registered, nothing is sent.
        /// </summary>
        public void OnClickBackGround()
        {
            for (int i = 0; i < m_WeaponCardBtns.Count; i++)
            {
                WeaponCardButton btn   = m_WeaponCardBtns[i];
                m_WeaponCardTogglePosition.TriggerToggle(false, -1);
            }
        }
        /// <summary>
        /// Tracks which buttons have their toggle shown and activates the background only while
        /// that set is non-empty. Nothing is tracked when m_BackGroundBtn is not assigned.
        /// </summary>
        public void OnToggleFinish(WeaponCardButton btn, bool bIsShow)
        {
            if (m_BackGroundBtn != null)
            {
                if (bIsShow)
                {
                    if (!m_ToggledWeaponCardBtns.Contains(btn))
                    {
                        m_ToggledWeaponCardBtns.Add(btn);
                    }
                }
                else
                {
                    if (m_ToggledWeaponCardBtns.Contains(btn))
                    {
                        m_ToggledWeaponCardBtns.Remove(btn);
                    }
                }

                m_BackGroundBtn.SetActive(m_ToggledWeaponCardBtns.Count > 0);
            }
        }

        /// <summary>
        /// Registers the assigned buttons, with electric first, then drill. It builds the parallel
        /// type array and hooks the external events. Buttons start non-interactable until InitUI
        /// receives item info.
        /// </summary>
        private void Init()
        {
            if (m_SKC_ElectricBtn != null)
            {
                m_WeaponCardBtns.Add(m_SKC_ElectricBtn);
                m_SKC_ElectricBtn.SetWeaponCardType(ESkillType.Ts_skc_electric);
            }

            if (m_SKC_DrillBtn != null)
            {
                m_WeaponCardBtns.Add(m_SKC_DrillBtn);
                m_SKC_DrillBtn.SetWeaponCardType(ESkillType.Ts_skc_drill);
            }

            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                // Sized to the registered count, so with only the drill button assigned, index 0
                // is the drill.
                m_WeaponCardTypes = new ESkillType[m_WeaponCardBtns.Count];
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    m_WeaponCardTypes[i] = m_WeaponCardBtns[i].GetWeaponCardType();

                    var btn = m_WeaponCardBtns[i];
                    // Gives each button a reference back to this manager.
                    btn.Init(this);
                }
            }

            // Fetched once. If it is null, no skill events are hooked, InitUI never runs through
            // Event_Skc_ItemInfo, and StartWeaponCard does nothing.
            m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();
            if (m_SkillSys != null)
            {
                m_SkillSys.Event_Skc_SKillStart += OnSkillStart;
                m_SkillSys.Event_Skc_SkillUse += OnSkillUse;
                m_SkillSys.Event_Skc_SKillFinish += OnSkillFinish;
                m_SkillSys.Event_Skc_ItemInfo += InitUI;
                m_SkillSys.Event_Skc_Reuse += OnSkillReuse;

                // m_playerUICtrl is still null here, so SetButtonsClickable sends no UI command
                // and only disables the tier buttons.
                SetWeaponCardBtnsClickable(false);
                SetButtonsClickable(false, true);
            }

            if (WeaponManager.Instance != null)
            {
                WeaponManager.Instance.EnableFireEvent += OnEnableFire;
            }

            // Scene load and the first item info can arrive in either order. CheckBagItemUsage is
            // called from both and runs only once both flags are set.
            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.OnSceneLoadedEvent += OnSceneLoadFinish;
            }
        }

        private void OnSceneLoadFinish()
        {
            m_bIsSceneLoadFinished = true;

            CheckBagItemUsage();

            if (SceneLoading.instance != null)
            {
                SceneLoading.instance.OnSceneLoadedEvent -= OnSceneLoadFinish;
            }
        }

        /// <summary>
        /// Consumes a pending bag-item request stored on DragonCtrl.sFishHunterData, opens the use
        /// page for it, then clears the id and level so it runs once. An id not in m_ItemNameDict
        /// is left in place. An undefined level gives a null tier button, so the page stays closed
        /// but the request is still cleared.
        /// </summary>
        private void CheckBagItemUsage()
        {
            if (m_bIsInitialized && m_bIsSceneLoadFinished)
            {
                ESkillType skcType = ESkillType.None;
                if (m_ItemNameDict.TryGetValue(DragonCtrl.sFishHunterData.sUseItemID, out skcType))
                {
                    WeaponCardTierBtn tierBtn = GetTierButton(skcType, DragonCtrl.sFishHunterData.iUseItemLevel);
                    SelectWeaponCard(skcType, tierBtn);

                    DragonCtrl.sFishHunterData.sUseItemID = string.Empty;
                    DragonCtrl.sFishHunterData.iUseItemLevel = -1;
                }
            }
        }

        /// <summary>
        /// Handler for Event_Skc_ItemInfo. Every call refreshes the tier data. The first call also
        /// captures the seat and UI controller, enables input and prepares the use page. Later
        /// calls restore clickability only when no tier is selected or confirmed, and push the
        /// current tier's data to the UI.
        /// </summary>
        private void InitUI(JSON Data)
        {
            SetButtonData(Data);

            if (!m_bIsInitialized)
            {
                // Read once and reused by IsUsingOtherSkill and by ClosePlayerShoot in the
                // timeout.
                m_iPlayerSeat = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().seat;
                m_playerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(m_iPlayerSeat);

                SetWeaponCardBtnsClickable(true);
                SetButtonsClickable(true);

                // Set before CheckBagItemUsage, which requires it to be true.
                m_bIsInitialized = true;

                CheckBagItemUsage();

                if (m_WeaponCardUsePage != null)
                {
                    m_WeaponCardUsePage.Init(this);
                }
            }
            else
            {
                if (m_curTierBtn == null && m_selectedTierBtn == null)
                {
                    SetButtonsClickable(m_bIsClickable);
                }

                if (m_playerUICtrl != null && m_curSKCType != ESkillType.None && m_curTierBtn != null)
                {
                    m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.SetData, GenerateTierButtonData(m_curTierBtn));
                }
            }
        }

        /// <summary>
        /// Reads the "items" array. Items whose SkillCardType is not an ESkillType value, or whose
        /// level is not a level name, are skipped. Items for a type with no registered button are
        /// ignored. Example: a drill item with level "A", NormalQuantity 5 and bet 10 calls
        /// SetTierButtonData(A, 5, 10) on the drill button.
        /// </summary>
        private void SetButtonData(JSON Data)
        {
            JSON[] itemsArray = Data.ToArray<JSON>("items");

            for (int i = 0; i < itemsArray.Length; i++)
            {
                WeaponCardData itemData = new WeaponCardData(itemsArray[i]);

                if(!Enum.IsDefined(typeof(ESkillType), itemData.SkillCardType))
                {
                    continue;
                }

                if(!Enum.IsDefined(typeof(WeaponCardLevel), itemData.level))
                {
                    continue;
                }

                ESkillType skillCardType = (ESkillType)itemData.SkillCardType;
                WeaponCardLevel level = (WeaponCardLevel)Enum.Parse(typeof(WeaponCardLevel), itemData.level);
                int quatanityAmmo = itemData.NormalQuantity;
                double bet = itemData.bet;

                WeaponCardButton btn = GetButton(skillCardType);
                if (btn != null)
                {
                    btn.SetTierButtonData(level, quatanityAmmo, bet);
                    continue;
                }
            }
        }

        /// <summary>
        /// Relies on the parallel arrays: the position of the type in m_WeaponCardTypes is the
        /// position of its button. Returns null for an unregistered type, or when Init has not
        /// built the array.
        /// </summary>
        private WeaponCardButton GetButton(ESkillType type)
        {
            if(m_WeaponCardTypes != null && m_WeaponCardTypes.Length > 0)
            {
                int index = Array.IndexOf(m_WeaponCardTypes, type);
                if (index > -1)
                {
                    return m_WeaponCardBtns[index];
                }
            }

            return null;
        }

        /// <summary>
        /// The integer level must be a defined WeaponCardLevel value, so 5 or -1 returns null.
        /// </summary>
        private WeaponCardTierBtn GetTierButton(ESkillType skcType, int iLevel)
        {
            if (Enum.IsDefined(typeof(WeaponCardLevel), iLevel))
            {
                WeaponCardButton btn = GetButton(skcType);
                if (btn != null)
                {
                    return btn.GetTierButton(iLevel);
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the level name to its index first; for example, "B" becomes 3 before the button
        /// lookup.
        /// </summary>
        private WeaponCardTierBtn GetTierButton(ESkillType skcType, string sLevel)
        {
            if (Enum.IsDefined(typeof(WeaponCardLevel), sLevel))
            {
                int iLevel = (int)Enum.Parse(typeof(WeaponCardLevel), sLevel);
                WeaponCardButton btn = GetButton(skcType);
                if (btn != null)
                {
                    return btn.GetTierButton(iLevel);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the UI the requested value before the lock override, then applies the lock,
        /// optionally closes the toggles, and sets the tier buttons. Example: (true, false, true)
        /// tells the UI true, while the tier buttons and m_bIsClickable end up false. Toggles close
        /// only when bToggleClose is set and the final value is false.
        /// </summary>
        private void SetButtonsClickable(bool bEnable, bool bToggleClose = false, bool bIsBtnLocked = false)
        {
            if (m_playerUICtrl != null)
            {
                JSON data = new JSON();
                data["bIsClickable"] = bEnable;
                m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.SetClickable, data);
            }

            if (bIsBtnLocked)
            {
                bEnable = false;
            }

            if (bToggleClose && !bEnable)
            {
                if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
                {
                    for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                    {
                        WeaponCardButton btn = m_WeaponCardBtns[i];
                        m_WeaponCardTogglePosition.TriggerToggle(false, -1);
                    }
                }
            }

            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    WeaponCardButton btn = m_WeaponCardBtns[i];
                    btn.SetTierButtonsInteractable(bEnable);
                }
            }

            m_bIsClickable = bEnable;
        }

        /// <summary>
        /// Each card button resets its own tiers; UnequipWeaponCard and the timeout call this.
        /// </summary>
        private void ResetTierButtons()
        {
            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    var btn = m_WeaponCardBtns[i];
                    btn.ResetTierButtons();
                }
            }
        }

        /// <summary>
        /// Runs when any skill starts. If the main player now has a blocking skill, cooldowns stop
        /// and input is disabled. An equipped card with a confirmed tier is then put away at its
        /// level, and the UI countdown ends.
        /// </summary>
        private void OnSkillStart(ESkillType skillType)
        {
            if (IsUsingOtherSkill())
            {
                StopCoolDown();
                SetButtonsClickable(false);

                if (m_SkillSys != null && m_curTierBtn != null)
                {
                    switch (m_curSKCType)
                    {
                        case ESkillType.Ts_skc_electric:
                            {
                                Skc_SkillElectricObject skillElectricObject = m_SkillSys.getSkcElectricObject();
                                if (skillElectricObject != null)
                                {
                                    string level = m_curTierBtn.m_sLevel;
                                    m_SkillSys.getSkcElectricObject().SendSwitchWeapon(level, 0, 0);
                                }
                                m_playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownEnd);
                            }
                            break;

                        case ESkillType.Ts_skc_drill:
                            {
                                Skc_SkillDrillObject skillDrillObject = m_SkillSys.getSkcDrillObject();
                                if (skillDrillObject != null)
                                {
                                    string level = m_curTierBtn.m_sLevel;
                                    m_SkillSys.getSkcDrillObject().SendSwitchWeapon(level, 0, 0);
                                }
                                m_playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownEnd);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles reuse for any seat. Other players' UI gets display data only. For the main
        /// player, a pending ResetBet produces the ResetBet UI command. Otherwise, the data is set
        /// and a cooldown starts on the buttons and the UI. The bet comes from this manager's own
        /// tier table, whatever the seat.
        /// </summary>
        private void OnSkillReuse(ESkillType skcType, int iSeat, string sLevel, int iUseCount)
        {
            bool bIsMainPlayer = iSeat == ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().seat;

            JSON data = new JSON();
            data["dBet"] = GetWeaponCardBet(skcType, sLevel);
            data["sLevel"] = sLevel;
            data["iUse"] = iUseCount;
            data["bShowText"] = true;

            PlayerUICtrl playerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(iSeat);
            if (!bIsMainPlayer && playerUICtrl != null)
            {
                playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.SetData, data);
            }
            else if (bIsMainPlayer && m_playerUICtrl != null)
            {
                if (m_status == WeaponCardStatus.ResetBet)
                {
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.ResetBet, data);
                }
                else
                {
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.SetData, data);
                    StartCoolDown(m_fCoolDown);

                    data = new JSON();
                    data["fCoolDown"] = m_fCoolDown;
                    m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.StartCoolDown, data);
                }

                // Cleared only on the main player's path, so another seat's reuse leaves a pending
                // status untouched.
                m_status = WeaponCardStatus.None;
            }
        }

        /// <summary>
        /// Applies the remaining quantity to the confirmed tier and the UI. Before a tier is
        /// confirmed, only the UI is updated.
        /// </summary>
        private void OnSkillUse(int iQuantity)
        {
            if (m_curTierBtn != null)
            {
                m_curTierBtn.SetCount(iQuantity);
            }

            if (m_playerUICtrl != null)
            {
                JSON data = new JSON();
                data["sCount"] = iQuantity;
                m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.SetData, data);
            }
        }

        /// <summary>
        /// Acts only for the main player, based on m_status. None with a confirmed tier: start
        /// cooldown and put the card away at its level. ResetBet: start cooldown and replay
        /// StartWeaponCard with the stored tier and count, which the still-set status routes to
        /// ReuseWeaponCard. Close: start cooldown and clear the status.
        /// </summary>
        public void DeclareFinish(ESkillType skillType, bool bIsMainPlayer)
        {
            if (bIsMainPlayer)
            {
                switch (m_status)
                {
                    case WeaponCardStatus.None:
                        if (m_curTierBtn != null && m_playerUICtrl != null)
                        {
                            StartCoolDown(m_fCoolDown);
                            
                            if (m_SkillSys != null)
                            {
                                if (skillType == ESkillType.Ts_skc_electric)
                                {
                                    m_SkillSys.getSkcElectricObject().SendSwitchWeapon(m_curTierBtn.m_sLevel, 0, 0);
                                }
                                else if (skillType == ESkillType.Ts_skc_drill)
                                {
                                    m_SkillSys.getSkcDrillObject().SendSwitchWeapon(m_curTierBtn.m_sLevel, 0, 0);
                                }
                            }

                            m_status = WeaponCardStatus.None;
                        }
                        break;
                    case WeaponCardStatus.ResetBet:
                        StartCoolDown(m_fCoolDown);
                        StartWeaponCard(m_curSKCType, m_selectedTierBtn, m_iUseCount);
                        break;
                    case WeaponCardStatus.Close:
                        StartCoolDown(m_fCoolDown);
                        m_status = WeaponCardStatus.None;
                        break;
                }
            }
        }

        /// <summary>
        /// Stops the timeout and re-enables input if nothing blocks it. The handle is left set, and
        /// StartTimeOutCountDown replaces it on the next start.
        /// </summary>
        private void OnSkillFinish(ESkillType skillType)
        {
            if (m_timeOutCoroutine != null)
            {
                StopCoroutine(m_timeOutCoroutine);
            }

            CheckWeaponCardUsable();
        }

        /// <summary>
        /// Input is re-enabled only when firing is turned on after InitUI. Turning it off records
        /// the flag but does not disable anything here.
        /// </summary>
        private void OnEnableFire(bool bEnable)
        {
            m_bIsEnableFire = bEnable;
            if (bEnable && m_bIsInitialized)
            {
                CheckWeaponCardUsable();
            }
        }

        /// <summary>
        /// Only ever enables the tier buttons, and only when no blocking skill is active and firing
        /// is allowed.
        /// </summary>
        private void CheckWeaponCardUsable()
        {
            if (!IsUsingOtherSkill() && m_bIsEnableFire)
            {
                SetButtonsClickable(true);
            }
        }

        /// <summary>
        /// Looks up the skills under m_iPlayerSeat. Returns true on the first skill that is neither
        /// in m_ignoreList nor a card type. Example: [Freeze, Ts_skc_drill] gives false, and adding
        /// any other type gives true. With no SkillSystem or no entry for the seat, it returns
        /// false.
        /// </summary>
        private bool IsUsingOtherSkill()
        {
            if (m_SkillSys != null)
            {
                List<SkillModel> mySkills = null;
                m_SkillSys.m_PlayerSkillList.TryGetValue(m_iPlayerSeat, out mySkills);
                if (mySkills != null && mySkills.Count > 0)
                {
                    for (int i = 0; i < mySkills.Count; i++)
                    {
                        ESkillType skillType = mySkills[i].SkillType;
                        if (!m_ignoreList.Contains(skillType) && !m_weaponCardTypeList.Contains(skillType))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the equip request with the level and use count; the second argument is 1 here,
        /// where the put-away calls pass 0, 0. UI event subscription is handled separately by the
        /// public overload. Types other than the two cards do nothing.
        /// </summary>
        private void EquipWeaponCard(ESkillType skcType, string sLevel, int iUseCount)
        {
            switch (skcType)
            {
                case ESkillType.Ts_skc_electric:
                    m_SkillSys.getSkcElectricObject().SendSwitchWeapon(sLevel, 1, iUseCount);
                    break;

                case ESkillType.Ts_skc_drill:
                    m_SkillSys.getSkcDrillObject().SendSwitchWeapon(sLevel, 1, iUseCount);
                    break;
            }
       }

        /// <summary>
        /// Ends the UI countdown, then resends the equip request at the stored tier's level with
        /// the new use count. In the ResetBet replay, tierBtn is m_selectedTierBtn.
        /// </summary>
        private void ReuseWeaponCard(ESkillType skcType, WeaponCardTierBtn tierBtn, int iUseCount)
        {
            switch (skcType)
            {
                case ESkillType.Ts_skc_electric:
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.CountDownEnd);
                    m_SkillSys.getSkcElectricObject().SendSwitchWeapon(tierBtn.m_sLevel, 1, iUseCount);
                    break;

                case ESkillType.Ts_skc_drill:
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.CountDownEnd);
                    m_SkillSys.getSkcDrillObject().SendSwitchWeapon(tierBtn.m_sLevel, 1, iUseCount);
                    break;
            }
        }

        /// <summary>
        /// Marks ResetBet and hides the declare board without animation. No request goes to the
        /// skill system here. The ResetBet case in DeclareFinish continues the flow later.
        /// </summary>
        private void ResetWeaponCardBet(ESkillType skcType)
        {
            switch (skcType)
            {
                case ESkillType.Ts_skc_electric:
                    m_status = WeaponCardStatus.ResetBet;

                    JSON data_Electric = new JSON();
                    data_Electric["bUseAnimation"] = false;
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.HideDeclareBoard, data_Electric);
                    break;

                case ESkillType.Ts_skc_drill:
                    m_status = WeaponCardStatus.ResetBet;

                    JSON data_Drill = new JSON();
                    data_Drill["bUseAnimation"] = false;
                    m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.HideDeclareBoard, data_Drill);
                    break;
            }
        }

        /// <summary>
        /// The current card is put away using the equipped tier button's level. The new card is equipped
        /// later, once UnequipWeaponCard sees m_switchToSkill.
        /// </summary>
        private void ChangeWeaponCard(ESkillType switchToSkcType, WeaponCardTierBtn tierBtn)
        {
            // Falls back to the new selection's level when no tier is confirmed. Example: electric
            // confirmed at "A" is put away with "A". With m_curTierBtn null and drill "S" chosen,
            // "S" is used.
            string sPutAwayLevel = m_curTierBtn != null ? m_curTierBtn.m_sLevel : tierBtn.m_sLevel;
            switch (m_curSKCType)
            {
                case ESkillType.Ts_skc_electric:
                    m_switchToSkill = switchToSkcType;
                    m_SkillSys.getSkcElectricObject().SendSwitchWeapon(sPutAwayLevel, 0, 0);
                    m_playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownEnd);
                    // Input stays disabled until the put-away finishes and UnequipWeaponCard opens
                    // the new card.
                    SetButtonsClickable(false);
                    break;

                case ESkillType.Ts_skc_drill:
                    m_switchToSkill = switchToSkcType;
                    m_SkillSys.getSkcDrillObject().SendSwitchWeapon(sPutAwayLevel, 0, 0);
                    m_playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownEnd);
                    SetButtonsClickable(false);
                    break;
            }
        }

        /// <summary>
        /// Handler for the UI Set event; ignored skill types change nothing. A pending selection
        /// becomes the confirmed tier: the old tier is deselected and the UI receives its data with
        /// iUse. The current type is updated and input is enabled, subject to m_bIsBtnLocked, even
        /// when no selection was pending.
        /// </summary>
        private void SetWeaponCardValues(ESkillType skcType, int iUseCount)
        {
            if (!m_ignoreList.Contains(skcType))
            {
                if (m_curTierBtn != null && m_selectedTierBtn != null)
                {
                    m_curTierBtn.m_bIsSelected = false;
                    Debug.LogError("SetWeaponCardValues m_bIsSelected " + m_curTierBtn.m_bIsSelected);
                }

                if(m_selectedTierBtn != null)
                {
                    m_curTierBtn = m_selectedTierBtn;
                    m_curTierBtn.m_bIsSelected = true;
                    m_selectedTierBtn = null;

                    Debug.LogError("m_selectedTierBtn = null ");

                    if (m_playerUICtrl != null)
                    {
                        JSON data = GenerateTierButtonData(m_curTierBtn);
                        if (data != null)
                        {
                            data["iUse"] = iUseCount;
                            m_playerUICtrl.SendWeaponCardUICommand(skcType, WeaponCardUIAction.SetData, data);
                        }
                    }
                }

                m_curSKCType = skcType;
                SetButtonsClickable(true, false, m_bIsBtnLocked);
            }
        }

        /// <summary>
        /// Tier buttons stay disabled after a shot is fired.
        /// </summary>
        private void OnClickShoot()
        {
           SetButtonsClickable(false);
        }

        /// <summary>
        /// Marks Close, so DeclareFinish only starts the cooldown and clears the status, without
        /// sending a put-away request.
        /// </summary>
        private void OnClickClose()
        {
            SetButtonsClickable(false);
            m_status = WeaponCardStatus.Close;
        }

        /// <summary>
        /// Acts on the card-level buttons, unlike SetButtonsClickable, which acts on their tier
        /// buttons.
        /// </summary>
        private void SetWeaponCardBtnsClickable(bool bClickable)
        {
            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    WeaponCardButton btn = m_WeaponCardBtns[i];
                    btn.SetClickable(bClickable);
                }
            }
        }

        /// <summary>
        /// Every card button runs the same cooldown length at once.
        /// </summary>
        private void StartCoolDown(float fTime)
        {
            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    m_WeaponCardBtns[i].StartCoolDown(fTime);
                }
            }
        }

        private void StopCoolDown()
        {
            if (m_WeaponCardBtns != null && m_WeaponCardBtns.Count > 0)
            {
                for (int i = 0; i < m_WeaponCardBtns.Count; i++)
                {
                    m_WeaponCardBtns[i].StopCoolDown();
                }
            }
        }

        /// <summary>
        /// Keeps at most one timer running; a restart begins a fresh 70-second window.
        /// </summary>
        private void StartTimeOutCountDown()
        {
            if (m_timeOutCoroutine != null)
            {
                StopCoroutine(m_timeOutCoroutine);
                m_timeOutCoroutine = null;
            }
            m_timeOutCoroutine = StartCoroutine(TimeOutCountDown());
        }

        /// <summary>
        /// If 70 seconds pass without OnSkillFinish or a restart, the UI is closed, the player's
        /// shooting is ended for the current card, and all selection state goes back to its initial
        /// values. Tier buttons are reset, a cooldown starts, and input is re-enabled if allowed.
        /// </summary>
        private IEnumerator TimeOutCountDown()
        {
            yield return new WaitForSeconds(m_timeOut);

            Debug.LogError("[WeaponCard] Time Out! Reset to initial state.");

            // Runs before m_curSKCType is cleared, since the UI commands are addressed by that
            // type.
            if (m_playerUICtrl != null && m_curSKCType != ESkillType.None)
            {
                // Hide UI
                m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.CloseUI);

                JSON data = new JSON();
                data["bUseAnimation"] = false;
                m_playerUICtrl.SendWeaponCardUICommand(m_curSKCType, WeaponCardUIAction.HideDeclareBoard, data);
            }

            if (m_SkillSys != null)
            {
                if (m_curSKCType == ESkillType.Ts_skc_electric)
                {
                    m_SkillSys.getSkcElectricObject().ClosePlayerShoot(m_iPlayerSeat);
                }
                else if (m_curSKCType == ESkillType.Ts_skc_drill)
                {
                    m_SkillSys.getSkcDrillObject().ClosePlayerShoot(m_iPlayerSeat);
                }
            }

            // Clears every piece of shared state, so the next StartWeaponCard takes the plain
            // equip branch.
            m_curSKCType = ESkillType.None;
            m_curTierBtn = null;
            m_selectedTierBtn = null;
            m_status = WeaponCardStatus.None;
            m_switchToSkill = ESkillType.None;

            ResetTierButtons();
            StartCoolDown(m_fCoolDown);
            CheckWeaponCardUsable();
        }

        /// <summary>
        /// Packs the tier's level, bet and count, with the count as a string. Returns null for a
        /// null tier, and SetWeaponCardValues checks for that.
        /// </summary>
        private JSON GenerateTierButtonData(WeaponCardTierBtn tierBtn)
        {
            if (tierBtn != null)
            {
                return new JSON()
                {
                    ["sLevel"] = tierBtn.m_sLevel,
                    ["dBet"] = tierBtn.m_dBet,
                    ["sCount"] = tierBtn.m_iCount.ToString()
                };
            }

            return null;
        }
    }
}
