/*
 * Controls the free-game board. It writes the free-game count into every number label, optionally
 * shows an extra part and plays its Out animation on request. At start it writes language-specific
 * Spine animation names into the extra part's in, loop and out entries. OnAnimeEnd raises
 * Event_AnimeEnd and then hides the board.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QUAVATO
{
    public class G94_FreeGameBoardCtrl : MonoBehaviour 
    {

        #region Public Member

        public Action Event_AnimeEnd;

        #endregion

        #region Const
        /// <summary>
        /// Entries of the Spine control's info array that receive localized animation names.
        /// </summary>
        private const short ExtraInIndex = 3;
        private const short ExtraLoopIndex = 4;
        private const short ExtraOutIndex = 5;
        /// <summary>
        /// Indices into the three key arrays, one per language. JaIndex shares the value 3 with
        /// ExtraInIndex but indexes a different array.
        /// </summary>
        private const short EnIndex = 0;
        private const short HantIndex = 1;
        private const short HansIndex = 2;
        private const short JaIndex = 3;

        #endregion

        #region Private Member

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private SpineAnimationCtrlEventKey m_SpineKeyCtrl;

        [SerializeField]
        private GameObject m_ExtraObj;

        [SerializeField]
        private Text[] m_FreeTimeNum;

        [SerializeField]
        private string[] m_ExtraInKeyAry;

        [SerializeField]
        private string[] m_ExtraLoopKeyAry;

        [SerializeField]
        private string[] m_ExtraOutKeyAry;
        #endregion


        #region Built-in Function

        private void Start()
        {
            switch (MultLang.NowLangType)
            {
                case MultLang.LangType.zh_Hant:
                    {
                        ChangeSpineKey(HantIndex);
                        break;
                    }
                case MultLang.LangType.zh_Hans:
                    {
                        ChangeSpineKey(HansIndex);
                        break;
                    }
                case MultLang.LangType.ja:
                    {
                        ChangeSpineKey(JaIndex);
                        break;
                    }
                // Any other language uses the English names.
                default:
                    {
                        ChangeSpineKey(EnIndex);
                        break;
                    }

            }
        }
        #endregion

        #region Public Function

        /// <summary>
        /// The same number goes to every label, and the extra part stays hidden unless requested.
        /// </summary>
        public void SetBoardInfo(int _time , bool _extraActive = false)
        {
            m_ExtraObj.SetActive(_extraActive);
            for (int i = 0; i < m_FreeTimeNum.Length; i++)
            {
                m_FreeTimeNum[i].text = _time.ToString();
            }
        }

        public void StopAnime()
        {
            m_Animator.Play("Out");
        }
        #endregion

        #region Private Function

        private void ChangeSpineKey(short _index)
        {
            m_SpineKeyCtrl.m_SpineAnimationCtrlInfoAry[ExtraInIndex].m_sAnimationName = m_ExtraInKeyAry[_index];
            m_SpineKeyCtrl.m_SpineAnimationCtrlInfoAry[ExtraLoopIndex].m_sAnimationName = m_ExtraLoopKeyAry[_index];
            m_SpineKeyCtrl.m_SpineAnimationCtrlInfoAry[ExtraOutIndex].m_sAnimationName = m_ExtraOutKeyAry[_index];
        }

        /// <summary>
        /// Notifies listeners first and then hides, so a listener still sees the board active.
        /// </summary>
        private void OnAnimeEnd()
        {
            if(Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
            gameObject.SetActive(false);
        }
        #endregion
    }
}
