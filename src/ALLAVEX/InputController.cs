using UnityEngine;

namespace ALLAVEX
{
    /// <summary>The older framework's spin, bet and start buttons, switched on and off by the award process.</summary>
    public class InputController : MonoBehaviour
    {
        [SerializeField] private UIButton[] m_SpinBetButtons;
        [SerializeField] private UIButton m_StartButton;

        public void EnableSpinBetButtons(bool bEnable)
        {
            for (int i = 0; i < m_SpinBetButtons.Length; i++)
            {
                m_SpinBetButtons[i].isEnabled = bEnable;
            }
        }

        public void EnableStartButton(bool bEnable)
        {
            m_StartButton.isEnabled = bEnable;
        }
    }
}
