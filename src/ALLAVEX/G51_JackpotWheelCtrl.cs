using UnityEngine;

namespace ALLAVEX
{
    /// <summary>The jackpot little wheel: its spin button is switched on once the opening animation ends.</summary>
    public class G51_JackpotWheelCtrl : MonoBehaviour
    {
        [SerializeField] private UIButton m_SpinButton;

        public void SpinEnableOn()
        {
            m_SpinButton.gameObject.SetActive(true);
            m_SpinButton.isEnabled = true;
        }
    }
}
