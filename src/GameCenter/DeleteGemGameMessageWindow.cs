/*
 * Confirmation popup for removing a gem game. InitData sets the game ID and an optional callback.
 * A confirmed delete runs the shared controller, logs the confirmation, invokes the callback and
 * closes.
 */
namespace GameCenter
{
    public class DeleteGemGameMessageWindow : PopUpMessageBase
    {
        private string m_strGemGameID;
        public delegate void ClickDelBtn();
        public ClickDelBtn OnClickDelBtnCallback;

        private DeleteGemGameMessageCtrl m_Ctrl = DeleteGemGameMessageCtrl.Instance;

        private void Start() 
        {
            SortPanelDepth();
            StartSound();
            ShowBlackScreenBlock(true);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_THE_REMOVE_GAME_SCREEN, string.Empty, string.Empty, false);
        }

        public void InitData(string _gemGameID, ClickDelBtn _clickDeleteCallback = null)
        {
            m_strGemGameID = _gemGameID;
            // Each call replaces any earlier callback, including with null when none is passed.
            OnClickDelBtnCallback = _clickDeleteCallback;
        }

        public void ClickDeleteButton()
        {
            m_Ctrl.DoDelectGemGame(m_strGemGameID);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_AND_REMOVE_GAME, string.Empty, string.Empty, false);

            if (OnClickDelBtnCallback != null)
            {
                OnClickDelBtnCallback();
            }

            ClickXButton();
        }

        public void ClickXButton()
        {
            // The callback is dropped before closing, so it can't fire after the window is gone.
            OnClickDelBtnCallback = null;
            base.ClickXButton(null);
        }
    }
}
