/*
 * Swaps the backdrop between main-game and free-game scenery using two G84_SceneryItem instances.
 * Going to free game shows the free item, faded or at once; only after that finishes does it hide
 * the main item and raise the stored callback. Going back shows the main item at once underneath,
 * then hides the free item and hands the caller's callback straight to that hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G84_SceneryCtrl : MonoBehaviour
    {
        [SerializeField]
        private G84_SceneryItem m_MainGameItem;
        [SerializeField]
        private G84_SceneryItem m_FreeGameItem;

        private Action Event_ChangeFinished = null;


        private void OnDestroy()
        {
            Event_ChangeFinished = null;
        }


        public void ShowFreeGame(bool IsFadeIn = true, Action OnChangeFinished = null)
        {
            Event_ChangeFinished = OnChangeFinished;

            if (IsFadeIn)
            {
                m_FreeGameItem.ShowWithFadeIn(OnShowFreeGameFinished);
            }
            else
            {
                m_FreeGameItem.ShowImmediately(OnShowFreeGameFinished);
            }
        }

        public void ShowMainGame(bool IsFadeIn = true, Action OnChangeFinished = null)
        {
            Event_ChangeFinished = OnChangeFinished;

            m_MainGameItem.ShowImmediately(null);

            if (IsFadeIn)
            {
                m_FreeGameItem.HideWithFadeOut(OnChangeFinished);
            }
            else
            {
                m_FreeGameItem.HideImmediately(OnChangeFinished);
            }
        }

        /// <summary>
        /// Runs once the free item is fully shown, so the main item disappears only after it is
        /// covered.
        /// </summary>
        private void OnShowFreeGameFinished()
        {
            m_MainGameItem.HideImmediately(null);

            if (Event_ChangeFinished != null)
            {
                Event_ChangeFinished();
            }
        }
    }
}
