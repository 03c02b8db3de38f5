/*
 * Drives the main player's skill icon bar. It collects SkillIcon components from its own children
 * and from SkillToolLeft, then listens to the skill system's events to initialise, update, start
 * and stop those icons. Clicks pass through a chain of checks before a use-skill request is sent:
 * UI unlock, VIP, money against bet, cooldown, and quantity or gems. Two icon groups fold into a
 * point and unfold with DOTween tweens: Lock, Violent, Thunder and ThunderTwo on the right, and
 * Summon and Freeze on the left. Init must run from Start before any handler or move method, and
 * OnDestroy removes the same subscriptions.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{

    /// <summary>
    /// Needs a SkillToolLeft reference set before Start, because Init reads its children without a
    /// null check.
    /// </summary>
    public class SkillUIManager : MonoBehaviour
    {
        /// <summary>
        /// Taken from GameClient in Init. It is both the event source and the target of
        /// SendUseSkill, and OnDestroy dereferences it without a null check.
        /// </summary>
        private SkillSystem m_SkillSys;
        /// <summary>
        /// Holds this object's own SkillIcon children first, followed by SkillToolLeft's. Every
        /// lookup uses Array.Find or a forward loop, so when two icons share a type the earlier one
        /// wins.
        /// </summary>
        private SkillIcon[] m_Items;
        private SkillIcon[] m_Items_left;
        private SkillIconTips m_Tips;

        //Is Get Skill Info, init this UI
        private bool m_IsInit;
        //Is Can Use skill(Lock, Freeze...)
        private bool m_IsUnLockUI;

        /// <summary>
        /// When non-null, a Summon click sends this value under the key force_assign_fish; for any
        /// other click it is ignored.
        /// </summary>
        private string m_iSummonTrigger;
        public string SummonTrigger { get { return m_iSummonTrigger; } set { m_iSummonTrigger = value; } }

        public SkillIcon _Lock;
        public SkillIcon _Freeze;
        public SkillIcon _Summon;
        public SkillIcon _Thunder;
        public SkillIcon _Violent;
        public SkillIcon _ThunderTwo;

        /// <summary>
        /// Resting local positions of the six named icons, captured once in Init. They stay zero
        /// until Init has run.
        /// </summary>
        private Vector3 _vLock = Vector3.zero;
        private Vector3 _vViolent = Vector3.zero;
        private Vector3 _vFreeze = Vector3.zero;
        private Vector3 _vSummon = Vector3.zero;
        private Vector3 _vMiddle = Vector3.zero;
        private Vector3 _vThunder = Vector3.zero;
        private Vector3 _vThunderTwo = Vector3.zero;
        /// <summary>
        /// Fold point for the left group, derived in Init from the Summon and Freeze rest
        /// positions.
        /// </summary>
        private Vector3 _vMiddleLeft = Vector3.zero;
        private Vector3 _vFreezeFireStormPos = new Vector3(-40, 98, 0);
        private Vector3 _vSummonFireStormPos = new Vector3(40, 98, 0);

        [SerializeField]
        private GameObject SkillExtendArrow;
        [SerializeField]
        private GameObject SkillExtendLeftArrow;
        [SerializeField]
        private Animator SkillExtendEffect;
        [SerializeField]
        private Animator SkillExtendLeftEffect;
        [SerializeField]
        private string SkillExtendEffectName;
        /// <summary>
        /// Passed as the duration, in seconds, of every fold and unfold tween in this class.
        /// </summary>
        public float skillMoveSpeed = 0.8f;
        /// <summary>
        /// Number of seconds that MoveSkillIcon and MoveLeftSkillIcon both stay blocked after
        /// either one toggles.
        /// </summary>
        [SerializeField]
        private float m_fMoveSkillIconCD;
        /// <summary>
        /// True while the right-hand group is folded. Only MoveSkillIcon flips it, and
        /// MoveSkillForFireStorm reads it.
        /// </summary>
        private bool m_bIsHide = false;
        /// <summary>
        /// A single cooldown flag shared by both move methods, set and cleared only by
        /// CountSkillIconCD.
        /// </summary>
        private bool m_bSkillMoveCD = false;
        /// <summary>
        /// True while Summon and Freeze are folded into _vMiddleLeft.
        /// </summary>
        private bool m_bIsHideLeftIcon = false;

        [System.NonSerialized]
        public bool IsReLockSkill;

        [System.NonSerialized]
        public bool IsReViolentSkill;

        [System.NonSerialized]
        public bool IsReThunderSkill;

        [System.NonSerialized]
        public bool IsReThunderTwoSkill;

        public GameObject SkillTipObj;
        public GameObject skillTipObjText;
        public GameObject SkillToolLeft;

        /// <summary>
        /// Returns the runtime type name, which prefixes every log line; a subclass would log under
        /// its own name.
        /// </summary>
        public string RegisterName
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Builds the icon cache and subscriptions once the scene object starts.
        /// </summary>
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Removes the same eleven handlers that SetListener adds. PlayerUIManager is null-checked
        /// here, but the skill system is not.
        /// </summary>
        void OnDestroy()
        {
            m_SkillSys.Event_GetSkillIconList -= OnInitInfoMessage;
            m_SkillSys.Event_UseSkill -= OnUseSkillMessage;
            m_SkillSys.Event_SKillStart -= OnSkillStartMessage;
            m_SkillSys.Event_SkillFinish -= OnSkillFinishMessage;
            m_SkillSys.Event_ClickEnabled -= SetClickEnabled;
            m_SkillSys.Event_StopLockSkillLoop -= CloseLockEffect;
            m_SkillSys.Event_StopViolentSkillLoop -= CloseViolentEffect;
            m_SkillSys.Event_StopThunderSkillLoop -= CloseThunderEffect;
            m_SkillSys.Event_StopThunderTwoSkillLoop -= CloseThunderTwoEffect;

            m_SkillSys.Event_FireStormMoveSkill -= MoveSkillForFireStorm;

            if (PlayerUIManager.Instance != null)
            {
                PlayerUIManager.Instance.Event_SkillLoopTip -= OpenSkillLoopTip;
            }
        }

        /// <summary>
        /// Order matters. Flags are reset, events are subscribed, then icons are gathered and their
        /// rest positions cached. Each of the six types Summon, Freeze, Lock, Violent, Thunder and
        /// ThunderTwo must be present, because Array.Find returns null for a missing one and the
        /// next localPosition read would throw.
        /// </summary>
        void Init()
        {
            // The UI starts locked; it is unlocked by the first icon list or by
            // SetClickEnabled(true).
            m_IsInit = false;
            m_IsUnLockUI = false;

            m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();

            SetListener();

            SkillIcon[] Item = GetComponentsInChildren<SkillIcon>();
            m_Items_left = SkillToolLeft.GetComponentsInChildren<SkillIcon>();
            // Sizes the combined array to both sources, then copies the left-tool icons in after
            // the local ones at offset Item.Length.
            m_Items = new SkillIcon[Item.Length + m_Items_left.Length];
            Array.Copy(Item, m_Items, Item.Length);
            Array.Copy(m_Items_left, 0, m_Items, Item.Length, m_Items_left.Length);

            _Summon = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.Summon);
            _Freeze = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.Freeze);
            _Lock = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.Lock);
            _Violent = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.Violent);
            _Thunder = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.Thunder);
            _ThunderTwo = Array.Find(m_Items, _Item => _Item.IconID == ESkillType.ThunderTwo);


            // These localPosition values are the targets that the unfold and fire-storm restore
            // tweens later return to.
            _vLock = _Lock.gameObject.transform.localPosition;
            _vViolent = _Violent.gameObject.transform.localPosition;
            _vSummon = _Summon.gameObject.transform.localPosition;
            _vFreeze = _Freeze.gameObject.transform.localPosition;
            _vThunder = _Thunder.gameObject.transform.localPosition;
            _vThunderTwo = _ThunderTwo.gameObject.transform.localPosition;

            // Mirrors Summon's x and adds the two y values. With Summon at (-120, 40) and Freeze
            // at (-120, -40), the point is (120, 0, 0).
            _vMiddleLeft = new Vector3(_vSummon.x * -1, _vSummon.y + _vFreeze.y, 0);
            // Sums Lock's and Violent's x and z and negates Lock's y. With Lock at (100, 50, 0)
            // and Violent at (-100, -50, 0), the point is (0, -50, 0).
            _vMiddle = new Vector3(_vLock.x + _vViolent.x, _vLock.y * -1, _vLock.z + _vViolent.z);
        }

        /// <summary>
        /// Polls at the end of each frame until GameClient exists, then fetches the skill system
        /// and subscribes, repeating the first half of Init.
        /// </summary>
        IEnumerator WaitSkillSystem()
        {
            while (ValriZo.GameClient.Instance == null)
                yield return new WaitForEndOfFrame();

            m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();

            SetListener();
        }

        /// <summary>
        /// Adds ten skill-system handlers and one PlayerUIManager handler. Any handler added here
        /// needs a matching removal in OnDestroy.
        /// </summary>
        void SetListener()
        {
            //已經介接訊息 填入OnInitInfoMessage()
            m_SkillSys.Event_GetSkillIconList += OnInitInfoMessage;
            //已經介接訊息 填入OnUseSkillMessage()
            m_SkillSys.Event_UseSkill += OnUseSkillMessage;
            //已經介接訊息 填入OnSkillStartMessage()
            m_SkillSys.Event_SKillStart += OnSkillStartMessage;
            //已經介接訊息 填入OnSkillFinishMessage()
            m_SkillSys.Event_SkillFinish += OnSkillFinishMessage;
            //已經介接訊息 填入SetClickEnabled()
            m_SkillSys.Event_ClickEnabled += SetClickEnabled;
            //已經介接訊息 填入MoveSkillForFireStorm
            m_SkillSys.Event_FireStormMoveSkill += MoveSkillForFireStorm;
            //已經介接訊息 填入CloseLockEffect
            m_SkillSys.Event_StopLockSkillLoop += CloseLockEffect;

            //已經介接訊息 填入CloseViolentEffect
            m_SkillSys.Event_StopViolentSkillLoop += CloseViolentEffect;

            //已經介接訊息 填入CloseThunderEffect
            m_SkillSys.Event_StopThunderSkillLoop += CloseThunderEffect;

            //已經介接訊息 填入CloseThunderTwoEffect
            m_SkillSys.Event_StopThunderTwoSkillLoop += CloseThunderTwoEffect;

            // PlayerUIManager.Instance must already exist when this runs, since it is dereferenced
            // directly.
            PlayerUIManager.Instance.Event_SkillLoopTip += OpenSkillLoopTip;
        }

        /// <summary>
        /// Matches each icon to the DataList entry whose SkillID equals the icon's IconID cast to
        /// int. It passes that entry's index in DataList to Init. For example, with SkillIDs [3,
        /// 5], the icon whose IconID is 5 gets Init(1, entry). An icon with no match only logs a
        /// warning and keeps its previous state.
        /// </summary>
        void OnInitInfoMessage(SkillIconData[] DataList)
        {
            for (int n = 0; n < m_Items.Length; n++)
            {
                SkillIcon _Icon = m_Items[n];

                //non-static index
                int _ID = ((int)_Icon.IconID);

                int _Idx = Array.FindIndex(DataList, _Obj => _Obj.SkillID == _ID);

                // FindIndex returns -1 when nothing matches, so a negative index maps to null. A
                // null element stored in DataList takes the same path.
                SkillIconData _Data = _Idx >= 0 ? DataList[_Idx] : null;
                if (_Data != null)
                    _Icon.Init(_Idx, _Data);
                else
                    Debug.LogWarning("[" + this.RegisterName + "] Get Icon Data " + _ID + " is NULL");
            }

            // Only the first list unlocks the UI. Later lists leave whatever value SetClickEnabled
            // last set.
            if (!m_IsInit)
            {
                m_IsUnLockUI = true;
            }

            m_IsInit = true;
        }

        /// <summary>
        /// Forwards fresh icon data to the first icon of that type; an unknown type only logs a
        /// warning.
        /// </summary>
        public void OnUseSkillMessage(ESkillType SkillID, SkillIconData IconData)
        {
            Debug.Log("[" + this.RegisterName + "] ItemIcon " + SkillID.ToString() + " Is Use!", Debug.PrintLevel.all);

            var _Icon = Array.Find(m_Items, _Item => _Item.IconID == SkillID);
            if (_Icon == null)
            {
                Debug.LogWarning("[" + this.RegisterName + "] ItemIcon " + SkillID.ToString() + " = null");
                return;
            }

            _Icon.SetData(IconData);
        }

        /// <summary>
        /// Unlocks the matching icon. No event in SetListener is wired to this, so it runs only
        /// when called from outside.
        /// </summary>
        public void OnStopUseSkillMessage(ESkillType SkillID)
        {
            Debug.Log("[" + this.RegisterName + "] ItemIcon " + SkillID.ToString() + " is STOP !", Debug.PrintLevel.all);

            var _Icon = Array.Find(m_Items, _Item => _Item.IconID == SkillID);

            if (_Icon == null)
            {
                Debug.LogWarning("[" + this.RegisterName + "] ItemIcon " + SkillID.ToString() + " = null");
                return;
            }

            _Icon.UnLock();
        }

        /// <summary>
        /// Starts the icon's in-use display for _time, with the value passed straight through to
        /// StartUsing.
        /// </summary>
        public void OnSkillStartMessage(ESkillType SkillID, float _time)
        {
            var _Icon = Array.Find(m_Items, _Item => _Item.IconID == SkillID);

            if (_Icon == null)
            {
                Debug.LogWarning("[" + this.RegisterName + "] Icon " + SkillID.ToString() + " = null");
                return;
            }

            _Icon.StartUsing(_time);
        }

        /// <summary>
        /// Ends the icon's in-use display; an unknown type only logs a warning.
        /// </summary>
        public void OnSkillFinishMessage(ESkillType SkillID)
        {
            var _Icon = Array.Find(m_Items, _Item => _Item.IconID == SkillID);

            if (_Icon == null)
            {
                Debug.LogWarning("[" + this.RegisterName + "] Icon " + SkillID.ToString() + " = null");
                return;
            }

            _Icon.StopUsing();
        }

        //for Hit UI button/icon.(passive)
        public void OnClickItem(SkillIcon Icon)
        {
            // Payload for SendUseSkill. It stays null unless this is a Summon click with a trigger
            // set. Each check below returns early on failure, so their order decides which message
            // the player sees.
            JSON value = null;

            // Any click first closes an open loop tip by raising the tip event with false, and
            // OpenSkillLoopTip handles that.
            if (SkillTipObj.activeInHierarchy && PlayerUIManager.Instance.Event_SkillLoopTip != null)
            {
                PlayerUIManager.Instance.Event_SkillLoopTip(false);
            }

            //UI not unlock
            if (!m_IsUnLockUI && Icon.IconID != ESkillType.Freeze && Icon.IconID != ESkillType.Summon)
            {
                // Reached only while the UI is locked and the icon is neither Freeze nor Summon;
                // those two bypass the unlock gate.
                SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_REJECT", ESystemMsgType.NormaldMsg);
                return;
            }

            //VIP(Default0) not enough
            if (Icon.VipNotEnough)
            {
                // Fallback label for the next VIP level, so m_VIP 2 gives "VIP3". When a lobby
                // instance exists, its text for m_VIP replaces this label.
                string iVipLevel = "VIP" + (Icon.m_VIP+1).ToString();

                if (GameLogic_Lobby.Instance != null)
                    iVipLevel = GameLogic_Lobby.Instance.GetVIPText(Icon.m_VIP);

                // The localised template receives the VIP label. The panel's after-callback closes
                // the panel and then opens the flash sale.
                PopWindow_Global.Instance.MSGPanel.UpdateMSG(string.Format(LanguageManager.Instance.GetStaticString("SKILL_VIP_LOCK_MSG"),iVipLevel),
                    Msg_behavior_advance.TMsgType.Normal, AfterFunc: (obj) =>
                    {
                        //按下 關閉 VIP鎖定訊息
                        PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
                        //按下 OK 開啟 VIP商城
                        PlayerUIManager.Instance.OnOpenFlashSale();
                    }, BtnText: LanguageManager.Instance.GetStaticString("SKILL_VIP_LOCK_BTN"));
                return;
            }

            //Only Skill_Summon has value
            if (Icon.IconID == ESkillType.Summon && m_iSummonTrigger != null)
            {
                // Attaches the stored trigger as force_assign_fish in a new JSON payload.
                value = new JSON();
                value["force_assign_fish"] = m_iSummonTrigger;
            }

            // Money comes from the main seat's UI controller and the bet from the main player;
            // both feed the cost checks below.
            double _playerMoney = PlayerUIManager.Instance.GetPlayerUICtrl(m_SkillSys.getGameSystem().getMainPlayerSeat()).GetUiMoney();
            double _playerBet = (double)m_SkillSys.getGameSystem().getMainPlayer().bet_value;
            // Required money is a multiple of the bet: 1× for Lock and Laser, 2× for Violent, 3×
            // for Thunder and 5× for ThunderTwo. With a bet of 100 and money of 250, Violent
            // passes (200) but Thunder (300) opens the buy-coin view. Money at or below zero fails
            // even when the bet is zero.
            if (Icon.IconID == ESkillType.Lock || Icon.IconID == ESkillType.Laser)
            {
                if (_playerMoney <= 0 || _playerMoney < _playerBet)
                {
                    PlayerUIManager.Instance.OnOpenInGameBuyCoinView(true);
                    return;
                }
            }
            else if (Icon.IconID == ESkillType.Violent)
            {
                if (_playerMoney <= 0 || _playerMoney < (_playerBet * 2d))
                {
                    PlayerUIManager.Instance.OnOpenInGameBuyCoinView(true);
                    return;
                }
            }
            else if (Icon.IconID == ESkillType.Thunder)
            {
                if (_playerMoney <= 0 || _playerMoney < (_playerBet * 3d))
                {
                    PlayerUIManager.Instance.OnOpenInGameBuyCoinView(true);
                    return;
                }
            }
            else if (Icon.IconID == ESkillType.ThunderTwo)
            {
                if (_playerMoney <= 0 || _playerMoney < (_playerBet * 5d))
                {
                    PlayerUIManager.Instance.OnOpenInGameBuyCoinView(true);
                    return;
                }
            }



            //Skill was locked, reject and some MaskUI(Rejected...)
            if (Icon.IconID == ESkillType.Lock
                || Icon.IconID == ESkillType.Laser
                || Icon.IconID == ESkillType.Violent
                || Icon.IconID == ESkillType.Thunder
                || Icon.IconID == ESkillType.ThunderTwo)
            {
                // The bet-based skills are also refused while WeaponManager has firing disabled,
                // and they show the same cooldown message.
                if (Icon.RejectSkUsing || !WeaponManager.Instance.m_bEnableFire)
                {
                    SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_COOLDOWN", ESystemMsgType.NormaldMsg);
                    return;
                }
            }
            else if (Icon.IconID == ESkillType.Freeze || Icon.IconID == ESkillType.Summon)
            {
                // Freeze and Summon skip the weapon check and stop only on the icon's own reject
                // flag.
                if (Icon.RejectSkUsing)
                {
                    SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_COOLDOWN", ESystemMsgType.NormaldMsg);
                    return;
                }
            }

            // Becomes true only after every check below passes; any other outcome leaves nothing
            // sent.
            bool _IsCheckAll = false;

            //The item is Lock/Summon ... or some Type for not use (None)
            if (Icon.IconID != ESkillType.None)
            {
                // The skill system must not reject this icon's index, and the icon must not be
                // click-locked, in use, or skill-locked. If any of these fails, the click is
                // dropped with no message.
                if (m_SkillSys.CheckNotRejectSkill(Icon.IconIndex)
                    && !Icon.IsClickLocked
                    && !Icon.IsUsing
                    && !Icon.IsLockSkill)
                {
                    //check Q is zero
                    if (Icon.IsQentityZero)
                    {
                        // With zero quantity left, the skill is paid for in gems, so the main
                        // player's gem count is checked.
                        GameSystem _GameSys = m_SkillSys.getGameSystem();
                        Player _MainPlayer = _GameSys.getMainPlayer();
                        //Gem(diamond) not enough
                        if (!Icon.CheckDimond(_MainPlayer.gem))
                        {
                            // 判斷有沒有免費鏡頭道具
                            if (BuyCtrl.Instance.SkillTacoFHFlashSale(Icon.IconID))
                                PlayerUIManager.Instance.OnOpenFlashSale();
                            else
                                PlayerUIManager.Instance.OnOpenInGameBuyCoinView(false);
                        }
                        else
                        {
                            // Enough gems, so the skill can be sent and paid for in gems.
                            _IsCheckAll = true;
                        }
                    }
                    //Q not zero
                    else
                    {
                        // Quantity remains, so no gem check is needed.
                        _IsCheckAll = true;
                    }
                }
            }
            else
            {
                // An icon of type None never sends a request; the click only logs its GameObject
                // name.
                Debug.LogWarning("[" + this.RegisterName + "] Item " + Icon.gameObject.name + " is Type = NONE!");
            }

            //full pass, send skill message
            if (_IsCheckAll)
            {
                // Sends the skill type as an int along with the payload, which is null except in
                // the Summon-with-trigger case.
                m_SkillSys.SendUseSkill((int)Icon.IconID, value);

                //is Trigger Mode(Lock only)
                if (Icon.IsLoopSkill)
                {
                    // Loop-type icons enter their loop handling right after the request is sent.
                    Icon.CheckLoop();
                }

                // Runs the icon's reject-delay coroutine on this component, so Unity stops it if
                // this object is disabled or destroyed.
                StartCoroutine(Icon.DelayRejectSkill(0.5f));
            } //IsCheck
        }

        //for Hover UI Info tips.
        public void OnHoverIcon(SkillIcon Icon)
        {
        }

        /// <summary>
        /// Wired to Event_ClickEnabled. Passing false blocks clicks on every icon except Freeze and
        /// Summon.
        /// </summary>
        public void SetClickEnabled(bool IsEnable)
        {
            m_IsUnLockUI = IsEnable;
        }

        public bool GetClickEnabled()
        {
            return m_IsUnLockUI;
        }

        //Update Gettin Jump data
        public void SetGettingJumpText(int _id,int _value)
        {
            // Finds the first icon whose IconID cast to int equals _id; an unknown id does nothing
            // and logs nothing.
            SkillIcon _Icon = null;

            for (int i = 0; i < m_Items.Length; i++)
            {
                if ((int)m_Items[i].IconID == _id)
                {
                    _Icon = m_Items[i];
                    break;
                }
            }

            if (_Icon != null)
                _Icon.SetJumpText(_value);
        }

        /// <summary>
        /// Returns null before Init has filled m_Items or when no icon has the type; otherwise
        /// returns the first match.
        /// </summary>
        public SkillIcon GetSkillIcon(ESkillType _type)
        {
            if (m_Items != null && m_Items.Length > 0)
            {
                var _Icon = Array.Find(m_Items, _Item => _Item.IconID == _type);
                return _Icon;
            }                

            return null;
        }
      

        //for MoveDown UI Button
        public void MoveDown()
        {
            // Caches the RectTransform on first use; MoveUp shares the same cache.
            if (m_RectTransform == null)
                m_RectTransform = transform.GetComponent<RectTransform>();

            // Tweens the anchored position to (0, -80) over half a second, while MoveUp targets
            // (0, 8).
            m_RectTransform.DOAnchorPos(new Vector2(0, -80), 0.5f);
        }

        //for MoveUp UI Button
        public void MoveUp()
        {
            if (m_RectTransform == null)
                m_RectTransform = transform.GetComponent<RectTransform>();

            m_RectTransform.DOAnchorPos(new Vector2(0, 8), 0.5f);
        }

        /// <summary>
        /// Filled lazily by MoveDown or MoveUp and never cleared.
        /// </summary>
        private RectTransform m_RectTransform;

        /// <summary>
        /// Toggles the right-hand group between rest positions at full scale and _vMiddle at half
        /// scale. The loop tip closes even when the toggle is then refused for cooldown or an
        /// active fire storm on the main seat.
        /// </summary>
        public void MoveSkillIcon()
        {
            if (PlayerUIManager.Instance.Event_SkillLoopTip != null)
            {
                PlayerUIManager.Instance.Event_SkillLoopTip(false);
            }

            if (m_bSkillMoveCD)
            {
                return;
            }
            if (ValriZo.GameClient.Instance.getSkillSystem().IsFireStorm(GameClient.Instance.getGameSystem().getMainPlayerSeat()))
            {
                return;
            }
            SkillExtendEffect.Play(SkillExtendEffectName, -1, 0);
            // Unfolding always restores full scale, but positions return to rest only when the
            // main seat has no fire storm, equipped skill turret or wheel.
            if (m_bIsHide)
            {
                if (!m_SkillSys.IsFireStorm(GameClient.Instance.getGameSystem().getMainPlayerSeat())
                     && !m_SkillSys.IsEquipSkillTurrent(GameClient.Instance.getGameSystem().getMainPlayerSeat())
                     && !m_SkillSys.IsWheel(GameClient.Instance.getGameSystem().getMainPlayerSeat()))
                {
                    _Violent.gameObject.transform.DOLocalMove(_vViolent, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _Lock.gameObject.transform.DOLocalMove(_vLock, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _Thunder.gameObject.transform.DOLocalMove(_vThunder, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _ThunderTwo.gameObject.transform.DOLocalMove(_vThunderTwo, skillMoveSpeed).SetEase(Ease.OutQuart);

                    _Lock.m_SkillTextObj.transform.DOLocalMove(_vLock, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _Violent.m_SkillTextObj.transform.DOLocalMove(_vViolent, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _Thunder.m_SkillTextObj.transform.DOLocalMove(_vThunder, skillMoveSpeed).SetEase(Ease.OutQuart);
                    _ThunderTwo.m_SkillTextObj.transform.DOLocalMove(_vThunderTwo, skillMoveSpeed).SetEase(Ease.OutQuart);
                }

                _Violent.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Lock.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Thunder.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _ThunderTwo.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);

                _Violent.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Lock.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Thunder.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _ThunderTwo.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);

                m_bIsHide = !m_bIsHide;
                SkillExtendArrow.transform.localRotation = new Quaternion(0, 0, 0, 0);
            }
            else
            {
                // Folding sends all four icons and their text objects to the same point. The
                // shrink tweens set no ease, so they use DOTween's default.
                _Violent.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Lock.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Thunder.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _ThunderTwo.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Violent.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Lock.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Thunder.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _ThunderTwo.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);

                _Lock.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Violent.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Thunder.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);
                _ThunderTwo.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.OutQuart);

                _Violent.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Lock.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Thunder.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _ThunderTwo.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);

                m_bIsHide = !m_bIsHide;
                SkillExtendArrow.transform.localRotation = new Quaternion(0, 0, 180, 0);
            }

            // Starts the shared cooldown after either branch, which also blocks MoveLeftSkillIcon
            // for that time.
            StartCoroutine(CountSkillIconCD(m_fMoveSkillIconCD));
        }

        /// <summary>
        /// Same toggle for Summon and Freeze around _vMiddleLeft. It has no fire-storm check, and
        /// it shares m_bSkillMoveCD with MoveSkillIcon.
        /// </summary>
        public void MoveLeftSkillIcon()
        {
            if (PlayerUIManager.Instance.Event_SkillLoopTip != null)
            {
                PlayerUIManager.Instance.Event_SkillLoopTip(false);
            }

            if (m_bSkillMoveCD)
            {
                return;
            }
            SkillExtendLeftEffect.Play(SkillExtendEffectName, -1, 0);
            if (m_bIsHideLeftIcon)
            {
                _Summon.gameObject.transform.DOLocalMove(_vSummon, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Freeze.gameObject.transform.DOLocalMove(_vFreeze, skillMoveSpeed).SetEase(Ease.OutQuart);

                _Summon.m_SkillTextObj.transform.DOLocalMove(_vSummon, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Freeze.m_SkillTextObj.transform.DOLocalMove(_vFreeze, skillMoveSpeed).SetEase(Ease.OutQuart);

                _Summon.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Freeze.gameObject.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);

                _Summon.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);
                _Freeze.m_SkillTextObj.transform.DOScale(new Vector3(1, 1, 1), skillMoveSpeed).SetEase(Ease.OutQuart);


                m_bIsHideLeftIcon = !m_bIsHideLeftIcon;
                // The arrow's z rotation is set directly, not tweened: 270 when unfolded, -270
                // when folded.
                SkillExtendLeftArrow.transform.localEulerAngles = new Vector3(0, 0, 270);
            }
            else
            {
                _Summon.gameObject.transform.DOLocalMove(_vMiddleLeft, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Freeze.gameObject.transform.DOLocalMove(_vMiddleLeft, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Summon.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Freeze.gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);

                _Freeze.m_SkillTextObj.transform.DOLocalMove(_vMiddleLeft, skillMoveSpeed).SetEase(Ease.OutQuart);
                _Summon.m_SkillTextObj.transform.DOLocalMove(_vMiddleLeft, skillMoveSpeed).SetEase(Ease.OutQuart);

                _Summon.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);
                _Freeze.m_SkillTextObj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), skillMoveSpeed);

                m_bIsHideLeftIcon = !m_bIsHideLeftIcon;
                SkillExtendLeftArrow.transform.localEulerAngles = new Vector3(0, 0, -270);
            }

            StartCoroutine(CountSkillIconCD(m_fMoveSkillIconCD));
        }
        /// <summary>
        /// Wired to Event_FireStormMoveSkill. It acts only while the right group is unfolded: true
        /// gathers icons and texts at _vMiddle, false returns them to rest. Scale and m_bIsHide are
        /// left unchanged, so a later MoveSkillIcon toggle still treats the group as unfolded.
        /// </summary>
        public void MoveSkillForFireStorm(bool IsHide)
        {
            if (IsHide)
            {
                if (!m_bIsHide)
                {
                    _Violent.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Lock.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Thunder.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _ThunderTwo.gameObject.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);

                    _Lock.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Violent.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Thunder.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                    _ThunderTwo.m_SkillTextObj.transform.DOLocalMove(_vMiddle, skillMoveSpeed).SetEase(Ease.InQuad);
                }
            }
            else
            {
                if (!m_bIsHide)
                {
                    _Violent.gameObject.transform.DOLocalMove(_vViolent, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Lock.gameObject.transform.DOLocalMove(_vLock, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Thunder.gameObject.transform.DOLocalMove(_vThunder, skillMoveSpeed).SetEase(Ease.InQuad);
                    _ThunderTwo.gameObject.transform.DOLocalMove(_vThunderTwo, skillMoveSpeed).SetEase(Ease.InQuad);

                    _Lock.m_SkillTextObj.transform.DOLocalMove(_vLock, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Violent.m_SkillTextObj.transform.DOLocalMove(_vViolent, skillMoveSpeed).SetEase(Ease.InQuad);
                    _Thunder.m_SkillTextObj.transform.DOLocalMove(_vThunder, skillMoveSpeed).SetEase(Ease.InQuad);
                    _ThunderTwo.m_SkillTextObj.transform.DOLocalMove(_vThunderTwo, skillMoveSpeed).SetEase(Ease.InQuad);
                }
            }
        }

        /// <summary>
        /// Raises the shared move flag, waits cd seconds of scaled time, then clears it. Destroying
        /// this object mid-wait leaves the flag set on that instance.
        /// </summary>
        IEnumerator CountSkillIconCD(float cd = 0f)
        {
            m_bSkillMoveCD = true;
            yield return new WaitForSeconds(cd);
            m_bSkillMoveCD = false;
        }

        /// <summary>
        /// Called when the skill system stops the Lock loop. It fetches the SkillIcon on the same
        /// GameObject as _Lock.
        /// </summary>
        private void CloseLockEffect()
        {
            _Lock.GetComponent<SkillIcon>().CloseReLockSkillBtn();
        }

        /// <summary>
        /// Called when the skill system stops the Violent loop.
        /// </summary>
        private void CloseViolentEffect()
        {
            _Violent.GetComponent<SkillIcon>().CloseReViolentSkillBtn();
        }

        /// <summary>
        /// Called when the skill system stops the Thunder loop.
        /// </summary>
        private void CloseThunderEffect()
        {
            _Thunder.GetComponent<SkillIcon>().CloseReThunderSkillBtn();
        }

        /// <summary>
        /// Called when the skill system stops the ThunderTwo loop.
        /// </summary>
        private void CloseThunderTwoEffect()
        {
            _ThunderTwo.GetComponent<SkillIcon>().CloseReThunderTwoSkillBtn();
        }

        /// <summary>
        /// Wired to PlayerUIManager's loop-tip event, and shows or hides the tip object and its
        /// text together. OnClickItem and both move methods raise that event with false to close
        /// the tip.
        /// </summary>
        private void OpenSkillLoopTip(bool Isopen)
        {
            SkillTipObj.SetActive(Isopen);
            skillTipObjText.SetActive(Isopen);
        }

    }


}
