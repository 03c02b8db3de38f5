/*
 * Drives one table seat. Awake creates the player info panel and award display under their
 * anchors. SetPlayerInfo then stores the seated player's identity from server JSON, and emoji,
 * award and envelope effects are passed to child components but skipped while the seat is empty.
 * Clicking the player panel toggles an Animator-driven menu through the table controller, which
 * also installs a background click that closes all menus; the menu buttons open profile, coin or
 * gift popups built from the stored identity. Gifts wait in a priority queue and are shown one at
 * a time, each for its displaySec before ShowGift takes the next. Most members rely on the panels,
 * tween and queue that Awake creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity {
    public class Seat : MonoBehaviour {
        [SerializeField]
        private Side m_Side;

        [SerializeField]
        private PlayerInfo m_PlayerInfoPrefab;

        [SerializeField]
        private Transform m_PlayerInfoTransform;

        [SerializeField]
        private AwardShow m_AwardShowPrefab;

        [SerializeField]
        private Transform m_AwardShowTransform;

        [SerializeField]
        private GameObject m_MenuGO;

        [SerializeField]
        private Emoji m_Emoji;

        [SerializeField]
        private RedEnvelopeManager m_RedEnvelope;
        [SerializeField]
        private UIButton m_SendGiftBtn;

        /// <summary>
        /// Set through SetTableController, which ignores null. ClickPlayerInfoAndShowMenu and
        /// ClickSendGiftBtn use it without a check, so it must be set before the menu is clicked.
        /// </summary>
        private TableController m_TableController;
        private PlayerInfo m_PlayerInfo;
        private AwardShow m_AwardShow;
        private TweenPosition m_TweenPos;
        private CountDownTimer m_GiftCDTimer;

        /// <summary>
        /// True until the menu first opens, when the Animator also receives the FirstOpen trigger.
        /// </summary>
        private bool m_bIsFirstOpen;
        private bool m_bIsMenuOpen;
        /// <summary>
        /// True from Awake until SetPlayerInfo receives data or SetPlayerEmpty(false) is called.
        /// While it is true, the display methods return early.
        /// </summary>
        private bool m_bIsEmpty;
        private bool m_bIsSelf;
        private string m_sUserID = string.Empty;
        private string m_sNickname = string.Empty;
        private string m_sThirdPartyID = string.Empty; //First being fb id
        private string m_sThirdPartyType = string.Empty; // Channel being facebook
        private string m_sThirdPartyPicUrl = string.Empty; // FB pic url
        private string m_sCountry = string.Empty;
        /// <summary>
        /// Pending gifts. ShowGift takes them one at a time, and SetPlayerEmpty clears them.
        /// </summary>
        private GiftPriorityQueue m_GiftPQ;
        /// <summary>
        /// Timer that shows the next gift once the current gift's displaySec has passed.
        /// </summary>
        private Coroutine m_giftCoroutine;

        public Side Side {
            get {
                return m_Side;
            }

            set {
                m_Side = value;
            }
        }

        /// <summary>
        /// Flipped after each SlideInOrOut_Test call so the test alternates between sliding in and
        /// sliding out.
        /// </summary>
        private bool _bIsSlideIn = true;

        #region TEST
        /// <summary>
        /// Test hooks read their arguments from JSON and forward them to the real members. This one
        /// keeps the current self flag.
        /// </summary>
        public void SetPlayerInfo_Test(JSON _data) {
            SetPlayerInfo(_data, m_bIsSelf);
        }

        public void ShowAwardPerform_Test(JSON _data) {
            int _iAwardTypeID = _data.ToInt("award_type");
            ShowAwardPerform(_iAwardTypeID);
        }

        public void ShowEmoji_Test(JSON _data) {
            int _emojiIdx = _data.ToInt("emoji_type");
            ShowEmoji(_emojiIdx);
        }

        public void ShowRedEnvelope_Test(JSON _data) {
            ShowRedEnvelope();
        }

        public void SlideInOrOut_Test(JSON _data) {
            SlideInOrOut(_bIsSlideIn);
            _bIsSlideIn = !_bIsSlideIn;
        }
        #endregion

        #region Interface
        /// <summary>
        /// Awake this instance.
        ///
        /// Series shortcut to initialize
        /// </summary>
        public void Awake() {
            // Setting parent keeps the world transform, so local position and scale are reset
            // afterwards to place each instance exactly on its anchor.
            GameObject _infoForm = GameObject.Instantiate(m_PlayerInfoPrefab.gameObject);

            _infoForm.transform.parent = m_PlayerInfoTransform;
            _infoForm.transform.localPosition = Vector3.zero;
            _infoForm.transform.localScale = Vector3.one;
            m_PlayerInfo = _infoForm.GetComponent<PlayerInfo>();

            GameObject _awardForm = GameObject.Instantiate(m_AwardShowPrefab.gameObject);
            _awardForm.transform.parent = m_AwardShowTransform;
            _awardForm.transform.localPosition = Vector3.zero;
            _awardForm.transform.localScale = Vector3.one;
            m_AwardShow = _awardForm.GetComponent<AwardShow>();
            m_bIsMenuOpen = false;
            m_bIsFirstOpen = true;
            m_bIsEmpty = true;
            // Requires a TweenPosition on this object, which InitializeSlideInOutAnimation and
            // SlideInOrOut use without a check.
            m_TweenPos = GetComponent<TweenPosition>();
            m_GiftPQ = new GiftPriorityQueue();
        }

        /// <summary>
        /// The current local position becomes the slide target, so this must run while the seat is
        /// at its resting place. A left seat at (-300,0,0) starts at (-500,0,0) and slides to
        /// (-300,0,0); a top seat starts 200 units higher.
        /// </summary>
        public void InitializeSlideInOutAnimation() {
            Vector3 _fromPos;

            switch (m_Side) {
                case Side.LEFT: {
                        _fromPos = transform.localPosition - new Vector3(200, 0, 0);

                    }
                    break;

                case Side.RIGHT: {

                        _fromPos = transform.localPosition + new Vector3(200, 0, 0);
                    }
                    break;

                case Side.TOP: {
                        _fromPos = transform.localPosition + new Vector3(0, 200, 0);
                    }
                    break;

                case Side.BOTTOM: {
                        _fromPos = transform.localPosition + new Vector3(200, 0, 0);
                    }
                    break;
                default: {
                        _fromPos = transform.localPosition;
                    }
                    break;
            }
            m_TweenPos.from = _fromPos;
            m_TweenPos.to = transform.localPosition;
            // Rewinds the tween, and the next line moves the seat to the from position so it stays
            // off its place until SlideInOrOut(true).
            m_TweenPos.ResetToBeginning(false);

            transform.localPosition = _fromPos;
        }

        /// <summary>
        /// Forward moves the seat from the offset position to its place; reverse moves it back out.
        /// </summary>
        public void SlideInOrOut(bool _isSlideIn) {
            if (_isSlideIn) {
                m_TweenPos.PlayForward();
            } else {
                m_TweenPos.PlayReverse();
            }
        }

        public void SetTableController(TableController _ctrl) {
            if (_ctrl != null) {
                m_TableController = _ctrl;
            }
        }

        /// <summary>
        /// A null _data still updates the self flag, the emoji binding and the self collider,
        /// without changing the stored identity or the empty flag. The key pic_url is optional and
        /// is read only when present.
        /// </summary>
        public void SetPlayerInfo(JSON _data, bool _isSelf = false) {
            if (_data != null) {
                // Re-enables the panel collider, which ClickPlayerInfoAndShowMenu turns off while
                // the menu is open.
                m_PlayerInfoTransform.GetComponent<BoxCollider>().enabled = true;
                m_sUserID = _data.ToString("user_id");
                m_sNickname = _data.ToString("nickname");
                m_sThirdPartyID = _data.ToJSON("third_party_info").ToString("id"); // FB id
                m_sThirdPartyType = _data.ToJSON("third_party_info").ToString("type"); // Channel is FB
                if (_data.ToJSON("third_party_info").fields.ContainsKey("pic_url")) {
                    m_sThirdPartyPicUrl = _data.ToJSON("third_party_info").ToString("pic_url");
                }
                m_sCountry = _data.ToString("custom_country");
                m_PlayerInfo.SetData(_data, _isSelf);
                m_bIsEmpty = false;
            }
            m_bIsSelf = _isSelf;
            m_Emoji.SetSeatController(this, m_bIsSelf);
            // For the local player, the click area is set to a fixed 80 by 80 box.
            if (m_bIsSelf) {
                BoxCollider _targetCollider = m_PlayerInfoTransform.GetComponent<BoxCollider>();
                _targetCollider.center = new Vector3(-3, 10, 0);
                _targetCollider.size = new Vector3(80, 80, 0);
            }
        }

        /// <summary>
        /// Stops the gift timer and empties the queue, so gifts queued for the previous occupant
        /// are not shown later.
        /// </summary>
        public void SetPlayerEmpty(bool _isEmpty) {
            m_PlayerInfo.SetEmpty(_isEmpty);
            m_bIsEmpty = _isEmpty;
            //Reset
            if (m_giftCoroutine != null) {
                StopCoroutine(m_giftCoroutine);
            }
            m_GiftPQ.Clear();
        }

        /// <summary>
        /// Maps award ids 1 to 4 to award types. Any other id shows nothing.
        /// </summary>
        public void ShowAwardPerform(int _awardTypeID) {
            switch (_awardTypeID) {
                case 1: {
                        ShowAwardPerform(AwardType.BIG_WIN);
                    }
                    break;
                case 2: {
                        ShowAwardPerform(AwardType.MEGA_WIN);
                    }
                    break;
                case 3: {
                        ShowAwardPerform(AwardType.SUPER_WIN);
                    }
                    break;
                case 4: {
                        ShowAwardPerform(AwardType.FREE_GAME);
                    }
                    break;

            }
        }

        public void ShowAwardPerform(AwardType _awardType) {
            if (m_bIsEmpty) {
                return;
            }

            m_AwardShow.SetAwardAndPerform(_awardType);
        }

        public void ShowEmoji(int _emojiIdx) {
            if (m_bIsEmpty) {
                return;
            }

            InGameRoomSystem.Instance.PlaySound("EmojiPopUp");

            m_Emoji.Show(_emojiIdx, m_Side);
        }

        public void ShowRedEnvelope() {
            if (m_bIsEmpty) {
                return;
            }

            InGameRoomSystem.Instance.PlaySound("ShareRedEnvelope");

            // Passes the seat side so the icon is placed and mirrored for this seat, and the user
            // id that is reported when the icon is clicked.
            m_RedEnvelope.Show(m_Side, m_sUserID);
        }

        /// <summary>
        /// Returns Vector3.zero for an empty seat instead of the icon's world position.
        /// </summary>
        public Vector3 GetRedEnvelopePos() {
            if (m_bIsEmpty) {
                return Vector3.zero;
            }

            return m_RedEnvelope.transform.position;
        }

        public void ShowFreeCoin(double dValue) {
            // Returns early only when the seat is empty and the value is not positive. A positive
            // value still shows on an empty seat, and zero still shows on an occupied one.
            if (m_bIsEmpty && dValue <= 0) {
                return;
            }
            m_RedEnvelope.ShowFreeCoin(dValue);
        }

        public void ClickPlayerInfoAndShowMenu() {
            if (m_bIsEmpty) { return; }

            // On the local player's own panel, the click opens that player's profile using
            // UserData's m_sArkID instead of opening the menu.
            if (m_bIsSelf) {
                FriendData _friendData = new FriendData();
                _friendData.m_sFriendCode = UserData.Instance.m_sArkID;
                PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _friendData);
                return;
            }


            m_TableController.CloseAllMenu();
            // The panel collider stays off while the menu is open; CloseMenu turns it back on.
            m_PlayerInfoTransform.GetComponent<BoxCollider>().enabled = false;

            // The Animator reads Side to choose this seat's layout and isOpen to open or close the
            // menu.
            m_bIsMenuOpen = !m_bIsMenuOpen;
            Animator _ani = m_MenuGO.GetComponent<Animator>();
            _ani.SetInteger("Side", (int)this.Side);
            if (m_bIsFirstOpen) {
                m_bIsFirstOpen = false;
                _ani.SetTrigger("FirstOpen");
                _ani.SetBool("isOpen", m_bIsMenuOpen);
            } else {
                _ani.SetBool("isOpen", m_bIsMenuOpen);
            }
            // Registers CloseAllMenu as the background click handler, so tapping outside the menu
            // closes it.
            m_TableController.SetBGBlock(new TableController.OnClickBackgroundEvent(this.m_TableController.CloseAllMenu));

            // The gift button is enabled only when the table controller has gift info, which
            // ClickSendGiftBtn reads.
            if (m_TableController.GetGiftJsonInfo() == null) {
                SetGiftBtn(false);
            } else {
                SetGiftBtn(true);
            }
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.INGAME_COMMUNITY_CLICK_TABLE_USER);
        }

        public void CloseMenu() {
            if (m_bIsMenuOpen) {
                m_bIsMenuOpen = false;
                Animator _ani = m_MenuGO.GetComponent<Animator>();
                _ani.SetInteger("Side", (int)this.Side);
                _ani.SetBool("isOpen", m_bIsMenuOpen);
                m_PlayerInfoTransform.GetComponent<BoxCollider>().enabled = true;
            }
        }

        public void SetGiftInPriorityQueue(GiftData _targetGift) {
            m_GiftPQ.Add(_targetGift);
        }

        /// <summary>
        /// Takes the next gift from the queue; an empty queue hides the gift on the panel.
        /// _isChangeEffect goes to the panel, and the timer-driven call uses the default of true.
        /// </summary>
        public void ShowGift(bool _isChangeEffect = true) {
            GiftData _nextGift = m_GiftPQ.Dequeue();
            if (_nextGift == null) {
                //HIDE THE GIFT OF THE PLAYER INFO
                m_PlayerInfo.SetGiftDisable();
                return;
            }

            m_PlayerInfo.SetGift(_nextGift.id, _isChangeEffect);

            //Stop current coroutine and wait for next gift
            if (m_giftCoroutine != null) {
                StopCoroutine(m_giftCoroutine);
            }
            m_giftCoroutine = StartCoroutine(RefreshGift(_nextGift.displaySec));
        }

        /// <summary>
        /// Waits displaySec and then calls ShowGift again, chaining until the queue is empty. Gifts
        /// of 5 and 3 seconds show for 5 and then 3 seconds, after which the gift is hidden.
        /// </summary>
        IEnumerator RefreshGift(float _refreshTime) {
            Debug.Log("[GiftPriorityQueue] Next Refresh Time : " + _refreshTime);
            yield return new WaitForSeconds(_refreshTime);
            ShowGift();
        }

        public Vector3 GetGiftWorldPosition() {
            return m_PlayerInfo.GetGiftWorldPosition();
        }

        /// <summary>
        /// Toggles only the UIButton component, not its GameObject, so the button stays visible.
        /// </summary>
        public void SetGiftBtn(bool _isActive) {
            m_SendGiftBtn.enabled = _isActive;
        }

        public void ClickSendCoinBtn() {
            //Buy VIP Window
            if (UserData.Instance.m_iVIPLv <= 1) {
                JSON _tmp = new JSON();
                _tmp.fields.Add("isfrombuywindow", false);
                PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, _tmp, true, false, false);
            }
            //Regular friend window
            else {
                JSON _tmpData = new JSON();
                _tmpData["FriendCode"] = m_sUserID;
                _tmpData["NickName"] = m_sNickname;
                _tmpData["ThirdPartyID"] = m_sThirdPartyID;
                _tmpData["ThirdPartyType"] = m_sThirdPartyType;
                _tmpData["ThirdPartyPicUrl"] = m_sThirdPartyPicUrl;
                _tmpData["Country"] = m_sCountry;
                PopUpMessageCtrl.ShowGiftBoxMessage(PopUpMessageCtrl.SocialPanelMessageType.GIFT_OPTIONS_MESSAGE, _tmpData);
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.INGAME_COMMUNITY_CLICK_UI_SEND_COIN);
            }
        }

        public void ClickSendGiftBtn() {
            // Writes this seat's user id and every seated user's id into the table's gift info
            // before opening the gift window, then closes this menu.
            List<string> _SeatsUserID = m_TableController.GetAllUserID();
            JSON _data = m_TableController.GetGiftJsonInfo();
            _data["user_id"] = m_sUserID;
            _data["all_user_id"] = _SeatsUserID.ToArray();

            GameObject pPopUpMessage = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.JALRINEX_GIFT_WINDOW, _data, true, true, false);
            CloseMenu();
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.INGAME_COMMUNITY_CLICK_UI_SEND_GIFT);
        }

        public void ClickProfileBtn() {
            FriendData _friendData = new FriendData();
            _friendData.m_sFriendCode = m_sUserID;
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _friendData);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.INGAME_COMMUNITY_CLICK_UI_PROFILE);
        }

        /// <summary>
        /// Does nothing when the panel anchor is unassigned.
        /// </summary>
        public void ControlCollider(bool bActive) {
            if (m_PlayerInfoTransform != null) {
                m_PlayerInfoTransform.GetComponent<BoxCollider>().enabled = bActive;
            }
        }
        #endregion
    } // end class Seat
} // end namespace
