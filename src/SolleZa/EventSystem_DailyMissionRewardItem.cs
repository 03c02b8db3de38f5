/*
 * Displays one daily-mission reward box. Root takes a reward record and uses its status to set the
 * collect and collected buttons and the black block. It also sets the amount label, uses the type
 * to pick which icon or item view is shown, and uses the tag to show or hide the bonus tag and
 * frame. Clean resets the box to a blank, blocked look. The collect button passes the reward
 * number to the main page, which sends the request; when the reply arrives, the page finds this
 * box by Data.iRewardNo and calls Root again with the updated record. The page also calls
 * SetCollectBtnEnable(false) on every box when the countdown ends, or when it is already zero or
 * less.
 */
namespace SolleZa
{
    using UnityEngine;
    using Items;

    /// <summary>
    /// 每日任務 - 獎勵箱子
    /// </summary>
    public class EventSystem_DailyMissionRewardItem : MonoBehaviour
    {
        #region Serialize:
        /// <summary>
        /// The collect button must carry a UIButton component, because SetCollectBtnEnable fetches
        /// it with GetComponent and uses it without a null check.
        /// </summary>
        [SerializeField] private Transform          m_CollectBtnTf          = null;
        [SerializeField] private Transform          m_CollectedBtnTf        = null;
        [SerializeField] private UISprite           m_BgSprite              = null;
        [SerializeField] private UILabel            m_RewardLabel           = null;
        [SerializeField] private Transform          m_BonusTagTf            = null;
        [SerializeField] private Transform          m_RewardCoinTf          = null;
        [SerializeField] private Transform          m_RewardGemTf           = null;
        [SerializeField] private Transform          m_RewardTicketTf        = null;
        /// <summary>
        /// This can start out null. SetItemReward then creates it from the "Item" bundle resource
        /// as a child of this box, and every other method checks it for null before using it.
        /// </summary>
        [SerializeField] private ItemObjCtrl        m_Item                  = null;
        /// <summary>
        /// This is the page that receives the reward number when the collect button is clicked.
        /// </summary>
        [SerializeField] private EventSystem_DailyMissionMainPage m_MainWindow = null;
        /// <summary>
        /// The block is shown when a reward can't be collected yet, after Clean, and whenever the
        /// collect button is disabled.
        /// </summary>
        [SerializeField] private UISprite           m_BlackBlock            = null;
        [SerializeField] private Transform          m_CollectBtnFlash       = null;
        [SerializeField] private Transform          m_BonusFrameTf          = null;
        #endregion

        #region Const:
        /// <summary>
        /// These are the background sprite names for the three currency types. Item rewards and
        /// unknown types hide the background instead of choosing one.
        /// </summary>
        private readonly string COIN_BG             = "Mission_icon_bg_red_b";
        private readonly string TICKET_BG           = "Mission_icon_bg_blue_b";
        private readonly string GEM_BG              = "Mission_icon_bg_b";
        #endregion

        #region Variable:
        /// <summary>
        /// This stays null until the first Root call. The status, label, type and tag methods,
        /// ClickCollectBtn and the page's lookup by reward number all read fields from it.
        /// </summary>
        private DailyMissionRewardData m_Data = null;
        #endregion

        #region Property:
        public DailyMissionRewardData Data { get { return this.m_Data; } }
        #endregion

        #region Public Function:
        /// <summary>
        /// Status is applied before type. SetRewardType can then hide the label and background
        /// again for item or unknown rewards.
        /// </summary>
        public void Root(DailyMissionRewardData _Data)
        {
            this.m_Data = _Data;

            // 狀態
            this.SetStatus();

            // 數字
            this.SetRewardLabel();

            // 種類
            this.SetRewardType();

            // tag
            this.SetBG();
        }

        /// <summary>
        /// Clean hides both buttons, the bonus tag, every icon and the item view, clears the label
        /// and shows the block. It leaves m_Data as it was, so Data still returns the last record
        /// given to Root. The bonus frame is not touched here.
        /// </summary>
        public void Clean()
        {
            // Btn
            this.m_CollectBtnTf.gameObject.SetActive(false);
            this.m_CollectedBtnTf.gameObject.SetActive(false);

            // tag
            this.m_BonusTagTf.gameObject.SetActive(false);

            // BG
            this.m_BgSprite.spriteName = this.COIN_BG + "b";

            // label
            this.m_RewardLabel.text = string.Empty;

            // icon
            this.m_RewardCoinTf.gameObject.SetActive(false);
            this.m_RewardGemTf.gameObject.SetActive(false);
            this.m_RewardTicketTf.gameObject.SetActive(false);
            if (m_Item != null)
            {
                this.SetGameobjectActive(m_Item.gameObject, false);
            }

            // Block
            SetBlackBlockEnable(true);
        }

