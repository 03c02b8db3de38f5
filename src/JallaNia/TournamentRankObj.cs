/*
 * Shows one player's tournament ranking row (photo, flag, name, score and rank) in one of two
 * layouts. The public SetRankData either fills the row at once or plays a flip. In the flip the
 * row turns edge-on, the private overload refills it at that hidden midpoint, and the row turns
 * back. Through isReady and m_AnimSeq, a new call made during a flip cancels it and refills the
 * row without animation. The stored player data and the ready flag later let OpenProfile place a
 * profile panel beside the photo.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValriZo;

namespace JallaNia
{
    public class TournamentRankObj : MonoBehaviour
    {

        #region -  SerializeField  -

        [SerializeField]
        private Image m_BackgroundImg;
        [SerializeField]
        private Image m_PhotoImg;
        [SerializeField]
        private Image m_FlagImg;
        [SerializeField]
        private Image m_VIPImage;
        [SerializeField]
        private Text m_NameTxt;
        [SerializeField]
        private Text m_CurrentRankTxt;
        [SerializeField]
        private Text m_ScoreTxt;
        [SerializeField]
        private Sprite[] m_PlayerDataVipSprites;
        [SerializeField]
        private Image m_TopCupImg;
        #endregion
        /// <summary>
        /// This is the parent passed to OpenProfile; until SetTournamentObj supplies it, clicks
        /// open nothing.
        /// </summary>
        private GameObject m_TournamentObj;
        private Player player = new Player();
        /// <summary>
        /// Holds the id currently displayed; the photo is refetched only when the incoming id
        /// differs from it or it is still 0.
        /// </summary>
        private int m_currentID = 0 ;
        /// <summary>
        /// False until the private SetRankData finishes, and reset at the start of each public
        /// call, so the very first call never animates.
        /// </summary>
        private bool isReady = false;
        private Sprite defaultImg;
        private Sequence m_AnimSeq = null;

        public void SetRankData(TournamentPlayerData data, Sprite BgImg, bool IsAnim, bool m_IsShowCurrent, float DelayTime = 0f) {

            // Not ready means no fill has completed yet or a flip is still running. The sequence
            // is stopped, the rotation restored and the new data applied immediately.
            if (!isReady) {
                m_AnimSeq.Kill(false);
                this.transform.localRotation = Quaternion.identity;
                IsAnim = false;

            }
            isReady = false;

            if (IsAnim) {

                m_AnimSeq = DOTween.Sequence();

                m_AnimSeq.AppendInterval(DelayTime);
                // Rotating 90 degrees on X turns the row edge-on, so the data swap in the next
                // callback is not seen.
                m_AnimSeq.Append(this.transform.DOLocalRotate(new Vector3(90, 0, 0), 0.3f));
                m_AnimSeq.AppendCallback(() => {

                    SetRankData(data, BgImg, m_IsShowCurrent);
                    });
                m_AnimSeq.Append(this.transform.DOLocalRotate(new Vector3(0,0,0), 0.3f));
                m_AnimSeq.AppendCallback(OnAnimEnd);
            }
            else {

                SetRankData(data, BgImg,m_IsShowCurrent);
            }
        }

        private void SetRankData(TournamentPlayerData data, Sprite BgImg, bool m_IsShowCurrent)
        {
           
            SetBackground(BgImg);

            //Set FB picture
            int id = 0;
            // A non-numeric id parses to 0, which always forces the photo to reload.
            int.TryParse(data.id, out id);
            if (m_currentID == 0 || m_currentID !=  id) {
                // The default picture stays visible until the asynchronous fetch calls SetFBPhoto.
                m_PhotoImg.sprite = PlayerUIManager.Instance.m_defaultPic;
                PlayerUIManager.Instance.GetFBSprite(data.FBID, SetFBPhoto);
            }

            m_NameTxt.text = data.nickname;
            m_FlagImg.sprite = LanguageManager.Instance.GetFlagStrite(data.country);
            m_FlagImg.color = new Color(1, 1, 1, 1);

            //Set LabelName color
            if (data.id == GameClient.Instance.getGameSystem().getMainPlayer().id.ToString())
            {
                m_ScoreTxt.color = new Color(1, 1, 0, 1);
            }
            else
            {
                m_ScoreTxt.color = new Color(0, 1, 1, 1);
            }

            // Scores of one billion or more are shown in millions, and scores from one million in
            // thousands. For example, 2,500,000,000 becomes "2,500M" and 5,000,000 becomes
            // "5,000K". Zero or negative scores show the question-mark placeholder.
            if (data.Score >= 1000000000)
            {
                m_ScoreTxt.text = (data.Score / 1000000).ToString("##,###") + "M";
            }
            else if (data.Score >= 1000000)
            {
                m_ScoreTxt.text = (data.Score / 1000).ToString("##,###") + "K";
            }
            else if (data.Score > 0)
            {
                m_ScoreTxt.text = data.Score.ToString("##,###");
            }
            else
            {

                m_ScoreTxt.text = "?????????";
            }

            if (m_CurrentRankTxt != null && data.Rank > 0)
                m_CurrentRankTxt.text = "" + data.Rank.ToString();

            player.id = id;
            m_currentID = id;
            player.FBID = data.FBID;
            player.name = data.nickname;
            player.country = data.country;

            isReady = true;
            // The current-player layout shows score and rank and hides the cup. The other layout
            // hides score and rank, shows the cup, shifts photo, flag and name to the right, and
            // narrows the name box from 90 to 62.4.
            if (m_IsShowCurrent)
            {               
                m_ScoreTxt.enabled = true;
                m_ScoreTxt.transform.localPosition = new Vector3(39, -9, 0);
                m_FlagImg.transform.localPosition = new Vector3(-2, -8, 0);
                m_NameTxt.transform.localPosition = new Vector3(25.56f, 8.9f, 0);
                RectTransform rtf_Name = m_NameTxt.GetComponent<RectTransform>();
                rtf_Name.sizeDelta = new Vector2(90, 20.16f);
                m_PhotoImg.transform.localPosition = new Vector3(0, 7.9f, 0);
                m_CurrentRankTxt.enabled = true;
                m_TopCupImg.enabled = false;
            }
            else
            {
                
                m_ScoreTxt.enabled = false;
                m_FlagImg.transform.localPosition = new Vector3(26.13f, -8, 0);
                m_NameTxt.transform.localPosition = new Vector3(34.9f, 8.9f, 0);
                RectTransform rtf_Name = m_NameTxt.GetComponent<RectTransform>();
                rtf_Name.sizeDelta = new Vector2(62.4f, 20.16f);
                m_PhotoImg.transform.localPosition = new Vector3(22.14f, 7.9f, 0);
                m_CurrentRankTxt.enabled = false;
                m_TopCupImg.enabled = true;
            }
        }


        private void SetFBPhoto(Sprite s, string fbid) {
            GameObject.DestroyImmediate(m_PhotoImg.material.mainTexture);
            m_PhotoImg.sprite = s;
        }


        public void SetBackground(Sprite s) {
            GameObject.DestroyImmediate(m_PhotoImg.material.mainTexture);

            m_BackgroundImg.sprite = s;
        }

        public void SetTournamentObj(GameObject obj) {
            m_TournamentObj = obj;
        }


        private void OnAnimEnd() {
            m_AnimSeq = null;
        }

        public void OpenProfile()
        {


            // Nothing opens for the main player's own row, or before the row has been filled.
            if (player.id == GameClient.Instance.getGameSystem().getMainPlayer().id || isReady == false) {
                return;
            }

            if (m_TournamentObj == null)
            {
                return;
            }

           
            Vector3 position = m_PhotoImg.transform.position;
            RectTransform rtf_Photo = m_PhotoImg.GetComponent<RectTransform>();

            Vector2 size = PlayerUIManager.Instance.GetPlayerInfoSize();
            // The panel is offset right by 0.77 of the photo width plus the panel width, and
            // vertically by half their height difference, both scaled by the canvas. A 40x40 photo
            // with a 200x100 panel at scale 1 moves 184.8 right and 30 down.
            position.x += ((rtf_Photo.sizeDelta.x + size.x) * 0.77f) * PlayerUIManager.Instance.m_CanvasRoot.localScale.x;
            position.y += ((rtf_Photo.sizeDelta.y - size.y) * 0.5f) * PlayerUIManager.Instance.m_CanvasRoot.localScale.y;

            // OpenPlayerInfo runs only when CheckPlayerInfoOpened returns true for this id and
            // position.
            if (PlayerUIManager.Instance.CheckPlayerInfoOpened(player.id, position)) {
                PlayerUIManager.Instance.OpenPlayerInfo(player.id, position, m_TournamentObj.transform);
            }
        }




    }
}
