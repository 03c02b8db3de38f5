/*
 * Drives one buff icon on screen: its sprites, particle effect, collider and a pop-up showing the
 * buff title and remaining time. SetItem either fills the icon from item data or clears it when
 * the item is missing or already expired. A coroutine then refreshes the pop-up text and sizes its
 * layout once. The countdown timer calls TimeUp at expiry, which clears the icon, and pressing the
 * icon plays the pop-up tweens forward or back.
 */
using UnityEngine;
using System.Collections;

namespace Items
{
    /*
    文字：道具名稱、到期時間
    圖片：道具icon
    特效（UIParticle）
    動畫（ScalePosition+ScaleTween）
    */
    [RequireComponent(typeof(BoxCollider))]
    public class BuffObjCtrl : MonoBehaviour {

        public UISprite m_IconSprite;
        public UISprite m_IconSpriteLight;
        public TweenPosition m_tpInfo;
        public TweenScale m_tsInfo;
        public UILabel m_InfoLabel;
        public UISprite m_BackgroundSprite;
        public CountDownTimer m_CountDownTimer;
        public ParticleSystem m_ParticleSystem;
        [HideInInspector]
        public ItemInfoStatic m_ItemInfoStatic = null;
        public ItemInfoDynamic m_ItemInfoDynamic = null;

        private object m_InfoMultLang = null;
        /// <summary>
        /// Expiry as Unix seconds. It is used for the date text when more than a day is left.
        /// </summary>
        private double m_dExpiredTime = 0;
        private Coroutine m_CountDownCoroutine;
        private BoxCollider m_BoxCollider;
        
        private void Awake()
        {
            // Both tweens start at their beginning, so the pop-up is closed until the first press.
            m_tpInfo.ResetToBeginning(false);
            m_tsInfo.ResetToBeginning(false);
            m_ParticleSystem.gameObject.SetActive(false);
            // The collider is disabled whenever the slot is empty, so empty slots never receive
            // OnPress.
            m_BoxCollider = GetComponent<BoxCollider>();
        }

        private void OnDestroy()
        {
            StopCountDownCoroutine();
        }

        private void StopCountDownCoroutine()
        {
            if (m_CountDownCoroutine != null)
                Ark.ArkUtility.StopAsyncByCoroutine(m_CountDownCoroutine);
            m_CountDownCoroutine = null;
        }

        public void ResetItem () {
            m_IconSprite.atlas = null;
            m_IconSprite.spriteName = string.Empty;
            m_IconSpriteLight.atlas = null;
            m_IconSpriteLight.spriteName = string.Empty;
            m_BoxCollider.enabled = false;
            m_ParticleSystem.gameObject.SetActive(false);
            // Stopping the coroutine ends text updates, which would otherwise read the item info
            // from the previous buff.
            StopCountDownCoroutine();
        }
        public void SetItem(string _itemID, double _expireTime)
        {
            var itemInfo = BagItemsManager.Instance.GetItemInfo(_itemID);
            if (itemInfo != null)
                SetItem(itemInfo, _expireTime);
            else
            {
                // An unknown ID gives an empty slot plus an error log, not an exception.
                ResetItem();
                Debug.LogError("Can not find Item ID : " + _itemID);
            }
        }
        public void SetItem(ItemInfoStatic _itemInfoStatic, double _expireTime)
        {
            m_ItemInfoStatic = _itemInfoStatic;

            m_BoxCollider.enabled = true;

            string _sTextureName = m_ItemInfoStatic.BuffTextureName;
            UIAtlas _Atlas = BundleCtrl.Instance.GetUIAtlas(_sTextureName);
            m_IconSprite.atlas = _Atlas;
            m_IconSprite.spriteName = m_ItemInfoStatic.BuffSpriteName;
            m_IconSpriteLight.atlas = _Atlas;
            m_IconSpriteLight.spriteName = m_ItemInfoStatic.BuffSpriteName;
            m_ParticleSystem.gameObject.SetActive(true);
            
            m_dExpiredTime = _expireTime;
            // The timer calls TimeUp at the target timestamp, and TimeUp clears the slot.
            m_CountDownTimer.SetTargetTimestamp(m_dExpiredTime, TimeUp);
            m_CountDownTimer.StartCounting();

            // A buff that is already expired is cleared right away and gets no update coroutine.
            if (m_CountDownTimer.getCountDownTime() <= 0)
            {
                ResetItem();
                return;
            }

            // Any earlier coroutine is stopped first, so reusing the slot never leaves two loops
            // writing the label.
            if (m_CountDownCoroutine != null)
                Ark.ArkUtility.StopAsyncByCoroutine(m_CountDownCoroutine);
            m_CountDownCoroutine = Ark.ArkUtility.StartAsyncAndReturn(UpdatePopUpInfoAndTime());
        }
        //pop up
        public void OnPress(bool _isPress)
        {
            // Press plays the pop-up tweens forward to open it; release plays them in reverse.
            if (_isPress)
            {
                m_tpInfo.PlayForward();
                m_tsInfo.PlayForward();
            }
            else
            {
                m_tpInfo.PlayReverse();
                m_tsInfo.PlayReverse();
            }
        }

