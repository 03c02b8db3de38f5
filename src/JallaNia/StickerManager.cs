/*
 * Drives one seat's sticker UI: the menu of sticker buttons, the board that shows the last sticker
 * sent from this seat, and, for the local player, a cooldown on the sticker button. Start
 * subscribes to StickerSystem's events and to left mouse clicks, and OnDestroy removes those
 * subscriptions. SetPlayerSticker fills the buttons from the server's pack counts and StickerBtn
 * sends the chosen sticker. ShowSticker answers the server's broadcast by popping up the board and
 * starting ColdDownTime, which ends the cooldown and hides the board again.
 */
using ValriZo;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class StickerManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Menu;
        public bool IsShowStickerMenu;
        [SerializeField]
        GameObject[] stickerList;
        [SerializeField]
        GameObject m_stircker;
        [SerializeField]
        GameObject m_stirckerBoard;
        [SerializeField]
        SpritesBundle m_SpritesBundle;
        //固定時間
        public float m_fShowStickerTime = 2f;
        /// <summary>
        /// Refreshed from m_PlayerUICtrl before each seat check.
        /// </summary>
        public int seat = -1;
        [SerializeField]
        private PlayerUICtrl m_PlayerUICtrl;
        public float ShowStickerTime = 0.5f;
        [SerializeField]
        private Image m_StickerBtnImg;
        [SerializeField]
        private Image m_StickerCDImg;

        private Coroutine _ShowStickerTime;

        private Tween _TempTween;

        // Start is called before the first frame update
        void Start()
        {
            GameClient.Instance.getStickerSystem().Event_SetPlayerSticker += SetPlayerSticker;
            GameClient.Instance.getStickerSystem().Event_ShowSticker += ShowSticker;
            InputController.Instance.MouseLeftBtnDown += OnMouseDown;
        }

        public void SetPlayerSticker(JSON data)
        {
            seat = m_PlayerUICtrl.m_SeatID;
            // Only the local player's panel gets its sticker buttons filled; other seats keep
            // theirs as they are.
            if (seat != GameClient.Instance.getGameSystem().getMainPlayerSeat())
                return;

            JSON EmojiJSON = data.ToJSON("emojis");

            List<string> StickerPackList = new List<string>();
            int slot = 0;
            foreach (var Pack in EmojiJSON.fields.Keys)
            {
                var range = EmojiJSON.ToInt(Pack.ToString());

                // Each pack writes after the slots of the packs before it, and the total count
                // must not be more than stickerList.Length. Names are pack plus "_00" plus
                // index, which gives the right name only for indexes 0 to 9.
                for (int i = 0; i < range; i++)
                {
                    string Emoji = Pack.ToString() + "_00" + i;
                    stickerList[slot++].GetComponent<Image>().sprite = m_SpritesBundle.SpriteDic[Emoji];
                }
            }
        }
        public void ClickStickerMenuBtn()
        {
            // The flag flips only when the 0.3-second tween finishes, so a second click during the
            // opening tween starts another opening tween.
            if (!IsShowStickerMenu)
            {
                var Tween = DOTween.To(() => m_Menu.transform.localScale, x => m_Menu.transform.localScale = x, new Vector3(1, 1, 1) * 1f, 0.3f)
                    .SetEase(Ease.OutQuart)
                    .OnComplete(() =>
                    {
                        IsShowStickerMenu = true;
                    });
            }
            else
            {
                CloseStickerMenuBtn();
            }
        }
        public void CloseStickerMenuBtn()
        {
            var Tween = DOTween.To(() => m_Menu.transform.localScale, x => m_Menu.transform.localScale = x, new Vector3(0, 0, 0) * 1f, 0.3f)
                    .SetEase(Ease.OutQuart)
                    .OnComplete(() =>
                    {
                        IsShowStickerMenu = false;
                    });
        }

        public void StickerBtn(GameObject sticker)
        {
            // The sprite name carries the pack and the id, split on '_': a sprite named "cat_003"
            // sends pack "cat" and id "003", so pack names must not contain '_'.
            string Emoji = sticker.GetComponent<Image>().sprite.name;
            string[] Split = Emoji.Split('_');
            string Pack = Split[0];
            string Id = Split[1];
            GameClient.Instance.getStickerSystem().SendSticker(Pack, Id);

            // The menu closes at once, without the tween.
            m_Menu.transform.localScale = Vector3.zero;
            IsShowStickerMenu = false;
        }


        void ShowSticker(JSON data)
        {
            int Seat = data.ToInt("seat");
            seat = m_PlayerUICtrl.m_SeatID;
            // Every seat's panel receives each broadcast and shows it only when the seat is its
            // own.
            if (seat != Seat)
                return;

            // A new sticker cancels the running cooldown and pop-up tween of the previous one, so
            // the board and the timer restart.
            if (_ShowStickerTime != null)
            {
                StopCoroutine(_ShowStickerTime);
            }
            DOTween.Kill(_TempTween);

            m_stirckerBoard.transform.localScale = Vector3.zero;
            // The server's cooldown in seconds, read as an int, replaces the Inspector value.
            m_fShowStickerTime = data.ToInt("cd");
            string Emoji = data.ToString("pack") + "_" + data.ToString("id");
            m_stircker.GetComponent<Image>().sprite = m_SpritesBundle.SpriteDic[Emoji];

            _TempTween = DOTween.To(() => m_stirckerBoard.transform.localScale, x => m_stirckerBoard.transform.localScale = x, new Vector3(1, 1, 1) * 1f, ShowStickerTime)
                  .SetEase(Ease.OutQuart);

            _ShowStickerTime = StartCoroutine(ColdDownTime(m_fShowStickerTime, Seat));

            if (seat == GameClient.Instance.getGameSystem().getMainPlayerSeat())
            {
                m_StickerBtnImg.gameObject.GetComponent<Button>().enabled = false;
                m_StickerCDImg.gameObject.SetActive(true);
            }
        }
        IEnumerator ColdDownTime(float _Time, int _seat)
        {
            float timePassed = 0.0f;

            float fCoolDownStartTime = Time.timeSinceLevelLoad;

            if (GameClient.Instance.getGameSystem().getMainPlayerSeat() == _seat)
            {
                // The fill drains from 1 to 0 by time elapsed since level load: with _Time 4, one
                // second in gives 0.75. A _Time of 0 skips the loop and its division.
                while (timePassed < _Time)
                {
                    yield return new WaitForEndOfFrame();
                    timePassed = Time.timeSinceLevelLoad - fCoolDownStartTime;
                    m_StickerCDImg.fillAmount = 1 - timePassed / (_Time);
                }
                m_StickerBtnImg.gameObject.GetComponent<Button>().enabled = true;
                m_StickerCDImg.gameObject.SetActive(false);
                m_StickerCDImg.fillAmount = 1.0f;
                // The board stays up 10 seconds from the start in all, so a 4-second cooldown
                // waits 6 more seconds here.
                yield return new WaitForSeconds(10 - _Time);
                m_stirckerBoard.transform.localScale = Vector3.zero;
            }
            else
            {
                // Other seats have no cooldown to show, so their board simply hides after 10
                // seconds.
                yield return new WaitForSeconds(10);
                m_stirckerBoard.transform.localScale = Vector3.zero;
            }
        }
        /// <summary>
        /// Puts the panel back to its idle state: board and menu hidden, button enabled, cooldown
        /// image off and full.
        /// </summary>
        public void LeaveEvent()
        {
            m_stirckerBoard.transform.localScale = Vector3.zero;
            m_Menu.transform.localScale = Vector3.zero;
            if (m_StickerBtnImg != null)
                m_StickerBtnImg.gameObject.GetComponent<Button>().enabled = true;
            if (m_StickerCDImg != null)
            {
                m_StickerCDImg.gameObject.SetActive(false);
                m_StickerCDImg.fillAmount = 1.0f;
            }
        }
        private void OnDestroy()
        {
            if (InputController.Instance != null)
            {
                InputController.Instance.MouseLeftBtnDown -= OnMouseDown;
            }

            if (GameClient.Instance.getStickerSystem() != null)
            {
                GameClient.Instance.getStickerSystem().Event_SetPlayerSticker -= SetPlayerSticker;
            }

            if (GameClient.Instance.getStickerSystem() != null)
            {
                GameClient.Instance.getStickerSystem().Event_ShowSticker -= ShowSticker;
            }
            m_SpritesBundle = null;
        }
        void OnMouseDown()
        {
            // Any left click while the menu is open closes it instantly.
            if (IsShowStickerMenu)
            {
                m_Menu.transform.localScale = Vector3.zero;
                IsShowStickerMenu = false;
            }
        }
    }
}
