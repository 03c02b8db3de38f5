/*
 * Fills one animated top-bar banner with the player's and opponent's names, pictures and country
 * flags for a round, and fires sound cues through the static PlaySound event, which
 * PKTourContestTopBarCtrl subscribes to and routes to its audio manager. SetInit must run before
 * the animation-driven methods, because it caches the Animator that BackToTopBar uses.
 * PlayRoundSound starts a timer that, after m_fDelayTimeForBack seconds, sets the animator's
 * "isBackToBar" flag.
 */
using UnityEngine;

namespace PKTournament
{
    public class PKTourContestTopBarAnima : MonoBehaviour
    {
        public delegate void PlaySoundAction(int _id, bool isLoop = false);
        public static event PlaySoundAction PlaySound;

        private int m_iRound = 0;
        public float m_fDelayTimeForStart = 0;
        public float m_fDelayTimeForBack = 0;

        public UILabel[] m_PlayerNameLabelAry;
        public UserFBPic m_PlayerFBPic;
        public UISprite m_PlayerCountry;

        public UILabel[] m_OppoNameLabelAry;
        public UserFBPic m_OppoFBPic;
        public UISprite m_OppoCountry;

        private Animator m_Animator;

        /// <summary>
        /// Both pictures start with the default image showing and the user image hidden before any
        /// picture is requested. Every label in each name array gets the same text, so duplicated
        /// labels used by different animation states stay in step.
        /// </summary>
        public void SetInit(int _round, string _pName, ThirdPartyType _pTPType, string _pTPID, string _pTPURL, string _pCountry
            , string _oName, ThirdPartyType _oTPType, string _oTPID, string _oTPURL, string _oCountry, bool _bIsHaveOppo)
        {
            m_PlayerFBPic.SetDefaultPictureVisible(true);
            m_PlayerFBPic.SetUserPictureVisible(false);
            m_OppoFBPic.SetDefaultPictureVisible(true);
            m_OppoFBPic.SetUserPictureVisible(false);

            m_iRound = _round;
            // The Animator is fetched here and nowhere else, so BackToTopBar, including the
            // delayed call from PlayRoundSound, needs a prior SetInit.
            m_Animator = GetComponent<Animator>();
            for (int i = 0; i < m_PlayerNameLabelAry.Length; i++)
            {
                m_PlayerNameLabelAry[i].text = _pName;
            }

            m_PlayerFBPic.SetUserPic(_pTPID, _pTPType, _pTPURL);

            SetCountryFlag(m_PlayerCountry, _pCountry);
            for (int i = 0; i < m_OppoNameLabelAry.Length; i++)
            {
                m_OppoNameLabelAry[i].text = _oName;
            }

            // With no opponent, the name labels still receive _oName, but the picture switches to
            // the placeholder and the whole flag container is hidden. SetCountryFlag is not called
            // in that case.
            if (_bIsHaveOppo)
            {
                m_OppoFBPic.SetUserPic(_oTPID, _oTPType, _oTPURL);
                NobodyPic nbp = m_OppoFBPic.GetComponent<NobodyPic>();
                nbp.ChangePic(false);
                m_OppoCountry.transform.parent.gameObject.SetActive(true);
                SetCountryFlag(m_OppoCountry, _oCountry);
            }
            else
            {
                NobodyPic nbp = m_OppoFBPic.GetComponent<NobodyPic>();
                nbp.ChangePic(true);
                m_OppoCountry.transform.parent.gameObject.SetActive(false);
            }
        }

        public void PlayIconIntro()
        {
            PlaySound(25);
        }

        public void PlayRoundSound()
        {
            // Round sounds form a consecutive id range starting at 14: round 1 plays 14 and round
            // 10 plays 23.
            PlaySound(14 + (m_iRound - 1));
            StartCoroutine(DelayTime());
        }

        private System.Collections.IEnumerator DelayTime()
        {
            yield return new WaitForSeconds(m_fDelayTimeForBack);
            BackToTopBar();
        }

        public void PlayStartSound()
        {
            PlaySound(24);
        }

        public void PlayRoundBackToTopBarSound()
        {
            PlaySound(26);
        }

        public void BackToTopBar()
        {
            m_Animator.SetBool("isBackToBar", true);
        }

        /// <summary>
        /// A null sprite is skipped. If the flag lookup throws, the error is logged, and the sprite
        /// keeps its previous name and active state.
        /// </summary>
        private void SetCountryFlag(UISprite _countryFlag, string _flagCode)
        {
            if (_countryFlag != null)
            {
                try
                {
                    _countryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
                    _countryFlag.gameObject.SetActive(true);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(string.Format("SetCountryFlag Error : {0}", e));
                }
            }
        }
    }
}
