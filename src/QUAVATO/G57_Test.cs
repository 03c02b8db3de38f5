/*
 * Spins every wheel in normal play mode through the assigned wheel controller.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G57_Test : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl = null;

        public void SpinAll()
        {
            m_WheelCtrl.SpinAll(SlotGameEx.GamePlayMode.Normal);
        }
    }
}
