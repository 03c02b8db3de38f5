/*
 * Base for special-game controllers: StartSG tells GenericGDK that play entered a special game,
 * and FinishSG raises Event_SpecialGameEnd and then reports the exit. Subclasses supply the
 * command callback and the start-button handling.
 */
using QUAVATO.GenericGameDataSet;
using UnityEngine;

namespace QUAVATO
{
	public abstract class M3G_SpecialGameCtrl : MonoBehaviour
    {
        public System.Action<OutputUIArgs> Event_Output;
        public System.Action Event_SpecialGameEnd;
        public System.Func<M3G_SendGPCmdArgs, bool> Event_SendCmd;

        public virtual void StartSG(M3G_SpecialGameArgs _recovery)
        {
            if (GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(true);
            }
        }

        public abstract void CmdCallBack(M3G_SpecialGameArgs _args);

        /// <summary>
        /// Listeners of Event_SpecialGameEnd run before GenericGDK hears of the exit.
        /// </summary>
        protected virtual void FinishSG()
        {
            if (Event_SpecialGameEnd != null)
            {
                Event_SpecialGameEnd();
            }

            if (GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(false);
            }
        }
        public abstract void OnClickStartBtn();
    }
}
