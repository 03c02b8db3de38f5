/*
 * Shows one skin's detail panel: SetData fills the frame background, the rank-lettered title, the
 * info text, the corner icon, the equip state and the validity label from a SkinItemInfo. Skins
 * that aren't the default one get a coroutine that keeps the validity label current through the
 * shared CountDownTimer, whose expiry callback CountDownTimeUp turns the label red and may take
 * the skin off. SetData and ClickEquipBtn both call ResetTimer before anything else touches the
 * timer, so a panel runs at most one countdown coroutine. Equipping goes through
 * BagSkinItemsManager.UsingSkinItem with the skin's IDName.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Items
{
    public class BagSkinItemInfo : MonoBehaviour
    {
        #region Objects References
        [Header("【Object References】")]
        [SerializeField]
        private GameObject[] m_BackgroundGO = null;
        [SerializeField]
        private MultLangBehaviour m_Title = null;
        [SerializeField]
        private MultLangBehaviour m_Info = null;
        [SerializeField]
        private UISprite m_SkinInfoSprite = null;
        [SerializeField]
        private UIButton m_EquipButton = null;
        [SerializeField]
        private GameObject m_EquippedButtonGobj = null;

        [SerializeField]
        private CountDownTimer m_CountDownTimer = null;

        [Header("Time Relative")]
        [SerializeField]
        private GameObject m_EffectiveTitleRoot = null;
        [SerializeField]
        private UILabel m_EffectivePeriodLabel = null;
        [SerializeField]
        private UILabel[] m_DefaultLabel = null;
        [SerializeField]
        private UILabel[] m_ExpirationTimeLabel = null;


        #endregion
        /// <summary>
        /// The item last passed to SetData; ClickEquipBtn and CountDownTimeUp read its dynamic
        /// data.
        /// </summary>
        private SkinItemInfo m_NowSkinItemInfo = null;
        private bool m_bIsEquip = false;
        private UIAtlas m_SkinInfoAtlas = null;
        /// <summary>
        /// The running UpdateSkinTime coroutine, or null; ResetTimer stops it.
        /// </summary>
        private Coroutine m_CountDownCoroutine = null;

        /// <summary>
        /// Placeholder state before any SetData: bronze frame, dashes for every text and an equip
        /// button that can't be pressed.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < m_BackgroundGO.Length; i++)
            {
                if (i == (int)SkinFrameType.BRONZE)
                    m_BackgroundGO[i].SetActive(true);
                else
                    m_BackgroundGO[i].SetActive(false);
            }

            m_Title.SetLabelString("Title", "-");
            m_Info.SetLabelString("Info", "-");
            m_EffectivePeriodLabel.text = "-";
            m_EquipButton.isEnabled = false;
        }

        private void OnDestroy()
        {
            // Stops a running countdown when the panel is destroyed.
            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
                m_CountDownCoroutine = null;
            }
        }

        public void SetData(SkinItemInfo _iteminfo)
        {
            m_NowSkinItemInfo = _iteminfo;
            bool _IsUnknownItem = false;
            // The unknown entry is the fallback SkinItemInfo uses when a name has no display data,
            // and it is recognised here only by its Name.
            if (_iteminfo.m_StaticData.Name == BagSkinItemsManager.Instance.UnknownStaticData.Name)
            {
                _IsUnknownItem = true;
            }

            // For example, a GOLDEN frame activates m_BackgroundGO[(int)SkinFrameType.GOLDEN] and
            // hides every other element.
            SkinFrameType _level = _iteminfo.m_DynamicData.FrameType;
            for (int i = 0; i < m_BackgroundGO.Length; i++)
            {
                if (i == (int)_level)
                {
                    m_BackgroundGO[i].SetActive(true);
                }
                else
                {
                    m_BackgroundGO[i].SetActive(false);
                }
            }

            m_bIsEquip = _iteminfo.m_DynamicData.Equip;
            // A worn skin hides the equip button and shows the equipped marker; an unworn one
            // shows the reverse.
            ItemEquip(m_bIsEquip);

            // An unknown skin can be viewed but not equipped.
            if (_IsUnknownItem)
            {
                m_EquipButton.isEnabled = false;
            }
            else
            {
                m_EquipButton.isEnabled = true;
            }

            // === 設定 Title ===
            string _nowTitle = string.Format(_iteminfo.m_StaticData.Title, GetLevelCharByLevel(_iteminfo.m_DynamicData.FrameType));
            // The static title is a format string whose {0} receives the rank letter, so a GOLDEN
            // skin puts "A" there.
            m_Title.SetLabelString("Title", _nowTitle);

            // === 設定 Info ===
            if (_iteminfo.m_DynamicData.ParamAry.Length != 0)
            {
                // The ParamAry elements fill the placeholders in order: {0} takes the first, {1}
                // the second; with no parameters the info text is shown unformatted.
                string _nowInfo = string.Format(_iteminfo.m_StaticData.Info, _iteminfo.m_DynamicData.ParamAry);
                m_Info.SetLabelString("Info", _nowInfo);
            }
            else
            {
                m_Info.SetLabelString("Info", _iteminfo.m_StaticData.Info);
            }

            // 設定右下圖標
            string _IconAtlasPath = GetAtlasPath(_iteminfo.m_StaticData.InfoTextureName);
            // The atlas path is the static InfoTextureName unchanged; when no atlas is returned,
            // the corner icon is hidden.
            m_SkinInfoAtlas = BundleCtrl.Instance.GetUIAtlas(_IconAtlasPath);
            if (m_SkinInfoAtlas != null)
            {
                m_SkinInfoSprite.atlas = m_SkinInfoAtlas;
                m_SkinInfoSprite.spriteName = _iteminfo.m_StaticData.InfoSpriteName;
                m_SkinInfoSprite.gameObject.SetActive(true);
            }
            else
            {
                m_SkinInfoSprite.gameObject.SetActive(false);
            }

            // The white colour and the stopped timer clear whatever the previous item left behind,
            // before this item sets its own state.
            SetEffectiveTimeColor(Color.white);
            ResetTimer();
            if (_IsUnknownItem)
            {
                // Unknown skins hide the whole validity block.
                SwitchEffectiveLabel(false);
            }
            else
            {
                SwitchEffectiveLabel(true);

                if (_iteminfo.m_StaticData.Default == true)
                {
                    // Default skins show the localised text from m_DefaultLabel in green and start
                    // no countdown.
                    int _langIdx = (int)MultLang.NowLangType;
					if(_langIdx > -1 && 
						_langIdx < m_DefaultLabel.Length)
					{
						m_EffectivePeriodLabel.text = m_DefaultLabel[_langIdx].text;
					}
					else
					{
						m_EffectivePeriodLabel.text = m_DefaultLabel[0].text;
					}
                    
                    SetEffectiveTimeColor(Color.green);
                }
                else
                {
                    // EffectivePeriod is the expiry timestamp, which UpdateSkinTime reads as
                    // seconds since the Unix epoch.
                    double _effTime = _iteminfo.m_DynamicData.EffectivePeriod;
                    m_CountDownCoroutine = StartCoroutine(UpdateSkinTime(_iteminfo, _effTime));
                }
            }
        }

        #region Button Event
        public void ClickEquipBtn()
        {
            // The button stays disabled until a later SetData enables it again, so further clicks
            // send no more requests in the meantime.
            m_EquipButton.isEnabled = false;
            // The countdown is stopped as well, so CountDownTimeUp can't fire for this item while
            // the equip request is pending.
            ResetTimer();
            BagSkinItemsManager.Instance.UsingSkinItem(m_NowSkinItemInfo.m_DynamicData.IDName);
        }
        #endregion

        #region Timer Method
        public void ResetTimer()
        {
            if (m_CountDownCoroutine != null)
            {
                // 原先運作中的 Coroutine，刷新前先停掉
                StopCoroutine(m_CountDownCoroutine);
                m_CountDownCoroutine = null;
                // Removes CountDownTimeUp from the timer so that an old countdown can't mark a
                // newly shown item as expired.
                m_CountDownTimer.CleanCallback(CountDownTimeUp);
                Debug.Log("[BagSkinItemInfo] Stop CountDown Coroutine.", Debug.PrintLevel.all);
            }
        }
        #endregion


        /// <summary>
        /// Keeps m_bIsEquip in step with the visible buttons; CountDownTimeUp reads it to decide
        /// whether to take the skin off.
        /// </summary>
        private void ItemEquip(bool bIsEquip)
        {
            m_bIsEquip = bIsEquip;
            m_EquipButton.gameObject.SetActive(!bIsEquip);
            m_EquippedButtonGobj.SetActive(bIsEquip);
        }

        /// <summary>
        /// Returns the texture name unchanged as the atlas path.
        /// </summary>
        private string GetAtlasPath(string sName)
        {
            string sPath = string.Empty;
            sPath = sName;

            return sPath;
        }

        /// <summary>
        /// Loops while time remains. With less than one day (86400 s) left, it copies the timer's
        /// own label every 0.5 s. Otherwise it shows the expiry date in "MMM.dd, yyyy" form and
        /// sleeps until exactly one day is left. For example, 90000 s remaining sleeps 3600 s, and
        /// the next pass switches to the live label.
        /// </summary>
        private IEnumerator UpdateSkinTime(SkinItemInfo skItemInfo, double dTime)
        {
            m_CountDownTimer.SetTargetTimestamp(dTime, CountDownTimeUp);
            m_CountDownTimer.StartCounting();

            while (m_CountDownTimer.getCountDownTime() > 0)
            {
                string sCountDownTime = string.Empty;
                float fTimeInterval = 0f;
                if (m_CountDownTimer.getCountDownTime() < 86400)
                {
                    sCountDownTime = m_CountDownTimer.m_TimerLabel.text;
                }
                else
                {
                    DateTime _StartTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    _StartTime = _StartTime.AddSeconds(dTime);

                    sCountDownTime = _StartTime.ToString("MMM.dd, yyyy");
                    fTimeInterval = (float)m_CountDownTimer.getCountDownTime() - 86400;
                }

                m_EffectivePeriodLabel.text = sCountDownTime;
                SetEffectiveTimeColor(Color.green);

                if (fTimeInterval > 0)
                {
                    yield return new WaitForSeconds(fTimeInterval);
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        /// <summary>
        /// Registered with CountDownTimer as the callback for reaching the target time.
        /// </summary>
        private void CountDownTimeUp()
        {
			int _langInidx = (int)MultLang.NowLangType;
			if(_langInidx > -1 && 
			   _langInidx < m_ExpirationTimeLabel.Length)
			{
				m_EffectivePeriodLabel.text = m_ExpirationTimeLabel[_langInidx].text;
			}
			else
			{
				m_EffectivePeriodLabel.text = m_ExpirationTimeLabel[0].text;
			}
			
			SetEffectiveTimeColor(Color.red);

            // Only skins with category NON are dropped on expiry: a worn one asks the server to
            // equip an empty id, and an unworn one keeps a disabled equip button.
            if (m_NowSkinItemInfo.m_DynamicData.Category == SkinCatagory.NON)
            {
                if (m_bIsEquip == true)
                {
                    BagSkinItemsManager.Instance.UsingSkinItem(string.Empty);
                }
                else
                {
                    m_EquipButton.isEnabled = false;
                    ItemEquip(false);
                }
            }
        }

        private void SetEffectiveTimeColor(Color ChangeColor)
        {
            m_EffectivePeriodLabel.color = ChangeColor;
        }

        private void SwitchEffectiveLabel(bool bIsActive)
        {
            m_EffectiveTitleRoot.SetActive(bIsActive);
            m_EffectivePeriodLabel.gameObject.SetActive(bIsActive);
        }

        /// <summary>
        /// Inverse of the rank parsing in SkinItemInfoDynamic: CYAN gives "SS" and so on down to
        /// BRONZE, which gives "C"; any other value gives an empty string.
        /// </summary>
        private string GetLevelCharByLevel(SkinFrameType _level)
        {
            string _result = string.Empty;

            switch (_level)
            {
                case SkinFrameType.CYAN: _result = "SS"; break;
                case SkinFrameType.VIOLET: _result = "S"; break;
                case SkinFrameType.GOLDEN: _result = "A"; break;
                case SkinFrameType.SILVER: _result = "B"; break;
                case SkinFrameType.BRONZE: _result = "C"; break;
                default: _result = string.Empty; break;
            }

            return _result;
        }
    }
}
