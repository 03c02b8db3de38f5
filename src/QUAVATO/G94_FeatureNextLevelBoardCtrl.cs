/*
 * Shows an information board for a level index and closes it when the player presses OK or when a
 * one-second countdown ends. A player preference per index records whether the board is still
 * wanted: a missing or "true" record shows it. Ticking the toggle before closing saves "false", so
 * later OpenBoard calls for that index return false. Event_Close is raised on each close so the
 * caller can continue.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G94_FeatureNextLevelBoardCtrl : MonoBehaviour
    {
        #region Public Member

        public Action Event_Close;

        #endregion

        #region Private Member

        [SerializeField]
        private GameObject[] m_LevelBoard;

        [SerializeField]
        private GameObject[] m_CheckImage;

        [SerializeField]
        private Toggle[] m_CheckToggle;

        [SerializeField]
        private Text m_AutoCloseText;

        [SerializeField]
        private int m_iWaitingSce = 5;

        [SerializeField]
        private string[] m_CloseMultLang;

        /// <summary>
        /// Index of the board last opened; the countdown closes this one.
        /// </summary>
        private int m_iCurrentOpenIndex = -1;

        private string m_sCurrentCloseText = string.Empty;

        private Coroutine m_AutoClose;

        #endregion

        #region Public Function

        public void Init()
        {
            SwitchMultLang();
        }

        public bool OpenBoard(int _index)
        {
            if(_index >= m_LevelBoard.Length)
            {
                return false;
            }

            string _recordData = string.Empty;
            if(GenericGDK.Instance.Event_GetPlayerPrefs != null)
            {
                _recordData = GenericGDK.Instance.Event_GetPlayerPrefs("G94_LevelBoard_" + _index);
            }

            // An empty or missing record counts as "true", so a board shows until the player opts
            // out.
            _recordData = (_recordData == string.Empty) ? "true" : _recordData;

            if (_recordData == "true")
            {
                for (int i = 0; i < m_LevelBoard.Length; i++)
                {
                    m_LevelBoard[i].SetActive(false);
                }

                m_LevelBoard[_index].SetActive(true);

                gameObject.SetActive(true);

                // The handle is kept so ClickOk can stop the countdown.
                m_AutoClose = StartCoroutine(AutoCloseProcess());

                m_iCurrentOpenIndex = _index;

                return true;
            }

            return false;
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Counts down from m_iWaitingSce to 0, replacing {0} in the localized text each second. At
        /// 0 it closes the board as if OK were pressed; with the default of 5, the label shows 5
        /// down to 0 over about five seconds.
        /// </summary>
        private IEnumerator AutoCloseProcess()
        {
            for (int i = m_iWaitingSce; i >= 0; i--)
            {
                m_AutoCloseText.text = m_sCurrentCloseText.Replace("{0}" , " " + i.ToString() + " ");
                if(i == 0)
                {
                    ClickOk(m_iCurrentOpenIndex);
                }
                yield return new WaitForSeconds(1.0f);
            }

        }
        /// <summary>
        /// Mirrors the toggle's state onto its check image.
        /// </summary>
        public void ClickCheck(int _index)
        {
            m_CheckImage[_index].SetActive(m_CheckToggle[_index].isOn);
        }

        public void ClickOk(int _index)
        {
            StopCoroutine(m_AutoClose);
            m_AutoClose = null;

            gameObject.SetActive(false);

            SlotAudioManager.Instance.PlayOnce("close_ui");

            // The opt-out is saved only on close, so ticking and unticking before OK saves
            // nothing.
            if (m_CheckToggle[_index].isOn)
            {
                if (GenericGDK.Instance.Event_SavePlayerPrefs != null)
                {
                    GenericGDK.Instance.Event_SavePlayerPrefs("G94_LevelBoard_" + _index , "false");
                }
            }

            if (Event_Close != null)
            {
                Event_Close();
            }
        }

        /// <summary>
        /// Falls back to the first string when the array has none for the current language.
        /// </summary>
        private void SwitchMultLang()
        {
            if((int)MultLang.NowLangType >= m_CloseMultLang.Length)
            {
                m_sCurrentCloseText = m_CloseMultLang[0];
            }
            else
            {
                m_sCurrentCloseText = m_CloseMultLang[(int)MultLang.NowLangType];
            }
        }
        #endregion
    }
}