        /// <summary>
        /// Any status other than these three leaves the buttons and block untouched.
        /// </summary>
        private void SetStatus()
        {
            // SetCollectBtnEnable(true) leaves the block as it is, so the block is cleared by a
            // separate call after it.
            if (m_Data._Status == DailyMissionRewardData.Status.CAN_COLLECT)
            {
                this.m_CollectBtnTf.gameObject.SetActive(true);
                this.SetCollectBtnEnable(true);
                this.m_CollectedBtnTf.gameObject.SetActive(false);
                SetBlackBlockEnable(false);
            }
            else if (m_Data._Status == DailyMissionRewardData.Status.CAN_NOT_COLLECT)
            {
                // Neither button is shown, and the block marks the box as not yet reachable.
                this.m_CollectBtnTf.gameObject.SetActive(false);
                this.m_CollectedBtnTf.gameObject.SetActive(false);
                SetBlackBlockEnable(true);
            }
            else if (m_Data._Status == DailyMissionRewardData.Status.COLLECTED)
            {
                // Once a reward is collected, only the collected marker shows and the box is drawn
                // unblocked.
                this.m_CollectBtnTf.gameObject.SetActive(false);
                this.m_CollectedBtnTf.gameObject.SetActive(true);
                SetBlackBlockEnable(false);
            }
        }

        private void SetBG()
        {
            string spriteBg = "Mission_icon_bg_red_";
            // Only the exact tag "bonus" shows the tag and the frame, and any other value hides
            // both. Equals is called on sTag itself, so the record needs a non-null tag.
            if (m_Data.sTag.Equals("bonus"))
            {
                m_BonusTagTf.gameObject.SetActive(true);
                m_BonusFrameTf.gameObject.SetActive(true);
            }
            else
            {
                m_BonusTagTf.gameObject.SetActive(false);
                m_BonusFrameTf.gameObject.SetActive(false);
            }
        }

        private void SetRewardLabel()
        {
            // The value string is shown exactly as given, with no number formatting. SetItemReward
            // hides this label again for item rewards.
            this.m_RewardLabel.text = m_Data.sRewardValue;
        }

        private void SetRewardType()
        {
            // Type strings are matched exactly and are case-sensitive, so a value like "Coin"
            // falls through to the last branch.
            if (m_Data.sRewardType.Equals("coin"))
            {
                this.SetCoinReward();
            }
            else if (m_Data.sRewardType.Equals("gem"))
            {
                this.SetGemReward();
            }
            else if (m_Data.sRewardType.Equals("ticket"))
            {
                this.SetTicketReward();
            }
            else if (m_Data.sRewardType.Equals("bag_item"))
            {
                this.SetItemReward();
            }
            else
            {
                // An unknown reward type hides every icon and the background, but leaves the label
                // as it is.
                this.SetGameobjectActive(m_RewardCoinTf.gameObject, false);
                this.SetGameobjectActive(m_RewardGemTf.gameObject, false);
                this.SetGameobjectActive(m_RewardTicketTf.gameObject, false);
                this.SetGameobjectActive(m_BgSprite.gameObject, false);
                if (m_Item != null)
                {
                    this.SetGameobjectActive(m_Item.gameObject, false);
                }
            }
        }

        private void SetGameobjectActive(GameObject _gameobject, bool _isActive)
        {
            if (_gameobject == null)
            {
                return;
            }
            // This compares against activeSelf, so an object under an inactive parent is still
            // hidden or shown as asked and keeps that state when the parent is shown.
            if (_gameobject.activeSelf != _isActive)
            {
                _gameobject.SetActive(_isActive);
            }
        }

