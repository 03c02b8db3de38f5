/*
 * Drives a weapon-skin selection page. It gathers two pieces of data that arrive asynchronously:
 * the player's skin time table and the current flash-sale product list. The page is built only
 * once both have arrived, and a watcher coroutine re-requests whichever piece is still missing. A
 * row of icons slides left or right between fixed pivot slots; when a slide ends, the icon in slot
 * 2 becomes the selected gun and SetMainWeaponDate redraws the detail panels, the gun model and
 * the equip or buy state. Per-gun countdown coroutines tick the shared time table down every
 * second, equip and buy requests report back through callbacks that close the page or roll its
 * state back, and a timer reloads the sale list when it expires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JallaNia
{
    public class GunChangeUIManager : MonoBehaviour
    {
        #region 結構
        /// <summary>
        /// Pairs a gun id parsed from a scene object's name with that object, so SearchGun can find
        /// the model to show.
        /// </summary>
        struct GunStruct
        {
            public int gunID;
            public GameObject gunObject;
        }
        /// <summary>
        /// Pairs a gun id parsed from a product's weapon id string with that product, for lookup by
        /// the selected gun.
        /// </summary>
        struct WeaponSaleInfoStruct
        {
            public int gunID;
            public ProductInfo ProductContentInfo;
        }
        #endregion

        #region Weapon UI

        [Header("UIText")]
        [SerializeField]
        GameObject m_WeaponChangeUIText;
        [SerializeField]
        TogglePosition m_TogglePosition;

        [Header("Content")]
        [SerializeField]
        GameObject m_ContentR;
        [SerializeField]
        GameObject m_ContentRText;
        [SerializeField]
        GameObject m_EventLimited;

        [SerializeField]
        GameObject m_ContentL;
        [SerializeField]
        GameObject m_ContentLText;
        [SerializeField]
        List<GameObject> m_ContentLSkillTextList;

        [Header("MainCannon")]
        [SerializeField]
        GameObject[] m_MainCannonName;
        [SerializeField]
        GameObject m_MainCannonTime;
        [SerializeField]
        Text m_MainCannonTimeLeft;
        [SerializeField]
        GameObject m_MainCannonTimeLeftPermanent;
        [SerializeField]
        Text m_MainCannonSale;
        [SerializeField]
        Text m_MainCannonSaleTime;
        [SerializeField]
        GameObject m_MainCannonEquip;

        [Header("Equip")]
        [SerializeField]
        GameObject m_Equip;
        [SerializeField]
        GameObject m_None;
        [SerializeField]
        GameObject m_EquipText;
        [SerializeField]
        GameObject m_NoneText;

        [Header("Cannon")]
        [SerializeField]
        GameObject[] m_GunList;

        /// <summary>
        /// Built by InitGunDict from m_GunList; SearchGun reads it, so it must exist before any
        /// selection is shown.
        /// </summary>
        List<GunStruct> m_GunObjList;
        GameObject m_NowShowingGun;
        protected Coroutine m_GunMoveCoroutine;

        FlashSaleInfo m_WeaponSaleInfo = null;
        /// <summary>
        /// Rebuilt whenever sale data is read; OnClickBuyBtn and GetNowWeaponSaleData search it
        /// linearly by gun id.
        /// </summary>
        List<WeaponSaleInfoStruct> m_WeaponSaleInfoList;

        /// <summary>
        /// Product for the selected gun, or null when that gun is not on sale; null hides the price
        /// panel.
        /// </summary>
        ProductInfo m_NowProductContentInfo = null;

        /// <summary>
        /// Set once the sale list has been read. Together with PlayerWeaponInitFlag it gates
        /// CheckGetData, and InitUi clears both so a reopened page waits for fresh data.
        /// </summary>
        bool FlashSaleInitFlag = false;
        /// <summary>
        /// Maps gun id to remaining seconds: -1 means permanent, 0 means not owned or expired, and
        /// positive values are counted down in place by RemainTimeCountDown, so every reader sees
        /// the live value. Every icon's gun id must be a key, since lookups index the table
        /// directly.
        /// </summary>
        Dictionary<int, int> m_PlayerWeaponSkins;
        bool PlayerWeaponInitFlag = false;

        #region 按鈕 
        [SerializeField]
        string ChoiceEffectName = "ChoiceEffect";
        [SerializeField]
        string m_CannonBaseEffectName = "Cannon_Base_Shake";

        [Header("Particle")]
        [SerializeField]
        GameObject m_BGParticle;
        [SerializeField]
        GameObject m_Weapon_Particle;

        [Header("Effect")]
        [SerializeField]
        Animator m_ChoiceEffect;
        [SerializeField]
        Animator m_CannonBaseEffect;

        /// <summary>
        /// IconList, IconTimeList and PivotList are parallel by slot index: the icon in slot i sits
        /// at PivotList[i]. The slide buttons rotate the first two arrays so that an index always
        /// means a screen position, and each icon object's name must parse as a gun id.
        /// </summary>
        [Header("IconList")]
        public GameObject[] IconList;
        public GameObject[] IconTimeList;
        public Text[] IconTimeTextList;
        public Transform[] PivotList;
        #endregion
        #endregion

        /// <summary>
        /// Text colours: normal and warning are used on icon timers, the main-cannon colour on the
        /// large countdown, and the main colour on the selected gun's icon text.
        /// </summary>
        Color32 colorTextNormal = new Color32(0, 107, 255, 255);
        Color32 colorMainCannonTextNormal = new Color32(255, 216, 0, 255);
        Color32 colorTextWarning = new Color32(255, 0, 0, 255);
        Color32 colorMainTextNormal = new Color32(0, 255, 246, 255);

        /// <summary>
        /// Holds the language component of the last permanently owned gun that was selected, so
        /// SetMainWeaponDate can reset its highlighted text when the selection moves.
        /// </summary>
        FishMultiLang MultiLang;

        /// <summary>
        /// _MoveSpeed is both the slide tween duration and the slide button lock time, so a new
        /// slide cannot start before the previous one ends; _ScaleRate is the duration of the
        /// matching scale tweens.
        /// </summary>
        float _MoveSpeed = 0.7f;
        float _ScaleRate = 0.7f;

        /// <summary>
        /// One countdown per icon slot; SetWeaponDate allocates it to the length of IconTimeList.
        /// </summary>
        Coroutine[] RemainTimeCoroutine;
        Coroutine m_TimeOutEventCorouttine = null;
        Coroutine m_RefreshCorouttine = null;

        /// <summary>
        /// False while WeaponSaleRefresh is waiting, which stops GetWeaponSaleData from starting a
        /// second refresh timer in that window.
        /// </summary>
        bool _IsRefresh = true;
        float m_fGetDataTimeOutLimit = 15f;
        /// <summary>
        /// Seconds GetDataCounter waits between its readiness checks.
        /// </summary>
        float m_fGetDataTimeOutCheckTime = 5.0f;

        /// <summary>
        /// Click locks. _IsClickBtn covers a slide in progress and also blocks equipping, because
        /// the selected id only changes when the slide ends; the other two are released by their
        /// own cooldown coroutines.
        /// </summary>
        bool _IsClickBtn = false;
        bool _IsClickBuyBtn;
        bool _IsClickEquipBtn;
        /// <summary>
        /// Set once the page is built; later CheckGetData calls then return without rebuilding
        /// until InitUi clears it.
        /// </summary>
        bool m_bisInit;

        /// <summary>
        /// Selected gun id: slide completion, InitUi's default and the equip and buy actions all
        /// read or write it.
        /// </summary>
        int m_iNowGunID;
        bool isCount;

        #region Inspector 編輯屬性

        /// <summary>
        /// Start height of the gun model's drop-in animation, and the duration of that drop.
        /// </summary>
        [SerializeField]
        float m_iTestGunMoveStart = 150f;
        [SerializeField]
        float m_iTestGunMoveTime = 0.2f;

        /// <summary>
        /// Scale given to the icon that lands in slot 2.
        /// </summary>
        [SerializeField]
        float m_fBigIconScaleValue = 1.4f;
        [SerializeField]
        float m_fBigIconScaleTime  = 0.1f;

        /// <summary>
        /// Set when the page is built and cleared by ClosePage; GunAppear plays the landing effects
        /// only while it is true.
        /// </summary>
        [SerializeField]
        bool m_bIsChangeWeaponUIOpen = false;
        [SerializeField]
        int m_iTestGunID;

        /// <summary>
        /// Number of timed checks GetDataCounter makes before it stops retrying.
        /// </summary>
        [SerializeField]
        int m_iCheckConnectLimit = 3;

        /// <summary>
        /// Seconds the buy and equip buttons stay locked after a press.
        /// </summary>
        [SerializeField]
        float m_fBuyColdDownTime = 3f;
        [SerializeField]
        float m_fEquipColdDownTime = 3f;
        #endregion

        #region 初始

        /// <summary>
        /// 依據伺服器資料-武器槍皮數量
        /// 排序每個Icon
        /// </summary>
        public void InitUi()
        {
            // Clearing both data flags and m_bisInit forces CheckGetData to wait for fresh skin
            // and sale data and rebuild the whole page, even if it was built before.
            PlayerWeaponInitFlag = false;
            FlashSaleInitFlag = false;
            m_bisInit = false;

            // A zero id means no gun has been selected yet, so the page opens on this default id.
            if (m_iNowGunID == 0)
                m_iNowGunID = 50001;

            // The skin reply arrives later through GetPlayerWeaponSkin, which removes this
            // subscription itself.
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent += GetPlayerWeaponSkin;
            ValriZo.GameClient.Instance.getPlayerSystem().GetWeaponSkins();

            // Reads the sale info BuyCtrl already holds instead of waiting for a new reply, so the
            // sale flag is set during this call.
            GetWeaponSaleData();

            // Only one timeout watcher runs at a time: a previous one is stopped before a fresh
            // one starts.
            if (m_TimeOutEventCorouttine != null)
            {
                StopCoroutine(m_TimeOutEventCorouttine);
                m_TimeOutEventCorouttine = null;
            }

            m_TimeOutEventCorouttine = StartCoroutine(GetDataCounter(m_fGetDataTimeOutCheckTime));
            // OnBuyItemComplete subscribes InitUi before asking for sale data again; removing it
            // here limits that rebuild to one run per purchase result.
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -= InitUi;
        }
        #endregion

        #region UI按鈕
        /// <summary>
        /// 按鈕-開關ChangeWeaginPage
        /// </summary>
        public void CloseWeaponChangePage()
        {
            // Closes through ClosePage after the click sound; no data is requested.
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch");

            ClosePage();
        }

        /// <summary>
        /// 按鈕-改變武器
        /// </summary>
        public void OnClickEquipBtn()
        {
            // Locked while a previous equip request is cooling down or while a slide is still
            // moving, because m_iNowGunID only changes when the slide's scale tween finishes.
            if (_IsClickEquipBtn || _IsClickBtn)
                return;

            _IsClickEquipBtn = true;
            StartCoroutine(EquipColdDownBtn(m_fEquipColdDownTime));

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch");

            // CheckEquip handles the reply and removes this subscription; the cooldown keeps a
            // second subscription from being added within m_fEquipColdDownTime seconds.
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent += CheckEquip;
            ValriZo.GameClient.Instance.getPlayerSystem().ChangeWeaponSkin(m_iNowGunID);
        }

        /// <summary>
        /// 按鈕-買武器
        /// </summary>
        public void OnClickBuyBtn()
        {
            // Only the buy cooldown is checked, so a slide in progress does not block buying; the
            // order uses whatever m_iNowGunID holds at the moment of the click.
            if (_IsClickBuyBtn)
                return;

            _IsClickBuyBtn = true;

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch");

            StartCoroutine(BuyColdDownBtn(m_fBuyColdDownTime));

            // Every sale entry whose gun id equals the selection adds the purchase callback and
            // sends one order; if no entry matches, nothing is sent and only the cooldown runs.
            for (int i = 0; i < m_WeaponSaleInfoList.Count; i++)
            {
                if (m_iNowGunID == m_WeaponSaleInfoList[i].gunID)
                {
                    BuyCtrl.s_BuyProductCallback += this.OnBuyItemComplete; // 購買結果 Callback
                                                                            // **購買**
                    BuyCtrl.Instance.SendMakeOrder(m_WeaponSaleInfoList[i].ProductContentInfo);
                }
            }
        }
        
        /// <summary>
        /// UI左邊按鈕 
        /// 拖吉物件
        /// 切換圖案
        /// </summary>
        public void LeftBtn()
        {
            // Rotates the icon row one slot to the left. For i from 1 up, the icon in slot i
            // tweens to pivot i-1 and is stored at index i-1, while the icon from slot 0 jumps to
            // the last pivot and is stored at the last index. With five slots, A B C D E becomes B
            // C D E A, and D arrives in slot 2.
            if(_IsClickBtn)
                return;

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch");

            _IsClickBtn = true;

            // Saved before the loop overwrites index 0, so it can be placed at the last index
            // afterwards.
            GameObject _tempGO = IconList[0];
            GameObject _tempTimeGO = IconTimeList[0];

            for (int i = 0; i < IconList.Length; i++)
            {
                //預設拖吉後會影響值，所以必須扣一
                if (i != 0)
                {
                    // The assignment below leaves IconList[i] itself unchanged, so the scale calls
                    // later in this pass still act on the object that is moving.
                    IconList[i].transform.DOLocalMove(PivotList[i-1].localPosition, _MoveSpeed);
                    //茲刪掉方法將直接改值
                    IconList[i - 1] = IconList[i];

                    IconTimeList[i].transform.DOLocalMove(PivotList[i-1].localPosition, _MoveSpeed);
                    IconTimeList[i - 1] = IconTimeList[i];

                    //extend the iteration to a local function
                    int _tempNum = i-1;
                    // Each icon is scaled by the slot it lands in: slot 0 shrinks to nothing, slot
                    // 2 grows to m_fBigIconScaleValue, and every other slot returns to normal
                    // size.
                    if(_tempNum == 0)//中間縮小
                    {
                        IconList[i].transform.DOScale(Vector3.zero, _ScaleRate);
                        IconTimeList[i].transform.DOScale(Vector3.zero, _ScaleRate);
                    }
                    else if(_tempNum == 2)//最左邊改變交換
                    {
                        // The selection changes only when this scale tween ends, about _ScaleRate
                        // seconds after the click. The handler then reads the object at index 2,
                        // which by then is this same icon, and parses its name as the new gun id.
                        IconList[i].transform.DOScale(new Vector3(m_fBigIconScaleValue, m_fBigIconScaleValue, 0), _ScaleRate).OnComplete(delegate () {
                            m_ChoiceEffect.Play(ChoiceEffectName, -1, 0f);
                            //選到門未隨機開啟通知
                            SetMainWeaponDate(int.Parse(IconList[_tempNum].name));
                        });

                        IconTimeList[i].transform.DOScale(new Vector3(m_fBigIconScaleValue, m_fBigIconScaleValue, 0), _ScaleRate);
                    }
                    else
                    {
                        IconList[i].transform.DOScale(Vector3.one, _ScaleRate);
                        IconTimeList[i].transform.DOScale(Vector3.one, _ScaleRate);
                    }
                }
                else
                {
                    //原來第一的物件，必須扣一，移動到上一個位置
                    IconList[i].transform.localPosition = PivotList[IconList.Length-1].localPosition;
                    // The old slot 0 icon snaps across without a tween; it was shrunk to zero when
                    // it reached slot 0, so the jump is not seen.
                    IconTimeList[i].transform.localPosition = PivotList[IconTimeList.Length - 1].localPosition;
                }
            }
            //將第一個推到第4個位置
            IconList[IconList.Length - 1] = _tempGO;
            IconTimeList[IconTimeList.Length - 1] = _tempTimeGO;

            // The lock lasts as long as the move tween, so the arrays cannot be rotated again
            // mid-animation.
            StartCoroutine(ColdDownBtn(_MoveSpeed));
        }

        /// <summary>
        /// UI右邊按鈕 
        /// 拖吉物件
        /// 切換圖案
        /// 和左邊同樣
        /// 只是把邏輯反著撰寫
        /// 可以擴充成同一個方法
        /// </summary>
        public void RightBtn()
        {
            // Mirror of LeftBtn, walking from the last index down. Slot i tweens to pivot i+1 and
            // is stored at i+1, and the last icon jumps to pivot 0 and index 0. With five slots, A
            // B C D E becomes E A B C D, and B arrives in slot 2.
            if (_IsClickBtn)
                return;

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("02_betswitch");

            _IsClickBtn = true;

            // Saved first because the first move in the loop overwrites the last index.
            GameObject _tempGO = IconList[IconList.Length -1];
            GameObject _tempTimeGO = IconTimeList[IconTimeList.Length - 1];

            for (int i = IconList.Length - 1; i > -1; i--)
            {
                //預設拖吉後會影響值，所以必須扣一
                if ((i + 1) < IconList.Length)
                {
                    IconList[i].transform.DOLocalMove(PivotList[i + 1].localPosition, _MoveSpeed);
                    //茲刪掉方法將直接改值
                    IconList[i + 1] = IconList[i];

                    IconTimeList[i].transform.DOLocalMove(PivotList[i + 1].localPosition, _MoveSpeed);
                    IconTimeList[i + 1] = IconTimeList[i];

                    int _tempNum = i + 1;
                    // Here the icon reaching slot 4 is the one shrunk to zero, while slot 2 again
                    // becomes the enlarged selection.
                    if (_tempNum == 4)
                    {
                        IconList[i].transform.DOScale(Vector3.zero, _ScaleRate);
                        IconTimeList[i].transform.DOScale(Vector3.zero, _ScaleRate);
                    }
                    else if (_tempNum == 2)
                    {
                        IconList[i].transform.DOScale(new Vector3(m_fBigIconScaleValue, m_fBigIconScaleValue, 0), _ScaleRate).OnComplete(delegate () {
                            m_ChoiceEffect.Play(ChoiceEffectName, -1, 0f);
                            //選到門未隨機開啟通知
                            SetMainWeaponDate(int.Parse(IconList[_tempNum].name));
                        });

                        IconTimeList[i].transform.DOScale(new Vector3(m_fBigIconScaleValue, m_fBigIconScaleValue, 0), _ScaleRate);
                    }
                    else
                    {
                        IconList[i].transform.DOScale(Vector3.one, _ScaleRate);
                        IconTimeList[i].transform.DOScale(Vector3.one, _ScaleRate);
                    }
                }
                else
                {
                    // The last icon snaps to pivot 0 without a tween, and its scale is left as it
                    // was.
                    IconList[i].transform.localPosition = PivotList[0].localPosition;
                    IconTimeList[i].transform.localPosition = PivotList[0].localPosition;
                }
            }
            IconList[0] = _tempGO;
            IconTimeList[0] = _tempTimeGO;

            StartCoroutine(ColdDownBtn(_MoveSpeed));
        }
        #endregion

        #region 動作
        /// <summary>
        /// 依據伺服器設置槍戎，文字資訊
        /// 時間過短，倒數紅字
        /// 依據伺服器資料回傳數值做更改
        /// Icon時間貨幣
        /// </summary>
        void SetWeaponDate()
        {
            //設置的時間的資料，全部呈現鎖頭顯示
            for (int i = 0; i < this.IconTimeList.Length; i++)
            {
                // Each time icon's name is parsed as its gun id and looked up in the skin table,
                // so that id must be a key there.
                int _gunId = int.Parse(IconTimeList[i].name);
                // Caches the slot's Time text; StartCountDown and SetMainWeaponDate look it up
                // again by name.
                IconTimeTextList[i] = IconTimeList[i].FindChild("Time").GetComponent<Text>();
                //如果小於 0 (-1 asume == 0)，關閉時間文字，關閉時間背景
                if (m_PlayerWeaponSkins[_gunId] < 0)
                {
                    // A negative time means permanent ownership: the countdown text is hidden but
                    // the TimeBg frame stays, and its EquipBG mark appears at 0.9 scale only when
                    // this gun is the main player's current weapon.
                    IconTimeTextList[i].transform.localScale = Vector3.zero;
                    GameObject _timeBg = IconList[i].FindChild("TimeBg");
                    _timeBg.transform.localScale = Vector3.one;

                    //ArkMainPlayerInfo.m_nWeapon
                    if(ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon == _gunId)
                    {
                        _timeBg.FindChild("EquipBG").transform.localScale = new Vector3(0.9f,0.9f,0.9f);
                    }else{
                        _timeBg.FindChild("EquipBG").transform.localScale = Vector3.zero;
                    }
                }
                //等於 0， 移除圖案
                else if (m_PlayerWeaponSkins[_gunId] == 0)
                {
                    // Zero means not owned or expired: the frame, the equip mark and the whole
                    // time icon are hidden.
                    GameObject _timeBg = IconList[i].FindChild("TimeBg");
                    _timeBg.transform.localScale = Vector3.zero;
                    IconTimeList[i].SetActive(false);

                    _timeBg.FindChild("EquipBG").transform.localScale = Vector3.zero;
                }
                //其餘，顯示時間，關閉時間背景，開啟時間背景
                else
                {
                    // A positive time is a running rental: the frame and text are shown, and the
                    // text is formatted as a date or as a clock.
                    GameObject _timeBg = IconList[i].FindChild("TimeBg");
                    _timeBg.transform.localScale = Vector3.one;
                    IconTimeList[i].SetActive(true);

                    IconTimeTextList[i].transform.localScale = Vector3.one;
                    // Above one day TimeFormat returns a date, which is set smaller with a leading
                    // space. For example, 90000 seconds gets font size 14, while 3600 seconds gets
                    // size 18 and shows 01:00:00.
                    if(m_PlayerWeaponSkins[_gunId] >  86400)
                    {
                        IconTimeTextList[i].fontSize = 14;
                        IconTimeTextList[i].text = " " + TimeFormat(m_PlayerWeaponSkins[_gunId]);
                    }else {
                        IconTimeTextList[i].fontSize = 18;
                        IconTimeTextList[i].text = TimeFormat(m_PlayerWeaponSkins[_gunId]);
                    }

                    //小於60秒，紅色字體
                    IconTimeTextList[i].color = m_PlayerWeaponSkins[_gunId] <= 60 && m_PlayerWeaponSkins[_gunId] != 0 ? colorTextWarning : colorTextNormal;

                    if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon == _gunId)
                    {
                        _timeBg.FindChild("EquipBG").transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    }else{
                        _timeBg.FindChild("EquipBG").transform.localScale = Vector3.zero;
                    }
                }
            }
            // Reallocated here to match the icon count, so StartCountDown must run after this.
            // CheckGetData stops the old countdowns first, because this replaces the array that
            // held them.
            RemainTimeCoroutine = new Coroutine[IconTimeList.Length];
        }

        /// <summary>
        /// 設置主砲數值，從推圖器選到的
        /// ID
        /// 資料庫title描述
        /// 時間或在架
        /// 特殊武器的數值文字
        /// 武器名稱
        /// </summary>
        /// <param name="gunID">依據推圖器回傳的ID</param>
        void SetMainWeaponDate(int gunID)
        {
            // Stored first so that GetNowWeaponSaleData, the equip checks below and any running
            // countdowns all refer to the new selection.
            m_iNowGunID = gunID;

            //武器購買資料
            m_NowProductContentInfo = GetNowWeaponSaleData(gunID);

            #region Weapon 購買資訊

            // With no product, both price parts are hidden, and the event-limited label appears
            // for any gun other than the standard weapon type.
            if (m_NowProductContentInfo == null)
            {
                m_ContentR.transform.localScale = Vector3.zero;
                m_ContentRText.transform.localScale = Vector3.zero;
                //破布子用詞
                if (gunID != (int)ValriZo.PlayerSystem.WeaponType.standard)
                    m_EventLimited.transform.localScale = Vector3.one;
                else
                    m_EventLimited.transform.localScale = Vector3.zero;
            }
            else
            {
                m_ContentR.transform.localScale = Vector3.one;
                m_ContentRText.transform.localScale = Vector3.one;
                m_EventLimited.transform.localScale = Vector3.zero;

                // The price is shown as the currency name, a space, then the price value.
                m_MainCannonSale.text = m_NowProductContentInfo.m_sCurrencyName +" "+ m_NowProductContentInfo.m_dPrice;
                // The duration label is the first item's Amount multiplied by its first parameter
                // parsed as an integer; an amount of 2 and a parameter of "7" shows 14.
                m_MainCannonSaleTime.text = (m_NowProductContentInfo.m_ItemDataList[0].m_DynamicData.Amount * int.Parse(m_NowProductContentInfo.m_ItemDataList[0].m_DynamicData.ParamAry[0])).ToString();
            }

            #endregion

            #region Weapon 剪綵效果
            // The standard gun never shows the left skill panel. Any other gun shows it only when
            // a skill text object is named with its id, and only that text is made visible.
            if (gunID == (int)ValriZo.PlayerSystem.WeaponType.standard)
            {
                m_ContentL.transform.localScale = Vector3.zero;
                m_ContentLText.transform.localScale = Vector3.zero;
            }
            else
            {
                bool isShow = false;
                for (int i = 0; i < m_ContentLSkillTextList.Count; i++)
                {
                    if (gunID == int.Parse(m_ContentLSkillTextList[i].name))
                    {
                        m_ContentLSkillTextList[i].transform.localScale = Vector3.one;
                        isShow = true;
                    }
                    else
                    {
                        m_ContentLSkillTextList[i].transform.localScale = Vector3.zero;
                    }
                }

                if (isShow)
                {
                    m_ContentL.transform.localScale = Vector3.one;
                    m_ContentLText.transform.localScale = Vector3.one;
                }
                else
                {
                    m_ContentL.transform.localScale = Vector3.zero;
                    m_ContentLText.transform.localScale = Vector3.zero;
                }
            }
            #endregion

            #region Weapon名稱
            // Only the name object whose name parses to the selected id stays visible.
            for (int i = 0; i < m_MainCannonName.Length; i++)
            {
                if (int.Parse(m_MainCannonName[i].name) == gunID)
                    m_MainCannonName[i].transform.localScale = Vector3.one;
                else
                    m_MainCannonName[i].transform.localScale = Vector3.zero;
            }
            #endregion

            //置換回一般色
            for (int i = 0; i < IconTimeList.Length; i++)
            {
                // Resets every icon timer colour: values from 0 to 60 get the warning colour and
                // the rest the normal colour. The selected gun's own text is set again further
                // down.
                if(m_PlayerWeaponSkins[int.Parse(IconTimeList[i].name)] <= 60 && m_PlayerWeaponSkins[int.Parse(IconTimeList[i].name)] >= 0)
                {
                    IconTimeList[i].FindChild("Time").GetComponent<Text>().color = colorTextWarning;
                }else{
                    IconTimeList[i].FindChild("Time").GetComponent<Text>().color = colorTextNormal;
                }
            }

            // Undoes the highlight set on the previously selected permanent gun before a new one
            // may be highlighted.
            if (MultiLang != null)
            {
                for (int i = 0; i < MultiLang.m_Lang.Length; i++)
                {
                    if (MultiLang.m_Lang[i].activeInHierarchy == true)
                    {
                        MultiLang.m_Lang[i].GetComponent<Text>().color = colorTextNormal;
                    }
                }
            }

            //  -1 永久
            //   0 過期
            //  60 剩餘60秒前顯示錯誤
            //  0-60秒間為過期，預設為永久
            var _timeIndex = m_PlayerWeaponSkins[gunID];

            // For a permanent gun, the countdown text is disabled and the permanent marker shown
            // instead, and the icon's active language text is highlighted. That component is kept
            // in MultiLang so the next call can undo the highlight.
            if (_timeIndex == -1)
            {
                m_MainCannonTimeLeft.enabled = false;

                m_MainCannonTimeLeftPermanent.transform.localScale = Vector3.one;
                m_MainCannonTime.SetActive(true);

                //時間顯示文字
                for (int i = 0; i < IconTimeList.Length; i++)
                {
                    //尋找武器
                    if (int.Parse(IconTimeList[i].name) == gunID)
                    {
                        MultiLang = IconTimeList[i].FindChild("MultiLang").GetComponent<FishMultiLang>();
                        for (int j = 0; j < MultiLang.m_Lang.Length; j++)
                        {
                            if (MultiLang.m_Lang[j].activeInHierarchy == true)
                            {
                                MultiLang.m_Lang[j].GetComponent<Text>().color = colorMainTextNormal;
                            }
                        }
                    }
                }
                if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon == m_iNowGunID)
                {
                    m_MainCannonEquip.transform.localScale = Vector3.one;
                }else{
                    m_MainCannonEquip.transform.localScale = Vector3.zero;
                }

            }else{

                // For a timed or expired gun, the countdown replaces the permanent marker. Above
                // 60 seconds its colour is left for RemainTimeCountDown to set on its next tick.
                m_MainCannonTimeLeft.enabled = true;
                m_MainCannonTimeLeftPermanent.transform.localScale = Vector3.zero;
                m_MainCannonTime.SetActive(true);

                //time表
                m_MainCannonTimeLeft.text = TimeFormat(m_PlayerWeaponSkins[gunID]);

                //小於60秒，紅色字體
                if (_timeIndex <= 60)
                {
                    m_MainCannonTimeLeft.color = colorTextWarning;
                    m_MainCannonTimeLeft.GetComponent<Outline>().enabled = false;
                }

                if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon == m_iNowGunID)
                {
                    m_MainCannonEquip.transform.localScale = Vector3.one;
                }else{
                    m_MainCannonEquip.transform.localScale = Vector3.zero;
                }

                // An expired gun keeps its countdown at 00:00:00 in the main-cannon colour with
                // the outline restored, while the equipped mark and the time block are hidden.
                if (m_PlayerWeaponSkins[gunID] == 0)
                {
                    m_MainCannonTimeLeft.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                    m_MainCannonTimeLeft.color = colorMainCannonTextNormal;
                    m_MainCannonTimeLeft.GetComponent<Outline>().enabled = true;
                    m_MainCannonEquip.transform.localScale = Vector3.zero;
                    m_MainCannonTime.SetActive(false);
                }

                //時間顯示文字
                for (int i = 0; i < IconTimeList.Length; i++)
                {
                    //尋找武器
                    if (int.Parse(IconTimeList[i].name) == gunID)
                    {
                        Text _time = IconTimeList[i].FindChild("Time").GetComponent<Text>();
                        if(m_PlayerWeaponSkins[gunID] >  86400)
                        {
                            _time.fontSize = 14;
                            _time.text = " " + TimeFormat(m_PlayerWeaponSkins[gunID]);
                        }else {
                            _time.fontSize = 18;
                            _time.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                        }

                        // The selected icon's text uses the main colour above 60 seconds, the
                        // warning colour from 1 to 60, and the normal colour at 0 or below.
                        if (_timeIndex > 60)
                        {
                            _time.color = colorMainTextNormal;
                        }
                        else if (_timeIndex <= 60 && _timeIndex > 0)
                        {
                            _time.color = colorTextWarning;
                        }else
                        {
                            _time.color = colorTextNormal;
                        }
                    }
                }
            }

            // Equipping is allowed for a running rental or exactly -1; 0 and any other negative
            // value show the buy state.
            SetEquipable(m_PlayerWeaponSkins[gunID] > 0 || m_PlayerWeaponSkins[gunID] == -1? true: false);

            //搜索槍枝置入
            if (m_NowShowingGun != null)
                m_NowShowingGun.SetActive(false);

            // Only one gun model is active at a time: the old one is hidden before the new one is
            // looked up and shown.
            m_NowShowingGun = SearchGun(gunID);

            if (m_NowShowingGun != null)
                m_NowShowingGun.SetActive(true);

            // Replays the drop-in animation on every selection, including a reselection of the
            // same gun.
            GunAppearAnim(m_NowShowingGun);
        }

        /// <summary>
        /// Click Equip
        /// changeWeaponbtnCallback
        /// 檢測成功失敗
        /// 失敗，退回原始設定
        /// 退出原始設定
        /// </summary>
        /// <param name="status"></param>
        void CheckEquip(int status)
        {
            // Status 0 means the equip succeeded and the page closes. Any other status marks the
            // gun as expired in the local table and switches to the buy state, without a new
            // server request.
            if(status == 0)
            {
                ClosePage();
            }else{
                m_PlayerWeaponSkins[m_iNowGunID] = 0;
                SetEquipable(false);
            }

            // Removed after every reply, so each equip request gets one callback.
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent -= CheckEquip;
        }
        #endregion

        #region 協同
        /// <summary>
        /// Each of the three cooldowns below waits a number of seconds and then releases one click
        /// lock; none is stored, so ClosePage does not cancel them.
        /// </summary>
        IEnumerator ColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            _IsClickBtn = false;
        }

        IEnumerator BuyColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            _IsClickBuyBtn = false;
        }

        IEnumerator EquipColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            _IsClickEquipBtn = false;
        }
        #endregion

        #region 資料監聽
        /// <summary>
        /// 取得購買商品資訊
        /// FHWeaponSale
        /// </summary>
        void GetWeaponSaleData()
        {
            // This method also serves as a reply handler registered by GetDataCounter; it removes
            // that subscription at once, so one reply runs it once.
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -= GetWeaponSaleData;
            m_WeaponSaleInfoList = new List<WeaponSaleInfoStruct>();

            m_WeaponSaleInfo = null;
            // Reads the sale info BuyCtrl currently holds. The list was cleared above, so a null
            // reply leaves it empty and every gun then shows as not for sale.
            m_WeaponSaleInfo = BuyCtrl.Instance.GetFHWeaponSaleInfo();

            //若伺服器無回傳資料 起始資料預設為ArkSalesInfo.product_content = null
            if (m_WeaponSaleInfo == null || m_WeaponSaleInfo.product_content == null)
            {
                Debug.LogError("m_WeaponSaleInfo.product_content  is null!");
            }
            else
            {
                for (int i = 0; i < m_WeaponSaleInfo.product_content.Length; i++)
                {
                    WeaponSaleInfoStruct _tempData = new WeaponSaleInfoStruct();

                    // Each product's weapon id string must parse as an integer.
                    _tempData.gunID = int.Parse(m_WeaponSaleInfo.product_content[i].m_sWeaponID);
                    _tempData.ProductContentInfo = m_WeaponSaleInfo.product_content[i];
                    m_WeaponSaleInfoList.Add(_tempData);
                }
            }

            // A refresh timer starts only when none is pending. A positive left_time schedules
            // WeaponSaleRefresh for that many seconds; zero or less schedules nothing.
            if (_IsRefresh && m_WeaponSaleInfo != null)
            {
                if (m_RefreshCorouttine != null)
                {
                    StopCoroutine(m_RefreshCorouttine);
                    m_RefreshCorouttine = null;
                }

                if (m_WeaponSaleInfo.left_time > 0)
                    m_RefreshCorouttine = StartCoroutine(WeaponSaleRefresh(m_WeaponSaleInfo.left_time));
            }

            // The flag is set even when no sale data came back, so the page still opens, with no
            // products.
            FlashSaleInitFlag = true;
            CheckGetData(true);            
        }

        /// <summary>
        /// 尋找匹配資訊
        /// 武器購買資訊
        /// </summary>
        /// <param name="gunID"></param>
        /// <returns></returns>
        ProductInfo GetNowWeaponSaleData(int gunID)
        {
            // The first match wins; a matching entry with no product and no match at all both
            // return null.
            for (int i = 0; i < m_WeaponSaleInfoList.Count; i++)
            {
                if (gunID == m_WeaponSaleInfoList[i].gunID)
                {
                    if (m_WeaponSaleInfoList[i].ProductContentInfo == null)
                        return null;
                    else
                        return m_WeaponSaleInfoList[i].ProductContentInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 取得使用者武器槍皮資訊
        /// PlayerWeaponSkins
        /// </summary>
        /// <param name="dataDict"></param>
        void GetPlayerWeaponSkin(Dictionary<int , int> dataDict)
        {
            // Unsubscribes first, so this reply is not handled again if GetDataCounter later
            // re-requests and subscribes anew.
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent -= GetPlayerWeaponSkin;

            if (dataDict == null)
            {
                Debug.LogError("FHWeaponSaleInfo is null!");
            }

            // Stored as given, even when null.
            m_PlayerWeaponSkins = dataDict;

            PlayerWeaponInitFlag = true;
            CheckGetData(true);
        }

        /// <summary>
        /// 檢查圖板
        /// 武器資訊
        /// 購買武器資訊
        /// </summary>
        bool CheckGetData(bool setData)
        {
            // Both replies must be in before anything is drawn. Each reply handler calls this, so
            // whichever reply arrives second builds the page.
            if (PlayerWeaponInitFlag && FlashSaleInitFlag)
            {
                //假如有定時資訊，停止計時開始資料處理
                StopCoroutine(m_TimeOutEventCorouttine);

                // The page was already built since the last InitUi, so a late or repeated reply
                // changes nothing.
                if (m_bisInit)
                {
                    return true;
                }
                // GetDataCounter passes false only to test readiness; the reply handlers pass true
                // to build.
                if (setData)
                {
                    
                    gameObject.transform.localScale = Vector3.one;

                    m_WeaponChangeUIText.transform.localScale = Vector3.one;

                    // The stored key starts at 0. On the first build it becomes 1 and the toggle's
                    // red dot is hidden, so later openings skip this step.
                    if (PlayerPrefs.GetInt("WeaponShopChange", 0) == 0)
                    {
                        //紅點隱藏判斷
                        PlayerPrefs.SetInt("WeaponShopChange", 1);
                        PlayerPrefs.Save();

                        m_TogglePosition.CheckArrowRedDot();
                        m_TogglePosition.WeaponChangeBtnRedDot.transform.localScale = Vector3.zero;
                    }

                    //關閉開炮功能
                    WeaponManager.Instance.m_bAutoShootOn = false;
                    // Order matters here. Old countdowns stop before SetWeaponDate replaces their
                    // array, the gun list exists before SetMainWeaponDate looks up a model, and
                    // new countdowns start only after the array has its new size. Auto-shooting is
                    // switched off just above whenever the page is built.
                    StopCountDown();
                    InitGunDict();
                    SetWeaponDate();
                    SetMainWeaponDate(m_iNowGunID);
                    StartCountDown();

                    m_BGParticle.SetActive(true);
                    m_bIsChangeWeaponUIOpen = true;

                    m_bisInit = true;
                }
                
                return true;
            }
            return false;
        }
        #endregion

        #region 功能
        /// <summary>
        /// 開始武器時間倒數
        /// 所有拿到權限的武器
        /// </summary>
        void StartCountDown()
        {
            // Clears any old countdowns first, so a gun never has two coroutines decrementing its
            // time.
            StopCountDown();

            int _gunID;
            List<int> tempID = new List<int>();
            bool isSame = false;

            // Walks the icon slots and starts at most one countdown per gun id with positive time.
            // If two slots carry the same id, only the first gets a coroutine, stored at that
            // slot's index.
            for (int i = 0; i < RemainTimeCoroutine.Length; i++)
            {
                isSame = false;
                _gunID = int.Parse(IconTimeList[i].name);
                Text _time = IconTimeList[i].FindChild("Time").GetComponent<Text>();

                if (m_PlayerWeaponSkins[_gunID] > 0)
                {
                    int _timeInt = m_PlayerWeaponSkins[_gunID];

                    for (int j = 0; j < tempID.Count; j++)
                    {
                        if (tempID[j] == _gunID)
                            isSame = true;
                    }
                    if (!isSame)
                    {
                        RemainTimeCoroutine[i] = StartCoroutine(RemainTimeCountDown(_gunID, IconTimeList[i]));
                        tempID.Add(_gunID);
                    }
                }
            }
        }

        /// <summary>
        /// 停止武器時間倒數
        /// 所有拿到權限武器
        /// </summary>
        void StopCountDown()
        {
            // Returns early when SetWeaponDate has not yet allocated the array.
            if (RemainTimeCoroutine == null)
                return;

            for (int i = 0; i < RemainTimeCoroutine.Length; i++)
            {
                if (RemainTimeCoroutine[i] != null)
                {
                    StopCoroutine(RemainTimeCoroutine[i]);
                    RemainTimeCoroutine[i] = null;
                }
            }
        }
        #endregion

        #region 協同副程式

        /// <summary>
        /// 檢查圖板是否重抓伺服器資料一次
        /// </summary>
        IEnumerator GetDataCounter (float _wait) // seconds
        {
            // Checks readiness every _wait seconds, up to m_iCheckConnectLimit times. With the
            // defaults that is 3 checks 5 seconds apart, so requests are resent at 5, 10 and 15
            // seconds, and then the watcher stops.
            int _CheckConnectTime = 0;
            while ( _CheckConnectTime < m_iCheckConnectLimit )
            {
                yield return new WaitForSeconds(_wait);

                // Only the missing piece is re-requested, with its handler subscribed again; each
                // handler unsubscribes itself when it runs.
                if (CheckGetData(false) == false)
                {
                    if (!PlayerWeaponInitFlag)
                    {
                        ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent += GetPlayerWeaponSkin;
                        ValriZo.GameClient.Instance.getPlayerSystem().GetWeaponSkins();
                    }

                    if (!FlashSaleInitFlag)
                    {
                        BuyCtrl.Instance.OnGetFHWeaponSaleEvent += GetWeaponSaleData;
                        BuyCtrl.Instance.SetFHWeaponSale();
                    }
                    Debug.LogError("Get ChangeWeaponPageData TimeOout " +
                        "[PlayerWeaponInitFlag]" + PlayerWeaponInitFlag + " "+
                        "FlashSaleInitFlag "+ FlashSaleInitFlag);
                    _CheckConnectTime ++;
                }
                else
                {
                    // Both pieces are present. The CheckGetData(true) call from the second reply
                    // also stops this coroutine.
                    break;
                }
            }
        }

        /// <summary>
        /// 武器是否可以使用
        /// 還是需要先購買權限
        /// </summary>
        /// <param name="canEquip"></param>
        void SetEquipable(bool canEquip)
        {
            // Shows either the equip group or the none group; the two pairs are switched as
            // opposites by scale.
            if (canEquip)
            {
                m_Equip.transform.localScale = Vector3.one;
                m_EquipText.transform.localScale = Vector3.one;
                m_None.transform.localScale = Vector3.zero;
                m_NoneText.transform.localScale = Vector3.zero;
            }
            else
            {
                m_Equip.transform.localScale = Vector3.zero;
                m_EquipText.transform.localScale = Vector3.zero;
                m_None.transform.localScale = Vector3.one;
                m_NoneText.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// 剩餘時間轉換
        /// 例如 : 65秒 => 00:01:05
        /// 超過24hr => MMM.dd, yyyy
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        public string TimeFormat(int sec)
        {
            // Over one day the value is shown as a date: sec is added to TimeStamper's GetNow_10,
            // counted as seconds after the Unix epoch, and printed as abbreviated month, day and
            // year.
            if (sec > 86400)
            {
                System.DateTime _nowTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                TimeStamper _timestamper = new TimeStamper();
                _nowTime = _nowTime.AddSeconds(sec + _timestamper.GetNow_10);
                return _nowTime.ToString("MMM.dd, yyyy");
            }

            string strTimeRemain;

            int _iSecond, _iMinute, _iHour;
            string strSecond, strMinute, strHour;
            // Otherwise hours are not wrapped at 24: 65 gives 00:01:05, 3725 gives 01:02:05, and
            // exactly 86400 gives 24:00:00.
            _iSecond = sec % 60;
            _iMinute = (sec / 60) % 60;
            _iHour = sec / 3600;

            strSecond = _iSecond.ToString("00");
            strMinute = _iMinute.ToString("00");
            strHour = _iHour.ToString("00");

            strTimeRemain = strHour + ":" + strMinute + ":" + strSecond;

            return strTimeRemain;
        }
        #endregion

        #region 加入工具

        /// <summary>
        /// 加入武器資訊
        /// 並顯示目前槍戎
        /// </summary>
        void InitGunDict()
        {
            // Rebuilt from scratch on each page build; the names of m_GunList objects must parse
            // as gun ids.
            m_GunObjList = new List<GunStruct>();
            for (int i = 0; i < m_GunList.Length; i++)
            {
                GunStruct _tempData = new GunStruct();
                _tempData.gunID = int.Parse(m_GunList[i].name);
                _tempData.gunObject = m_GunList[i];

                m_GunObjList.Add(_tempData);
            }

            // Only records the model for the current id; SetMainWeaponDate activates it later.
            m_NowShowingGun = SearchGun(m_iNowGunID);
        }

        /// <summary>
        /// 倒數購買權武器
        /// 用來判斷時間列表
        /// 和購買權限武器無關係
        /// </summary>
        /// <param name="gunID"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        IEnumerator RemainTimeCountDown(int gunID, GameObject icon)
        {   
            // The Time text is found once and updated on every tick.
            Text iconText = icon.FindChild("Time").GetComponent<Text>();

            // Waits one second before each decrement, so the first visible change comes a second
            // after start. For example, 62 becomes 60 after two ticks, and the text turns to the
            // warning colour.
            while (m_PlayerWeaponSkins[gunID] > 0)
            {
                yield return new WaitForSeconds(1.0f);
                m_PlayerWeaponSkins[gunID] --;

                if(m_PlayerWeaponSkins[gunID] >  86400)
                {
                    iconText.fontSize = 14;
                    iconText.text = " " + TimeFormat(m_PlayerWeaponSkins[gunID]);
                }else {
                    iconText.fontSize = 18;
                    iconText.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                }
                

                //小於60秒，紅色字體
                if (m_PlayerWeaponSkins[gunID] <= 60)
                {
                    iconText.color = colorTextWarning;
                }
                else
                {
                    iconText.color = colorTextNormal;
                }

                // While this gun is selected, the main countdown copies the icon's text and
                // colour; above 60 seconds both switch to the selected-gun colours with the
                // outline on.
                if (gunID == m_iNowGunID)
                {
                    m_MainCannonTimeLeft.color = iconText.color;

                    if (m_PlayerWeaponSkins[gunID] <= 60)
                        m_MainCannonTimeLeft.GetComponent<Outline>().enabled = false;

                    if (m_PlayerWeaponSkins[gunID] > 60)
                    {
                        iconText.color = colorMainTextNormal;
                        m_MainCannonTimeLeft.color = colorMainCannonTextNormal;
                        m_MainCannonTimeLeft.GetComponent<Outline>().enabled = true;
                    }
                    m_MainCannonTimeLeft.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                }
            }

            //避免跳到小於0
            if (gunID == m_iNowGunID)
            {
                // At zero, a selected gun's panel drops to the buy state; for any gun, the icon
                // itself is hidden below.
                m_MainCannonTimeLeft.color = colorMainCannonTextNormal;

                m_MainCannonTime.SetActive(false);
                SetEquipable(false);
                m_MainCannonEquip.transform.localScale = Vector3.zero;
            }
            iconText.color = colorTextNormal;

            // Pins the table value at 0, so other readers see an expired gun.
            m_PlayerWeaponSkins[gunID] = 0;
            icon.SetActive(false);

            //關閉背景
            CloseTimeBG(gunID);
        }

        /// <summary>
        /// 倒數購買資料刷新
        /// </summary>
        /// <param name="wait"></param>
        /// <returns></returns>
        IEnumerator WeaponSaleRefresh(float wait)
        {
            // Stops GetWeaponSaleData from starting another timer while this one waits.
            _IsRefresh = false;

            yield return new WaitForSeconds(wait);

            _IsRefresh = true;

            // ReStartRefreshCcounter handles the reply and unsubscribes itself.
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent += ReStartRefreshCcounter;
            BuyCtrl.Instance.SetFHWeaponSale();
        }

        /// <summary>
        /// 取得ArkSales真實過期時間資訊
        /// 並進行回傳
        /// </summary>
        void ReStartRefreshCcounter()
        {
            // Runs once per refresh request. The page's displayed price is not redrawn here, only
            // on the next SetMainWeaponDate.
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -= ReStartRefreshCcounter;

            if (_IsRefresh)
            {
                FlashSaleInfo _WeaponSaleInfo = null;
                _WeaponSaleInfo = BuyCtrl.Instance.GetFHWeaponSaleInfo();
                if (_WeaponSaleInfo != null)
                {
                    // The reply fetched just above replaces the stored sale info and its list.
                    m_WeaponSaleInfo = _WeaponSaleInfo;
                    // A reply without products keeps the previous list.
                    if (m_WeaponSaleInfo.product_content != null)
                    {
                        m_WeaponSaleInfoList = new List<WeaponSaleInfoStruct>();
                        for (int i = 0; i < m_WeaponSaleInfo.product_content.Length; i++)
                        {
                            WeaponSaleInfoStruct _tempData = new WeaponSaleInfoStruct();
                            _tempData.gunID = int.Parse(m_WeaponSaleInfo.product_content[i].m_sWeaponID);
                            _tempData.ProductContentInfo = m_WeaponSaleInfo.product_content[i];
                            m_WeaponSaleInfoList.Add(_tempData);
                        }
                    }
                    float _WeaponSaleInfoLeftTime = (float)m_WeaponSaleInfo.left_time;
                    // Keeps the refresh loop going while the sale reports positive time left; zero
                    // or less ends it.
                    if (_WeaponSaleInfoLeftTime > 0)
                    {
                        if (m_RefreshCorouttine != null)
                        {
                            StopCoroutine(m_RefreshCorouttine);
                            m_RefreshCorouttine = null;
                        }

                        m_RefreshCorouttine = StartCoroutine(WeaponSaleRefresh(m_WeaponSaleInfo.left_time));
                    }
                }
            }
        }
        #endregion

        #region 搜尋武器
        /// <summary>
        /// Linear search of the list InitGunDict built, returning the first match or null.
        /// </summary>
        GameObject SearchGun(int gunID)
        {
            for (int i = 0; i < m_GunObjList.Count; i++)
            {
                if (gunID == m_GunObjList[i].gunID)
                {
                    return m_GunObjList[i].gunObject;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 關閉時間背景
        /// </summary>
        /// <param name="gunID"></param>
        void CloseTimeBG(int gunID)
        {
            // Hides the time frame and equip mark on every icon whose name parses to the given id.
            int _gunID;
            for (int i = 0; i < IconList.Length; i++)
            {
                _gunID = int.Parse(IconList[i].name);
                if (_gunID == gunID)
                {
                    GameObject timeBG = IconList[i].FindChild("TimeBg");
                    timeBG.transform.localScale = Vector3.zero;
                    timeBG.FindChild("EquipBG").transform.localScale = Vector3.zero;
                }                    
            }
        }

        /// <summary>
        /// 武器出現動畫
        /// </summary>
        /// <param name="nowGun"></param>
        void GunAppearAnim(GameObject nowGun)
        {
            // Resets the rotation and lifts the model to m_iTestGunMoveStart on the y axis, with x
            // and z at 0, so each selection drops the gun in from above.
            nowGun.transform.localRotation = Quaternion.identity;
            nowGun.transform.localPosition = new Vector3(0, m_iTestGunMoveStart);

            m_Weapon_Particle.SetActive(false);

            // Stops the previous drop coroutine, so its end step does not run for an older
            // selection.
            if (m_GunMoveCoroutine != null)
            {
                StopCoroutine(m_GunMoveCoroutine);
            }

            m_GunMoveCoroutine = StartCoroutine(GunAppear(nowGun));
        }

        /// <summary>
        /// 槍戎移入與衝擊粒子
        /// </summary>
        /// <param name="nowGun"></param>
        /// <param name="HasLeaveAnim"></param>
        /// <returns></returns>
        IEnumerator GunAppear(GameObject nowGun, bool HasLeaveAnim = false)
        {
            // Waits for a DOTween move to y 0 lasting m_iTestGunMoveTime seconds. HasLeaveAnim
            // would add a half-second delay, but GunAppearAnim passes the default false.
            yield return nowGun.transform.DOLocalMoveY(0, m_iTestGunMoveTime).SetDelay(HasLeaveAnim ? 0.5f : 0).WaitForCompletion();

            // If ClosePage ran during the drop, the landing particle and base animation are
            // skipped.
            if (m_bIsChangeWeaponUIOpen)
            {
                m_Weapon_Particle.SetActive(true);
                m_CannonBaseEffect.Play(m_CannonBaseEffectName, 0, 0);
            }

            m_GunMoveCoroutine = null;
        }

        /// <summary>
        /// 購買結果回傳
        /// </summary>
        /// <param name="sArkType"></param>
        /// <param name="status"></param>
        /// <param name="cmdData"></param>
        /// <param name="sSN"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // The callback is removed first, so each order gets one result.
            Debug.LogError("FishHunterWeaponSale OnBuyItemComplete " + status);
            BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete;
            GetProductData _productdata = BuyCtrl.Instance.ObtainProductData;

            // A successful result with product data reports the purchase and refreshes coins,
            // continuing in onReflashCoinCB. Every other case (success without product data, a
            // cancel, or a failure) requests the sale data again and rebuilds the page through
            // InitUi when it arrives.
            if (status == Ark.ArkClient.ResultStatus.OK) // 購買成功或進度仍然在第一步
            {
                if (_productdata != null)
                {
                    Debug.LogError("FishHunterWeaponSale OnBuyItemComplete Ok" + status);                    
                    // 第三方支付|購買(第一步才算成功)
                    PurchaseManager.PurchaseSuccess(_productdata);

                    // 購買完成，刷新用戶金幣資訊
                    ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
                    ValriZo.GameClient.Instance.getPlayerSystem().ReflashCoin(ValriZo.PlayerSystem.ReflashType.Buy, 0, 0, string.Empty, 0);
                }

                else
                {
                    BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                    BuyCtrl.Instance.SetFHWeaponSale();
                }
            }

            else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel) // 購買中心取消
            {
                Debug.LogError("FishHunterWeaponSale OnBuyItemComplete 2 " + status);               

                BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                BuyCtrl.Instance.SetFHWeaponSale();
            }

            //購買失敗
            else
            {
                BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                BuyCtrl.Instance.SetFHWeaponSale();
            }

            Debug.LogError("FishHunterWeaponSale OnBuyItemComplete - end");
        }

        /// <summary>
        /// 刷新金幣資訊回傳處理begin
        /// 完全同方法第一步
        /// </summary>
        /// <param name="coin"></param>
        /// <param name="gem"></param>
        /// <param name="vip_level"></param>
        void onReflashCoinCB(double coin, double gem, int vip_level)
        {
            //確認沒有相同武器更換武器
            if (m_PlayerWeaponSkins[m_iNowGunID] == 0 || m_iNowGunID != ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon)
            {
                // Requests an equip when the selected gun shows no time left or is not the current
                // weapon, and CheckEquip closes the page on success. When the gun has time and is
                // already equipped, the page simply closes.
                ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent += CheckEquip;
                ValriZo.GameClient.Instance.getPlayerSystem().ChangeWeaponSkin(m_iNowGunID);
            }
            else
            {
                ClosePage();
            }

            ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
        }
        #region 關閉介面
        /// <summary>
        /// 關閉ChangeWeaponPage
        /// 為ex物件state為關閉的部分
        /// 同時呈現關閉
        /// 避免部分物件顯示開啟 
        /// </summary>
        void ClosePage()
        {
            // Countdowns stop so nothing updates a hidden page. The object is scaled to zero
            // rather than deactivated, so it stays active and coroutines such as the sale refresh
            // timer keep running.
            StopCountDown();
            gameObject.transform.localScale = Vector3.zero;

            m_WeaponChangeUIText.transform.localScale = Vector3.zero;

            m_BGParticle.SetActive(false);
            m_Weapon_Particle.SetActive(false);

            m_bIsChangeWeaponUIOpen = false;
        }
        #endregion
    }
}
