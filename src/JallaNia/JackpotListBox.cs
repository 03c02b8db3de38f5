/*
 * Fills one jackpot winner row from a JackpotInfo and opens the player info popup beside the row
 * when it is clicked. Set must run before OnClickBox, because it stores the PlayerInfo whose id
 * the click uses.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using ValriZo;

namespace JallaNia
{
    public class JackpotListBox : MonoBehaviour
    {
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_AwardText;
        [SerializeField]
        private Image m_HeadImage;
        [SerializeField]
        private Image m_Flag;
        [SerializeField]
        private Image m_Vip;

        [NonSerialized]
        public ValriZo.Player PlayerInfo;

        public void Set(JackpotInfo Info)
        {
            // Falls back to the user id when no name is given; the award is formatted with group
            // separators and no decimals, e.g. 1234567 shows as "1,234,567" in a culture that uses
            // commas.
            m_NameText.text = string.IsNullOrEmpty(Info.Name) ? Info.UserID : Info.Name;
            m_AwardText.text = Info.Award.ToString("N0");

            if (m_Flag != null)
            {
                // An empty country id hides the flag object instead of changing its sprite.
                if (Info.CountryID != string.Empty)
                {
                    m_Flag.sprite = LanguageManager.Instance.GetFlagStrite(Info.CountryID);
                }
                else
                {
                    m_Flag.gameObject.SetActive(false);
                }
            }

            //設定頭像
            if (!string.IsNullOrEmpty(Info.Twitter))
            {
                // The avatar source is picked in order: Twitter, then WeChat, then the Facebook
                // id, and the first non-empty one is used.
                PlayerUIManager.Instance.GetTwitterPhoto(Info.Twitter, (Sp, fbid) =>
                {
                    m_HeadImage.sprite = Sp;
                });
            }
            else if (!string.IsNullOrEmpty(Info.WeChat) && Info.WeChat != "/0")
            {
                // A WeChat value of exactly "/0" skips this branch; otherwise each "/0" becomes
                // "/132" before the url goes to the same photo loader as Twitter.
                string url = Info.WeChat.Replace("/0", "/132");
                PlayerUIManager.Instance.GetTwitterPhoto(url, (Sp, fbid) =>
                {
                    m_HeadImage.sprite = Sp;
                });
            }
            else
            {
                PlayerUIManager.Instance.GetFBSprite(Info.FBID, (Sp, fbid) =>
                {
                    // The texture of the image's current sprite is destroyed before the new
                    // sprite is set, unless it is the shared default picture.
                    if (m_HeadImage.sprite != null && m_HeadImage.sprite != Sp && m_HeadImage.sprite != PlayerUIManager.Instance.m_defaultPic)
                    {
                        GameObject.DestroyImmediate(m_HeadImage.sprite.texture);
                    }
                    m_HeadImage.sprite = Sp;
                });
            }

            if (m_Vip != null)
            {
                m_Vip.sprite = PlayerUIManager.Instance.GetVIPSprite(Info.VIPLv);
                m_Vip.SetNativeSize();
            }

            PlayerInfo = Info.ToPlayer();
        }

        public void OnClickBox()
        {
            var Instance = PlayerUIManager.Instance;
            if (Instance!=null)
            {
                RectTransform rt = this.GetComponent<RectTransform>();
                Vector3 UIPos = this.transform.position;
                Vector2 UISize = Instance.GetPlayerInfoSize();
                // Places the popup to the right of the row: x moves by half the row width plus
                // half the popup width, and y by half the height difference, both scaled by the
                // canvas root; e.g. a 400x100 row, a 300x500 popup and scale 1 give x +350 and y
                // -200.
                UIPos.x += (rt.sizeDelta.x + UISize.x) / 2* PlayerUIManager.Instance.m_CanvasRoot.localScale.x;
                UIPos.y += (rt.sizeDelta.y - UISize.y) / 2 * PlayerUIManager.Instance.m_CanvasRoot.localScale.y;
                // The popup, parented under the jackpot panel, opens only when
                // CheckPlayerInfoOpened returns true for this id and position.
                if (Instance.CheckPlayerInfoOpened(PlayerInfo.id, UIPos))
                {
                    Instance.OpenPlayerInfo(PlayerInfo.id, UIPos, PlayerUIManager.Instance.m_JackPotPanel.transform);                  
                }
            }
        }
    }
}
