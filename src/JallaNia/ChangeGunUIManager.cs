/*
 * Drives the weapon-skin change page: it lists the guns found under a root object, shows each
 * gun's remaining ownership time, and lets the player equip the selected gun or buy its sale
 * product. Opening the page (InitUi) asks for two data sets at once, the player's skin times and
 * the flash-sale list. CheckGetData builds the UI only after both flags are set, and
 * GetDataCounter re-requests whichever set is still missing. Countdown coroutines decrement the
 * shared m_PlayerWeaponSkins dictionary each second. Buying and equipping are asynchronous:
 * handlers subscribe to BuyCtrl or player-system events before sending the request, and each
 * handler unsubscribes itself when it fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace JallaNia
{
    public class ChangeGunUIManager : MonoBehaviour
    {
        [Header("Text")]
        [SerializeField]
        private GameObject MainGunTextRoot;
        [SerializeField]
        private GameObject[] MainGunText;
        [SerializeField]
        private Text m_MainCannonSale;
        [SerializeField]
        private GameObject m_MainCannonSaleTime1;
        [SerializeField]
        private Text m_MainCannonSaleTime2;
        [SerializeField]
        private GameObject m_MainCannonSaleTime3;
        [SerializeField]
        private Text m_MainCannonLeftTime;
        [Header("Button")]
        [SerializeField]
        private Button m_Equip;
        [SerializeField]
        private Button m_BuyBtn;
        [SerializeField]
        private GameObject m_BuyDisBtn;
        [Header("Cannon")]
        [SerializeField]
        private Image m_NowShowingGunImage;
        [SerializeField]
        private GameObject GunListRoot;
        [SerializeField]
        private Sprite[] GunImageList;
        private List<GunStruct> m_GunObjList;
        [SerializeField]
        private GameObject[] m_MainCannonName;
        [Header("ScrollView")]
        [SerializeField]
        private ScrollRect m_ScrollRect;
        [SerializeField]
        private GameObject m_ScrollContent;
        /// <summary>
        /// Number of scroll pages, set in Awake to the gun count divided by 3 with integer
        /// division; RightBtn uses it to clamp the content position.
        /// </summary>
        [SerializeField]
        private int m_iScrollIndex;
        [SerializeField]
        private int m_iNowScrollIndex;
        [SerializeField]
        private int[] m_iScrollIndexDis;
        [Header("Object")]
        [SerializeField]
        private TogglePosition m_TogglePosition;
        [SerializeField]
        private GameObject m_EventLimited;
        [SerializeField]
        private GameObject m_BulletSpeedUp;
        [SerializeField]
        private GameObject m_MainCannonTimeLeftPermanent;
        [SerializeField]
        private GameObject m_BuyingLoadingBG;

        [SerializeField]
        private GameObject m_LeftShowdowObj;
        [SerializeField]
        private GameObject m_RightShowdowObj;
        [SerializeField]
        private GameObject m_LeftArrow;
        [SerializeField]
        private GameObject m_RightArrow;

        [SerializeField]
        private GameObject m_WeaponEffect;
        [SerializeField]
        private GameObject m_BuyTextParmanent;

        private bool m_bIsClickBtn = false;
        private bool m_bIsClickBuyBtn = false;
        private bool m_bIsClickEquipBtn = false;
        /// <summary>
        /// While false, a WeaponSaleRefresh wait is running, and GetWeaponSaleData will not start
        /// another refresh timer.
        /// </summary>
        private bool m_bIsRefresh = true;
        private bool m_bisInit = false;
        private bool m_bIsChangeWeaponUIOpen = false;
        /// <summary>
        /// Set by GetPlayerWeaponSkin and m_bFlashSaleInitFlag set by GetWeaponSaleData;
        /// CheckGetData builds the page only when both are true, and InitUi clears both first.
        /// </summary>
        private bool m_bPlayerWeaponInitFlag = false;
        private bool m_bIsLeftBtnDown = false;
        private bool m_bIsRightBtnDown = false;

        /// <summary>
        /// One slot per entry of m_GunObjList, same index. SetWeaponDate reallocates it, and
        /// StopCountDown uses it to stop the running countdowns.
        /// </summary>
        private Coroutine[] RemainTimeCoroutine;
        private Coroutine m_TimeOutEventCorouttine;
        private Coroutine m_RefreshCorouttine;

        private int m_iNowGunID;

        /// <summary>
        /// Gun ID to remaining seconds. A value above 0 is time left and is counted down live, 0
        /// means not owned or expired, and a negative value shows the permanent label.
        /// </summary>
        private Dictionary<int, int> m_PlayerWeaponSkins;
        private FlashSaleInfo m_WeaponSaleInfo;

        private List<WeaponSaleInfoStruct> m_WeaponSaleInfoList;
        private ProductInfo m_NowProductContentInfo;

        private Color32 colorTextNormal = new Color32(255, 206, 0, 255);
        private Color32 colorMainCannonTextNormal = new Color32(255, 216, 0, 255);
        private Color32 colorTextWarning = new Color32(255, 0, 0, 255);
        private Color32 colorMainTextNormal = new Color32(0, 255, 246, 255);
        private bool m_bFlashSaleInitFlag = false;
        [SerializeField]
        private float m_fLeftRightMoveSpeed = 0.01f;
        private float m_fGetDataTimeOutCheckTime = 5f;
        private int m_iCheckConnectLimit = 3;
        private float m_fBuyColdDownTime = 3f;
        private float m_fEquipColdDownTime = 3f;

        /// <summary>
        /// Bounds on ScrollRect.horizontalNormalizedPosition (0 to 1). Update hides the edge shadow
        /// and arrow on a side once the position passes that side's bound.
        /// </summary>
        [SerializeField]
        private float m_fLeftLimit = .01f;

        [SerializeField]
        private float m_fRightLimit = .99f;

        /// <summary>
        /// Builds m_GunObjList from the children of GunListRoot. Every child name must parse as an
        /// integer gun ID, or int.Parse throws.
        /// </summary>
        private void Awake()
        {
            if (GunListRoot != null)
            {
                m_GunObjList = new List<GunStruct>();
                for (var i = 0; i < GunListRoot.transform.childCount; i++)
                {
                    var gunObj = new GunStruct();
                    gunObj.gunID = int.Parse(GunListRoot.transform.GetChild(i).name);
                    gunObj.gunObject = GunListRoot.transform.GetChild(i).gameObject;
                    gunObj.gunLeftTimeText = gunObj.gunObject.FindChild("LeftTimeText").GetComponent<Text>();
                    gunObj.PermanentText = gunObj.gunObject.FindChild("PermanentText");
                    gunObj.IsEquipObj = gunObj.gunObject.FindChild("Icon_E");
                    gunObj.BGEquipObj = gunObj.gunObject.FindChild("BG_Equip");
                    m_GunObjList.Add(gunObj);
                }
                // For example, 10 gun children give 10 / 3 = 3 scroll pages.
                m_iScrollIndex = GunListRoot.transform.childCount / 3;
                m_iScrollIndexDis = new int[m_iScrollIndex];
            }
            if (MainGunTextRoot != null)
            {
                MainGunText = new GameObject[MainGunTextRoot.transform.childCount];
                for (var a = 0; a < MainGunTextRoot.transform.childCount; a++)
                {
                    MainGunText[a] = MainGunTextRoot.transform.GetChild(a).gameObject;
                }
            }
        }

        /// <summary>
        /// Moves the scroll view while a side button is held, at m_fLeftRightMoveSpeed normalized
        /// units per second, and stops the movement once the view reaches a limit.
        /// </summary>
        private void Update()
        {
            if (m_bIsLeftBtnDown == true)
            {
                m_ScrollRect.horizontalNormalizedPosition -= m_fLeftRightMoveSpeed * Time.deltaTime;
            }
            else if (m_bIsRightBtnDown == true)
            {
                m_ScrollRect.horizontalNormalizedPosition += m_fLeftRightMoveSpeed * Time.deltaTime;
            }

            // Reaching a limit also clears the held flag, so a held button cannot push the
            // position past the edge on later frames.
            if (m_ScrollRect.horizontalNormalizedPosition <= m_fLeftLimit)
            {
                m_bIsLeftBtnDown = false;
                m_LeftShowdowObj.SetActive(false);
                m_LeftArrow.SetActive(false);
            }
            else
            {
                m_LeftShowdowObj.SetActive(true);
                m_LeftArrow.SetActive(true);
            }
            if (m_ScrollRect.horizontalNormalizedPosition >= m_fRightLimit)
            {
                m_bIsRightBtnDown = false;
                m_RightShowdowObj.SetActive(false);
                m_RightArrow.SetActive(false);
            }
            else
            {
                m_RightShowdowObj.SetActive(true);
                m_RightArrow.SetActive(true);
            }
        }

        /// <summary>
        /// Opens the page: clears both data flags and m_bisInit so CheckGetData rebuilds the page,
        /// then requests skins. It reads the sale data that BuyCtrl already holds and starts the
        /// timeout watchdog.
        /// </summary>
        public void InitUi()
        {
            
            m_bPlayerWeaponInitFlag = false;
            m_bFlashSaleInitFlag = false;
            m_bisInit = false;
            // The previously selected gun is kept between openings; only the first opening falls
            // back to the equipped weapon.
            if (m_iNowGunID == 0)
            {
                m_iNowGunID = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon;
            }
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent += GetPlayerWeaponSkin;
            ValriZo.GameClient.Instance.getPlayerSystem().GetWeaponSkins();
            GetWeaponSaleData();
            // Any earlier watchdog is stopped first, so only one GetDataCounter runs at a time.
            if (m_TimeOutEventCorouttine != null)
            {
                StopCoroutine(m_TimeOutEventCorouttine);
                m_TimeOutEventCorouttine = null;
            }
            m_TimeOutEventCorouttine = StartCoroutine(GetDataCounter(m_fGetDataTimeOutCheckTime));
            // OnBuyItemComplete subscribes InitUi to reopen the page after a sale refresh.
            // Removing it here makes each subscription trigger only one rebuild.
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -=InitUi;
        }

        public void CloseWeaponChangePage()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("02_betswitch", 1.0f);
            }
            ClosePage();
        }

        /// <summary>
        /// Ignored while its own 3-second cooldown or the shared click flag is active. CheckEquip
        /// is subscribed before ChangeWeaponSkin so the result cannot arrive unhandled.
        /// </summary>
        public void OnClickEquipBtn()
        {
            if (m_bIsClickEquipBtn == true || m_bIsClickBtn == true)
            {
                return;
            }
            m_bIsClickEquipBtn = true;
            StartCoroutine(EquipColdDownBtn(m_fEquipColdDownTime));
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("02_betswitch", 1.0f);
            }
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent += CheckEquip;
            ValriZo.GameClient.Instance.getPlayerSystem().ChangeWeaponSkin(m_iNowGunID);
        }

        /// <summary>
        /// m_bIsClickBuyBtn stays true until CheckGetData rebuilds the page, so repeated taps
        /// during a purchase do nothing. An order is sent for each sale entry whose gun ID matches
        /// the selected gun.
        /// </summary>
        public void OnClickBuyBtn()
        {
            if (m_bIsClickBuyBtn == true)
            {
                return;
            }
            m_bIsClickBuyBtn = true;
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("02_betswitch", 1.0f);
            }
            for (var i = 0; i < m_WeaponSaleInfoList.Count; i++)
            {
                if (m_WeaponSaleInfoList[i].gunID == m_iNowGunID)
                {
                    // The callback is registered before SendMakeOrder; OnBuyItemComplete removes
                    // it again.
                    BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
                    BuyCtrl.Instance.SendMakeOrder(m_WeaponSaleInfoList[i].ProductContentInfo, false);
                    m_BuyingLoadingBG.SetActive(true);
                }
            }

        }

       
        public void SelectGun(int SelectGunID)
        {
            SetMainWeaponDate(SelectGunID);
        }

        /// <summary>
        /// Snaps the content one page left. Example: x = -525 gives |(int)(-600) / 300| = 2, so x
        /// becomes 1 * -300 + 75 = -225. At page 0 it resets x to 0.
        /// </summary>
        public void LeftBtn()
        {
            m_iNowScrollIndex = Mathf.Abs((int)(m_ScrollContent.transform.localPosition.x-75f) / 300);
            if (m_iNowScrollIndex - 1 >= 0)
            {
                m_ScrollContent.transform.localPosition = new Vector3((m_iNowScrollIndex - 1) * -300+75, 0, 0);
            }
            else
            {
                m_ScrollContent.transform.localPosition = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Snaps one page right. Example: x = -225 gives |(int)(-300) / 300| = 1. If 2 &lt;
        /// m_iScrollIndex, x becomes 2 * -300 + 75 = -525; otherwise it clamps to the last page,
        /// m_iScrollIndex * -300 + 75.
        /// </summary>
        public void RightBtn()
        {
            m_iNowScrollIndex = Mathf.Abs((int)(m_ScrollContent.transform.localPosition.x-75f) / 300);
            if (m_iNowScrollIndex + 1 < m_iScrollIndex)
            {
                m_ScrollContent.transform.localPosition = new Vector3((m_iNowScrollIndex + 1) * -300+75, 0, 0);

            }
            else
            {
                m_ScrollContent.transform.localPosition = new Vector3(m_iScrollIndex * - 300+75, 0, 0);
            }
        }

        public void MoveBtnEnd()
        {
            m_bIsLeftBtnDown = false;
            m_bIsRightBtnDown = false;
        }

        /// <summary>
        /// Handler for the skin-time reply. It unsubscribes first because GetDataCounter may
        /// subscribe it again on a retry. A null dictionary is logged but still stored.
        /// </summary>
        private void GetPlayerWeaponSkin(Dictionary<int, int> dataDict)
        {
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent -= GetPlayerWeaponSkin;
            if (dataDict == null)
            {
                Debug.LogError("FHWeaponSaleInfo is null!");
            }
            m_PlayerWeaponSkins = dataDict;
            m_bPlayerWeaponInitFlag = true;
            CheckGetData(true);
        }

        /// <summary>
        /// Rebuilds the gun-ID-to-product list from BuyCtrl's cached flash sale. A missing sale or
        /// product list leaves the list empty, and the data still counts as received.
        /// </summary>
        private void GetWeaponSaleData()
        {

            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -= GetWeaponSaleData;
            m_WeaponSaleInfoList = new List<WeaponSaleInfoStruct>();
            m_WeaponSaleInfo = null;
            m_WeaponSaleInfo = BuyCtrl.Instance.GetFHWeaponSaleInfo();
            if (m_WeaponSaleInfo == null || m_WeaponSaleInfo.product_content == null)
            {
                Debug.LogError("m_WeaponSaleInfo.product_content  is null!");
            }
            else

            {
                for (var i = 0; i < m_WeaponSaleInfo.product_content.Length; i++)
                {
                    var tempSaleInfoStruct = new WeaponSaleInfoStruct();
                    // The weapon ID string must parse as an integer, or int.Parse throws.
                    tempSaleInfoStruct.gunID = int.Parse(m_WeaponSaleInfo.product_content[i].m_sWeaponID);
                    tempSaleInfoStruct.ProductContentInfo = m_WeaponSaleInfo.product_content[i];
                    m_WeaponSaleInfoList.Add(tempSaleInfoStruct);
                }
            }

            if (m_bIsRefresh && m_WeaponSaleInfo != null)
            {
                if (m_RefreshCorouttine != null)
                {
                    StopCoroutine(m_RefreshCorouttine);
                    m_RefreshCorouttine = null;
                }
                // A positive left_time schedules WeaponSaleRefresh to fetch the next sale when
                // this one ends.
                if (m_WeaponSaleInfo.left_time > 0)
                {
                    m_RefreshCorouttine = StartCoroutine(WeaponSaleRefresh(m_WeaponSaleInfo.left_time));
                }
                
            }
            
            m_bFlashSaleInitFlag = true;
            CheckGetData(true);
        }

        /// <summary>
        /// Returns true once both data sets are in. setData false, as used by the watchdog, only
        /// tests readiness. setData true builds the page once and does nothing more while m_bisInit
        /// stays set.
        /// </summary>
        private bool CheckGetData(bool setData)
        {
            if (m_bPlayerWeaponInitFlag && m_bFlashSaleInitFlag)
            {
                StopCoroutine(m_TimeOutEventCorouttine);
                if (m_bisInit == true)
                {

                    return true;
                }
                if (setData)
                {
                    gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.0f);
                    m_bIsClickBuyBtn = false;
                    m_ScrollRect.gameObject.SetActive(true);
                    // The PlayerPrefs key works as a one-time marker: the first opening ever
                    // clears the red-dot hint on the weapon-change button.
                    if (PlayerPrefs.GetInt("WeaponShopChange", 0) == 0)
                    {
                        PlayerPrefs.SetInt("WeaponShopChange", 1);
                        PlayerPrefs.Save();
                        m_TogglePosition.CheckArrowRedDot();
                        m_TogglePosition.WeaponChangeBtnRedDot.transform.localScale = Vector3.zero;
                    }
                    WeaponManager.Instance.m_bAutoShootOn = false;
                    // Order matters here. Old countdowns are stopped before SetWeaponDate replaces
                    // RemainTimeCoroutine, which would otherwise lose their handles.
                    // StartCountDown then reads the new array.
                    StopCountDown();
                    SetWeaponDate();
                    SetMainWeaponDate(m_iNowGunID);
                    StartCountDown();
                    m_bIsChangeWeaponUIOpen = true;
                    m_bisInit = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes every gun cell: the equipped marker, and the permanent or time label from
        /// m_PlayerWeaponSkins. Every gun ID must be a key in that dictionary, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private void SetWeaponDate()
        {
            var gunList = m_GunObjList.Count;
            var gunID = 0;
            for (var i = 0; i < gunList; i++)
            {
                gunID = m_GunObjList[i].gunID;
                if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon == gunID)
                {
                    m_GunObjList[i].IsEquipObj.SetActive(true);
                    m_GunObjList[i].BGEquipObj.SetActive(true);
                }
                else
                {
                    m_GunObjList[i].IsEquipObj.SetActive(false);
                    m_GunObjList[i].BGEquipObj.SetActive(false);
                }
                if (m_PlayerWeaponSkins[gunID] < 0)
                {
                    m_GunObjList[i].gunLeftTimeText.transform.localScale = Vector3.zero;
                    m_GunObjList[i].PermanentText.transform.localScale = Vector3.one;
                }
                else if (m_PlayerWeaponSkins[gunID] == 0)
                {
                    m_GunObjList[i].gunLeftTimeText.transform.localScale = Vector3.one;
                    m_GunObjList[i].PermanentText.transform.localScale = Vector3.zero;
                    m_GunObjList[i].gunLeftTimeText.color = colorTextNormal;
                    m_GunObjList[i].gunLeftTimeText.text = "--:--:--";
                }
                else
                {
                    m_GunObjList[i].gunLeftTimeText.transform.localScale = Vector3.one;
                    m_GunObjList[i].PermanentText.transform.localScale = Vector3.zero;
                    // Over 86400 seconds, TimeFormat returns a date instead of a clock. The
                    // smaller font and leading space fit that longer text.
                    if (m_PlayerWeaponSkins[gunID] > 86400)
                    {
                        m_GunObjList[i].gunLeftTimeText.fontSize = 14;
                        m_GunObjList[i].gunLeftTimeText.text = " " + TimeFormat(m_PlayerWeaponSkins[gunID]);
                    }
                    else
                    {
                        m_GunObjList[i].gunLeftTimeText.fontSize = 18;
                        m_GunObjList[i].gunLeftTimeText.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                    }
                    // The last 60 seconds are shown in the warning colour.
                    if (m_PlayerWeaponSkins[gunID] <= 60 && m_PlayerWeaponSkins[gunID] != 0)
                    {
                        m_GunObjList[i].gunLeftTimeText.color = colorTextWarning;
                    }
                    else
                    {
                        
                        m_GunObjList[i].gunLeftTimeText.color = colorTextNormal;
                    }
                }
            }
            RemainTimeCoroutine = new Coroutine[m_GunObjList.Count];
        }

        /// <summary>
        /// Get連線失敗倒數
        /// </summary>
        private IEnumerator  GetDataCounter(float _wait)
        {
            // Retries up to m_iCheckConnectLimit times, waiting _wait seconds before each check;
            // with 3 and 5s it gives up after 15 seconds. It stops as soon as both data sets are
            // present.
            int _CheckConnectTime = 0;
            while (_CheckConnectTime < m_iCheckConnectLimit)
            {
                yield return new WaitForSeconds(_wait);
                if (CheckGetData(false) == false)
                {
                    // Only the missing request is repeated; it subscribes its handler before each
                    // request.
                    if (m_bPlayerWeaponInitFlag == false)
                    {
                        ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinEvent += GetPlayerWeaponSkin;
                        ValriZo.GameClient.Instance.getPlayerSystem().GetWeaponSkins();

                    }
                    if (m_bFlashSaleInitFlag == false)
                    {
                        BuyCtrl.Instance.OnGetFHWeaponSaleEvent += GetWeaponSaleData;
                        BuyCtrl.Instance.SetFHWeaponSale();
                    }
                    Debug.LogError("Get ChangeWeaponPageData TimeOout [PlayerWeaponInitFlag]" + m_bPlayerWeaponInitFlag + " FlashSaleInitFlag " + m_bFlashSaleInitFlag);
                    _CheckConnectTime++;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// 單獨倒數
        /// </summary>
        private IEnumerator RemainTimeCountDown(int gunID, Text icon)
        {
            // Counts one gun down once per second by decrementing the shared dictionary entry, so
            // SetMainWeaponDate and onReflashCoinCB see the live value. Example: at 62, two ticks
            // give 60 and the text turns red.
            Text iconText = icon;

            while (m_PlayerWeaponSkins[gunID] > 0)
            {
                yield return new WaitForSeconds(1.0f);
                m_PlayerWeaponSkins[gunID]--;
                if (m_PlayerWeaponSkins[gunID] > 86400)
                {
                    iconText.fontSize = 14;
                    iconText.text = " " + TimeFormat(m_PlayerWeaponSkins[gunID]);
                }
                else
                {
                    iconText.fontSize = 18;
                    iconText.text = TimeFormat(m_PlayerWeaponSkins[gunID]);
                }
                if (m_PlayerWeaponSkins[gunID] <= 60)
                {
                    iconText.color = colorTextWarning;
                }
                else
                {
                    iconText.color = colorTextNormal;
                }
            }
            // On expiry the selected gun can no longer be equipped. The entry is forced to 0 and
            // the label is cleared.
            if (gunID == m_iNowGunID)
            {
                SetEquipable(false);
            }
            iconText.color = colorTextNormal;
            m_PlayerWeaponSkins[gunID] = 0;
            icon.text = string.Empty;
        }

        /// <summary>
        /// Waits out the current sale and then asks BuyCtrl for fresh sale data.
        /// ReStartRefreshCcounter handles the reply. m_bIsRefresh is false during the wait.
        /// </summary>
        private IEnumerator WeaponSaleRefresh(float wait)
        {
            m_bIsRefresh = false;
            yield return new WaitForSeconds(wait);
            m_bIsRefresh = true;
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent += ReStartRefreshCcounter;
            BuyCtrl.Instance.SetFHWeaponSale();
        }

        private IEnumerator ColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            m_bIsClickBtn = false;
        }

        private IEnumerator BuyColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            m_bIsClickBuyBtn = false;
        }

        private IEnumerator EquipColdDownBtn(float _wait)
        {
            yield return new WaitForSeconds(_wait);
            m_bIsClickEquipBtn = false;
        }

        /// <summary>
        /// Shows the selected gun's price, sale amount, name, image and equip state. Selecting a
        /// different gun switches the effect object off and on so it is re-enabled.
        /// </summary>
        private void SetMainWeaponDate(int gunID)
        {
            if (m_iNowGunID != gunID)
            {
                m_WeaponEffect.SetActive(false);
                m_WeaponEffect.SetActive(true);
            }
            m_iNowGunID = gunID;
            m_NowProductContentInfo = GetNowWeaponSaleData(gunID);
            m_BuyTextParmanent.SetActive(false);
            m_BuyDisBtn.gameObject.SetActive(true);
            // With no sale product for this gun, the sale-time objects are hidden and the buy
            // button is off. The remaining display depends on whether the gun ID equals 50001.
            if (m_NowProductContentInfo == null)
            {
                m_MainCannonSaleTime1.transform.localScale = Vector3.zero;
                m_MainCannonSaleTime2.transform.localScale = Vector3.zero;
                m_MainCannonSaleTime3.transform.localScale = Vector3.zero;

                if (gunID != 50001)
                {
                    m_EventLimited.transform.localScale = Vector3.one;
                    m_BulletSpeedUp.transform.localScale = Vector3.one;
                    m_MainCannonSale.text = "USD 39.99";
                    m_BuyBtn.gameObject.SetActive(false);
                    
                }
                else
                {
                    m_EventLimited.transform.localScale = Vector3.zero;
                    m_BulletSpeedUp.transform.localScale = Vector3.zero;
                    m_MainCannonSale.text = string.Empty;
                    m_BuyTextParmanent.SetActive(true);

                    m_BuyDisBtn.gameObject.SetActive(false);
                    
                    m_MainCannonSale.color = new Color32(255, 255, 255, 128);
                    m_BuyBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                m_EventLimited.transform.localScale = Vector3.zero;
                m_BulletSpeedUp.transform.localScale = Vector3.one;
                
                
                
                m_BuyBtn.gameObject.SetActive(true);
                m_MainCannonSaleTime1.transform.localScale = Vector3.one;
                m_MainCannonSaleTime2.transform.localScale = Vector3.one;
                m_MainCannonSaleTime3.transform.localScale = Vector3.one;
                m_MainCannonSale.text = m_NowProductContentInfo.m_sCurrencyName + " " + m_NowProductContentInfo.m_dPrice;
                m_MainCannonSale.color = new Color32(255, 255, 255, 255);
                // Shown value is Amount times the first parameter, parsed as an integer. For
                // example, Amount 3 and ParamAry[0] "10" show "30". It needs at least one item in
                // m_ItemDataList.
                m_MainCannonSaleTime2.text = (m_NowProductContentInfo.m_ItemDataList[0].m_DynamicData.Amount) *int.Parse(m_NowProductContentInfo.m_ItemDataList[0].m_DynamicData.ParamAry[0]) + "";
            }
            // Each name text object must be named with an integer gun ID. Only the one matching
            // gunID is shown, by scale.
            for (var i = 0; i < MainGunText.Length; i++)
            {
                if (int.Parse(MainGunText[i].name) == gunID)
                {
                    MainGunText[i].transform.localScale = Vector3.one;
                }
                else
                {
                    MainGunText[i].transform.localScale = Vector3.zero;
                }
            }
            bool canEquip = false;
            // Equip is allowed only for time left above 0 or a value of exactly -1.
            if (m_PlayerWeaponSkins[gunID] > 0 || m_PlayerWeaponSkins[gunID] == -1)
            {
                canEquip = true;
            }
            SetEquipable(canEquip);
            // GunImageList is indexed by position in m_GunObjList, so its sprites must follow the
            // child order under GunListRoot.
            int tempGunIndex = SearchGunIndexByGunID(gunID);
            if (tempGunIndex != -1)
            {
                if (GunImageList[tempGunIndex]!=null)
                {
                    m_NowShowingGunImage.sprite = GunImageList[tempGunIndex];
                }
            }
        }

        /// <summary>
        /// Reply handler for WeaponSaleRefresh. It replaces the sale list only when BuyCtrl returns
        /// data, and schedules the next refresh if the new sale has time left.
        /// </summary>
        private void ReStartRefreshCcounter()
        {
            BuyCtrl.Instance.OnGetFHWeaponSaleEvent -= ReStartRefreshCcounter;
            if (m_bIsRefresh == true)
            {
                FlashSaleInfo tempWeaponSaleInfo = null;
                tempWeaponSaleInfo = BuyCtrl.Instance.GetFHWeaponSaleInfo();
                if (tempWeaponSaleInfo != null)
                {
                    m_WeaponSaleInfo = tempWeaponSaleInfo;
                    if (m_WeaponSaleInfo.product_content != null)
                    {
                        m_WeaponSaleInfoList = new List<WeaponSaleInfoStruct>();
                        for (var i = 0; i < m_WeaponSaleInfo.product_content.Length; i++)
                        {
                            var tempSaleInfoStruct = new WeaponSaleInfoStruct();
                            tempSaleInfoStruct.gunID = int.Parse(m_WeaponSaleInfo.product_content[i].m_sWeaponID);
                            tempSaleInfoStruct.ProductContentInfo = m_WeaponSaleInfo.product_content[i];
                            m_WeaponSaleInfoList.Add(tempSaleInfoStruct);
                        }
                    }
                    float tempLeftTime = m_WeaponSaleInfo.left_time;
                    if (tempLeftTime > 0)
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

        private void StopCountDown()
        {
            if (RemainTimeCoroutine == null)
            {
                return;
            }
            for (var i = 0; i < RemainTimeCoroutine.Length; i++)
            {
                if (RemainTimeCoroutine[i] != null)
                {
                    StopCoroutine(RemainTimeCoroutine[i]);
                    RemainTimeCoroutine[i] = null;
                }
            }
        }

        /// <summary>
        /// Starts one countdown per distinct gun ID with time left. A second coroutine on the same
        /// ID would decrement the shared dictionary entry twice per second, so repeated IDs are
        /// skipped.
        /// </summary>
        private void StartCountDown()
        {
          
            StopCountDown();
            int gunID;
            List<int> tempList = new List<int>();
            bool isSameIndex = false;
            for (int i = 0; i < RemainTimeCoroutine.Length; i++)
            {
                isSameIndex = false;
                gunID = m_GunObjList[i].gunID;
                Text iconText = m_GunObjList[i].gunLeftTimeText;
                if (m_PlayerWeaponSkins[gunID] > 0)
                {
                    int tempInt = m_PlayerWeaponSkins[gunID];
                    for(int j=0;j< tempList.Count; j++)
                    {
                        if(tempList[j]== gunID)
                        {
                            isSameIndex = true;
                            break;
                        }
                    }
                    if (isSameIndex == false)
                    {
                        RemainTimeCoroutine[i] = StartCoroutine(RemainTimeCountDown(gunID, iconText));
                        tempList.Add(gunID);
                    }
                }
            }
        }

        /// <summary>
        /// Equip reply: status 0 closes the page. Any other status marks the gun's time as 0 and
        /// disables equip.
        /// </summary>
        private void CheckEquip(int status)
        {
            if (status == 0)
            {
                ClosePage();
            }
            else
            {
                m_PlayerWeaponSkins[m_iNowGunID] = 0;
                SetEquipable(false);
            }
            ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent -= CheckEquip;
        }

        /// <summary>
        /// Example: 3725 seconds gives 01:02:05. Hours are not wrapped, and only values up to 86400
        /// reach this path, so 86400 prints 24:00:00. Larger values become the current time from
        /// TimeStamper.GetNow_10 plus sec, counted from the Unix epoch and formatted as a date.
        /// </summary>
        public string TimeFormat(int sec)
        {
            if (sec > 86400)
            {
                System.DateTime _Time = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                TimeStamper _stamper = new TimeStamper();
                _Time = _Time.AddSeconds(sec+_stamper.GetNow_10);
                string date = _Time.ToString("MMM.dd, yyyy");
                return date;
            }
            int mod = sec % 60;
           
            int r = sec / 60;
            int min = r % 60;
            
            int hr = sec / 3600;
          

            string _Hr = hr.ToString("00");
            string _Min = min.ToString("00");
            string _Mod = mod.ToString("00");
            string time = _Hr + ":" + _Min + ":" + _Mod;
            return time;
        }

        private void SetEquipable(bool canEquip)
        {
            if (canEquip == true)
            {
                m_Equip.interactable = true;
            }
            else
            {
                m_Equip.interactable = false;
            }
        }

        /// <summary>
        /// Returns the product of the first sale entry with this gun ID, or null when there is
        /// none.
        /// </summary>
        private ProductInfo GetNowWeaponSaleData(int gunID)
        {
            for (int i = 0; i < m_WeaponSaleInfoList.Count; i++)
            {
                if (gunID == m_WeaponSaleInfoList[i].gunID)
                {
                    if (m_WeaponSaleInfoList[i].ProductContentInfo == null)
                    {
                        return null;
                    }
                    return m_WeaponSaleInfoList[i].ProductContentInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Purchase result. The loading cover is removed and the callback unsubscribed in every
        /// case. A success with product data records the purchase and refreshes coins. Every other
        /// outcome re-requests sale data and reopens the page through InitUi.
        /// </summary>
        private void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            Debug.LogError("FishHunterWeaponSale OnBuyItemComplete "+status);
            m_BuyingLoadingBG.SetActive(false);
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            var data = BuyCtrl.Instance.ObtainProductData;
            if (Ark.ArkClient.ResultStatus.Success == status)
            {
                if (data != null)
                {
                    Debug.LogError("FishHunterWeaponSale OnBuyItemComplete Ok" + status);
                    PurchaseManager.PurchaseSuccess(data,null);
                    ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent += onReflashCoinCB;
                    ValriZo.GameClient.Instance.getPlayerSystem().ReflashCoin(ValriZo.PlayerSystem.ReflashType.Buy, 0d, 0d, string.Empty, 0d);
                }
                else
                {
                    BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                    BuyCtrl.Instance.SetFHWeaponSale();
                }
            }
            else if (Ark.ArkClient.ResultStatus.ThirdPartyCancel == status)
            {
                Debug.LogError("FishHunterWeaponSale OnBuyItemComplete 2 " + status);
                BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                BuyCtrl.Instance.SetFHWeaponSale();
            }
            else
            {
                BuyCtrl.Instance.OnGetFHWeaponSaleEvent += InitUi;
                BuyCtrl.Instance.SetFHWeaponSale();
            }

        }

        /// <summary>
        /// After the coin refresh, the bought gun is equipped through CheckEquip if its time is 0
        /// or it is not the current weapon. Otherwise the page closes.
        /// </summary>
        private void onReflashCoinCB(double coin, double gem, int vip_level)
        {
            if(m_PlayerWeaponSkins[m_iNowGunID]==0 || m_iNowGunID != ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().weapon)
            {
                ValriZo.GameClient.Instance.getPlayerSystem().OnGetWeaponSkinsEquipEvent += CheckEquip;
                ValriZo.GameClient.Instance.getPlayerSystem().ChangeWeaponSkin(m_iNowGunID);
            }
            else
            {
                ClosePage();
            }
            
            ValriZo.GameClient.Instance.getPlayerSystem().OnReFlashEvent -= onReflashCoinCB;
        }

        private int SearchGunIndexByGunID(int GunID)
        {
            for (int i = 0; i < m_GunObjList.Count; i++)
            {
                if (m_GunObjList[i].gunID == GunID)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Hides the page by scaling it to zero instead of deactivating it. Its countdowns are
        /// stopped, since they would keep editing the dictionary.
        /// </summary>
        private void ClosePage()
        {
            StopCountDown();
            m_ScrollRect.gameObject.SetActive(false);
            gameObject.transform.localScale = Vector3.zero;
            m_bIsChangeWeaponUIOpen = false;
        }

        private void OnDestroy()
        {
            if (m_PlayerWeaponSkins != null)
            {
                m_PlayerWeaponSkins.Clear();
                m_PlayerWeaponSkins = null;
            }
        }



        /// <summary>
        /// Cached references for one gun cell, built once in Awake from the cell's named children.
        /// </summary>
        private struct GunStruct
        {
            public int gunID;
            public GameObject gunObject;
            public Text gunLeftTimeText;
            public GameObject PermanentText;
            public GameObject IsEquipObj;
            public GameObject BGEquipObj;
            public int LeftTime;
        }

        /// <summary>
        /// Pairs a parsed gun ID with its sale product, so lookups by ID avoid parsing again.
        /// </summary>
        private struct WeaponSaleInfoStruct
        {
            public int gunID;
            public ProductInfo ProductContentInfo;
            
        }
    }
}