        /// <summary>
        /// Each of the three currency setters shows its own icon, the background and the label,
        /// hides the other two icons and the item view, and then picks its background sprite.
        /// </summary>
        private void SetCoinReward()
        {
            this.SetGameobjectActive(m_RewardCoinTf.gameObject, true);
            this.SetGameobjectActive(m_RewardGemTf.gameObject, false);
            this.SetGameobjectActive(m_RewardTicketTf.gameObject, false);
            this.SetGameobjectActive(m_BgSprite.gameObject, true);
            this.SetGameobjectActive(m_RewardLabel.gameObject, true);
            m_BgSprite.spriteName = COIN_BG;

            if (m_Item != null)
            {
                this.SetGameobjectActive(m_Item.gameObject, false);
            }
        }

        private void SetGemReward()
        {
            this.SetGameobjectActive(m_RewardCoinTf.gameObject, false);
            this.SetGameobjectActive(m_RewardGemTf.gameObject, true);
            this.SetGameobjectActive(m_RewardTicketTf.gameObject, false);
            this.SetGameobjectActive(m_BgSprite.gameObject, true);
            this.SetGameobjectActive(m_RewardLabel.gameObject, true);
            m_BgSprite.spriteName = GEM_BG;

            if (m_Item != null)
            {
                this.SetGameobjectActive(m_Item.gameObject, false);
            }
        }

        private void SetTicketReward()
        {
            this.SetGameobjectActive(m_RewardCoinTf.gameObject, false);
            this.SetGameobjectActive(m_RewardGemTf.gameObject, false);
            this.SetGameobjectActive(m_RewardTicketTf.gameObject, true);
            this.SetGameobjectActive(m_BgSprite.gameObject, true);
            this.SetGameobjectActive(m_RewardLabel.gameObject, true);
            m_BgSprite.spriteName = TICKET_BG;

            if (m_Item != null)
            {
                this.SetGameobjectActive(m_Item.gameObject, false);
            }
        }

        private void SetItemReward()
        {
            this.SetGameobjectActive(m_RewardCoinTf.gameObject, false);
            this.SetGameobjectActive(m_RewardGemTf.gameObject, false);
            this.SetGameobjectActive(m_RewardTicketTf.gameObject, false);
            // An item reward shows neither the background nor the label, because the item view
            // shows its own content.
            this.SetGameobjectActive(m_BgSprite.gameObject, false);
            this.SetGameobjectActive(m_RewardLabel.gameObject, false);

            // The item view is created lazily from the bundle the first time an item reward is
            // shown, then reused after that. If the resource is missing, nothing is shown.
            if (m_Item == null)
            {
                var item = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                if (item == null)
                {
                    return;
                }
                // The item view is created under this box so it moves with it, and its local
                // transform is reset so it sits at the box's origin with unit scale and no
                // rotation.
                var obj = GameObject.Instantiate(item, transform);
                m_Item = obj.GetComponent<ItemObjCtrl>();
                if (m_Item != null)
                {
                    m_Item.transform.localScale = Vector3.one;
                    m_Item.transform.localPosition = Vector3.zero;
                    m_Item.transform.localRotation = Quaternion.Euler(Vector3.zero);
                }
            }
            if (m_Item != null)
            {
                this.SetGameobjectActive(m_Item.gameObject, true);
                // The item's static and dynamic data come from the record's ItemInfo, and they are
                // set again on every Root call, not only when the view is first created.
                m_Item.SetItem(m_Data.ItemInfo.m_StaticData, m_Data.ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
            }
        }

        public void ClickCollectBtn()
        {
            this.m_MainWindow.ClickCollectReward(this.m_Data.iRewardNo);
            // The button is disabled right away so a second click can't send again before the
            // server callback re-roots the box.
            this.SetCollectBtnEnable(false);
        }

        public void SetCollectBtnEnable(bool _isEnable)
        {
            // The UIButton state and the flash effect always follow the argument together, so a
            // disabled button never flashes.
            this.m_CollectBtnTf.gameObject.GetComponent<UIButton>().isEnabled = _isEnable;
            this.m_CollectBtnFlash.gameObject.SetActive(_isEnable);
            // Disabling also shows the black block, but enabling does not hide it. Callers hide it
            // themselves, as SetStatus does.
            if (!_isEnable)
            {
                // 表示不能被點擊
                SetBlackBlockEnable(true);
            }
        }

        private void SetBlackBlockEnable(bool _isEnable)
        {
            // This turns only the sprite's rendering on or off. Its GameObject stays active.
            this.m_BlackBlock.enabled = _isEnable;
        }
        #endregion
    }
}
