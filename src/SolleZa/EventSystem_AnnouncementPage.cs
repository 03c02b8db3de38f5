/*
 * Shows one announcement page: the picture, the action button's text, its visibility and its
 * position. The window keeps two of these pages and slides them past each other, calling
 * CleanTexture on the incoming page before SetPageUI, and later SetTextureAndSmoothIn when a
 * picture finishes downloading after the page was shown.
 */
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_AnnouncementPage : MonoBehaviour
    {
        public UITexture m_UITexture;
        public Transform m_ButtonTf;
        public UILabel m_ButtonLabel;
        public TweenAlpha m_TextureTA;
        /// <summary>
        /// Button anchor points at x = -190, 0 and 190, all at the same height of -140.
        /// </summary>
        private readonly Vector3 m_LeftPos = new Vector3(-190, -140, 0);
        private readonly Vector3 m_CenterPos = new Vector3(0, -140, 0);
        private readonly Vector3 m_RightPos = new Vector3(190, -140, 0);

        public void SetPageUI(AnnouncementMessageData _Data)
        {
            // Without a downloaded picture the texture is made fully transparent instead of being
            // cleared, so the page stays blank until SetTextureAndSmoothIn supplies one.
            if (_Data.m_Pic != null)
            {
                m_UITexture.mainTexture = _Data.m_Pic;
                m_UITexture.alpha = 1f;
            }
            else
            {
                m_UITexture.alpha = 0f;
            }

            m_ButtonLabel.text = _Data.m_sBtnMsg;

            // Re-enables the button that CleanTexture hid, but only when GetBtnActive allows it.
            m_ButtonTf.gameObject.SetActive(GetBtnActive(_Data.m_AnnounceType));

            switch (_Data.m_BtnPos)
            {
                case AnnouncementMessageData.ButtonPosition.BOTTON_LEFT:
                    m_ButtonTf.localPosition = m_LeftPos;
                    break;

                case AnnouncementMessageData.ButtonPosition.BOTTOM_CENTER:
                    m_ButtonTf.localPosition = m_CenterPos;
                    break;

                case AnnouncementMessageData.ButtonPosition.BOTTOM_RIGHT:
                    m_ButtonTf.localPosition = m_RightPos;
                    break;

                // An unrecognised position leaves the button where it was.
                default:
                    break;

            }


        }

        public void SetTexture(Texture _Texture)
        {
            m_UITexture.mainTexture = _Texture;
        }

        public void SetTextureAndSmoothIn(Texture _Texture)
        {

            m_UITexture.mainTexture = _Texture;
            // Plays the texture's alpha tween forward so a late picture fades in instead of
            // popping.
            m_TextureTA.PlayForward();
        }
        public void CleanTexture()
        {
            m_UITexture.mainTexture = null;
            m_ButtonTf.gameObject.SetActive(false);
        }

        /// <summary>
        /// True only for an announcement with an action type while the current scene is the lobby;
        /// in any other scene, or for NONE, the button stays hidden.
        /// </summary>
        private bool GetBtnActive(AnnouncementMessageData.AnnouncementType _Type)
        {
            bool isActive = false;
            if (_Type == AnnouncementMessageData.AnnouncementType.NONE)
            {
                return false;
            }

            if (LoadSceneManager.Instance.NowState != SceneState.Lobby)
            {
                isActive = false;
            }
            else
            {
                isActive = true;
            }

            return isActive;
        }
    }
}