        //-----------------------PUBLIC--------------------------------------
        public IEnumerator UpdatePopUpInfoAndTime()
        {
            bool _bIsSetLayout = false;
            
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                string[] _separators = new string[] { " - " };
                // Keeps the part of the title after the first " - ", so "A - B" gives "B". A title
                // without that separator makes index 1 out of range.
                string _sTitleWithoutLevel = string.Format("{0}", m_ItemInfoStatic.Title.Split(_separators, System.StringSplitOptions.None)[1]);

                float _fNextUpdateInterval = 0;

                string _sCountDownTime;
                // Under one day (86400 s) left, it shows the live timer label text. Otherwise it
                // shows the expiry date taken from Unix epoch seconds.
                if (m_CountDownTimer.getCountDownTime() < 60 * 60 * 24)
                {
                    _sCountDownTime = m_CountDownTimer.m_TimerLabel.text;
                }
                else
                {
                    System.DateTime _dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                    _dt = _dt.AddSeconds(m_dExpiredTime);
                    _sCountDownTime = _dt.ToString("MMM.dd, yyyy");
                    // With more than a day left, it sleeps until one day remains. For example,
                    // 90000 s left gives an extra 3600 s wait after the 0.5 s tick.
                    _fNextUpdateInterval = ((float)m_CountDownTimer.getCountDownTime() - 60*60*24);

                }

                // The second line holds the time inside an NGUI colour tag.
                m_InfoLabel.text = string.Format("{0}\n[00FF00FF]{1}", _sTitleWithoutLevel, _sCountDownTime);

                if (!_bIsSetLayout)
                {
                    // Waits one frame so the label's printedSize reflects the new text before the
                    // layout is sized. This happens only once per coroutine.
                    yield return new WaitForEndOfFrame();

                    SetUILayout();
                    _bIsSetLayout = true;
                }

                if (_fNextUpdateInterval > 0)
                    yield return new WaitForSeconds(_fNextUpdateInterval);
            }
            
        }
        private void TimeUp()
        {
            ResetItem();
        }

        private void SetUILayout() {
            SetContentLebelLayout();

            Vector2 _ContentScallV2 = new Vector2(m_InfoLabel.printedSize.x, m_InfoLabel.printedSize.y);

            SetBgWidget(_ContentScallV2);
            SetTweenPosition(_ContentScallV2);
        }

        private void SetContentLebelLayout()
        {
            // Labels wider than 450 are fixed at width 480 and grow downward with unlimited lines.
            if (m_InfoLabel.width > 450)
            {
                m_InfoLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
                m_InfoLabel.maxLineCount = 0;//set 0 if unlimited lines
                m_InfoLabel.width = 480;
            }
        }
        private void SetBgWidget(Vector2 _ContentScallV2)
        {
            // Adds 20 units of padding on each side, so a 300×60 text gets a 340×100 background.
            m_BackgroundSprite.width = (int)_ContentScallV2.x + 40;
            m_BackgroundSprite.height = (int)_ContentScallV2.y + 40;
        }
        private void SetTweenPosition(Vector2 _ContentScallV2)
        {
            // The pop-up slides up by 30 plus the text height, so taller text rises higher.
            m_tpInfo.to = new Vector3(0, 30 + _ContentScallV2.y, 0);
        }
    }

}
