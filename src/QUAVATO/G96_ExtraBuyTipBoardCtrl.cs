using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Asks whether an extra ball the wallet cannot pay is paid from the round's win. The host
    /// shows the board; the answer goes out through Event_ExtraBuyMessage (true: pay from win).
    /// </summary>
    public class G96_ExtraBuyTipBoardCtrl : MonoBehaviour
    {
        public Action<bool> Event_ExtraBuyMessage;

        public void OnClickYes()
        {
            Answer(true);
        }

        public void OnClickNo()
        {
            Answer(false);
        }

        private void Answer(bool _isByWin)
        {
            gameObject.SetActive(false);
            if (Event_ExtraBuyMessage != null)
                Event_ExtraBuyMessage(_isByWin);
        }
    }
}
