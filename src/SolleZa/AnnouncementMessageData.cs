/*
 * Describes one announcement: its kind, button placement, picture and web URLs, button text, id,
 * and a picture texture fetched at runtime. StartDownloadPic starts the download coroutine once
 * through Ark.ArkUtility. On success the texture is stored in m_Pic and PicDownloadFinish fires.
 * Clean stops a running download and destroys the texture, so it belongs where the announcement is
 * discarded.
 */
using UnityEngine;
using System.Collections;

namespace SolleZa
{
    public class AnnouncementMessageData
    { 
        public enum AnnouncementType
        {
            NONE = 0,

            //====Activities====
            MACHINE,

            WEB,

            PRODUCT,

            //====HORIZONTAL PUSH=====
            SCRATCH_LOTTERY,

            HR_LOBBY,

            FISH_HUNTER_LOBBY,
            TOURNAMENT_LOBBY,

            GAME_CENTER_LOBBY,

            MYSTERY_STORE,
            PIGGY_BANK,

            DRAGON_BOAT,

            NOVICE_LOGIN_MISSION,

            NOVICE_LOGIN_MISSION_2,

            NOVICE_LEVEL_MISSION,

            FIFA_WORLD_CUP
        }

        public enum ButtonPosition
        {
            BOTTOM_RIGHT,
            BOTTOM_CENTER,
            BOTTON_LEFT
        }

        public AnnouncementType m_AnnounceType = AnnouncementType.NONE;
        public ButtonPosition m_BtnPos = ButtonPosition.BOTTOM_CENTER;
        public string m_sPicUrl = string.Empty;
        public string m_sWebUrl = string.Empty;
        public string m_sBtnMsg = string.Empty;
        public string m_iMachineName = string.Empty;
        public string m_sID = string.Empty;


        public Texture m_Pic = null;

        //for gui message download pic
        public System.Action PicDownloadFinish = null;
        Coroutine m_DownloadCor = null;

        public AnnouncementMessageData()
        {

        }

        public void StartDownloadPic()
        {
            // A stored handle means a download was already started, so repeated calls do nothing.
            // Only Clean clears the handle, so a finished download is never restarted either.
            if (m_DownloadCor != null)
            {
                return;
            }

            m_DownloadCor = Ark.ArkUtility.StartAsyncAndReturn(StartDownloadPicCor());
        }

        public void Clean()
        {
            if (m_DownloadCor != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(m_DownloadCor);
                m_DownloadCor = null;
            }

            if (m_Pic != null)
            {
                // The texture was created by the web request, so it is destroyed here explicitly;
                // m_Pic itself is not reset to null.
                GameObject.Destroy(m_Pic);
            }
        }

        public IEnumerator StartDownloadPicCor()
        {
            // An empty URL ends the coroutine with no request and no callback.
            if (!string.IsNullOrEmpty(m_sPicUrl))
            {
                var _req = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(m_sPicUrl);
                yield return _req.SendWebRequest();

                // On a request error the texture stays null and PicDownloadFinish is not called,
                // so listeners get no failure signal.
                if (!string.IsNullOrEmpty(_req.error))
                {                
                    //Error => Do Nothing
                    yield break;
                }
                else
                {
                    m_Pic = ((UnityEngine.Networking.DownloadHandlerTexture)_req.downloadHandler).texture;
                    if (this.PicDownloadFinish != null)
                    {
                        this.PicDownloadFinish();
                    }
                }
            }
        }
    }
}
