/*
 * A how-to-play message window that opens exactly as the base window does.
 */
namespace PKTournament
{
    using UnityEngine;

    public class PKTourMsgHowToPlay : PKTourMsgBase
    {
        public override void OnOpenWindowEvent()
        {
            base.OnOpenWindowEvent();
        }
    }
}
