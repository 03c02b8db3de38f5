/*
 * Manages one seat's info panel: its seat index, the weapon UI it drives, an effect anchor object,
 * and an arrow hint that marks the main player's seat. Start hides the hint. After the game is
 * entered, the hint is shown on the main player's seat and destroyed on other seats. Gear rotation
 * and item setup are passed on to the weapon UI manager.
 */
using UnityEngine;
namespace JallaNia
{
    public class UserInfoHandler : MonoBehaviour
    {

        public WeaponUIManager m_WeaponUIManager;
        private int m_iPlayerIndex;
        [SerializeField]
        private GameObject m_PlayerArrowHint;
        [SerializeField]
        private GameObject m_EffectPos;

        void Start()
        {
            if (m_PlayerArrowHint != null)
            {
                m_PlayerArrowHint.SetActive(false);
            }
            else
            {
                Debug.Log("m_PlayerArrowHint = null", Debug.PrintLevel.all);
            }
        }

        public void SetPlayerIndex(int ID)
        {
            // The index has to be stored before the weapon items are set up, because InitItem
            // receives it.
            m_iPlayerIndex = ID;
            //呼叫初始化函式
            InitPlayerInfos();
            m_WeaponUIManager.InitItem(m_iPlayerIndex);
        }

        public void InitAfterEnterGame()
        {
            ShowPlayerPosHint();
        }

        private void ShowPlayerPosHint()
        {
            if (m_iPlayerIndex == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat())
            {
                if (m_PlayerArrowHint != null)
                {
                    m_PlayerArrowHint.SetActive(true);
                }
            }
            else
            {
                if (m_PlayerArrowHint != null)
                {
                    // The hint is destroyed rather than hidden, so GetHintActive later reports
                    // false for this seat.
                    Destroy(m_PlayerArrowHint);
                }
            }
        }
        public void DestroyHint()
        {
            Destroy(m_PlayerArrowHint);
        }
        public bool GetHintActive()
        {
            if (m_PlayerArrowHint != null)
            {
                return m_PlayerArrowHint.activeSelf;
            }
            else
            {
                return false;
            }
        }

        private void InitPlayerInfos()
        {

        }

        public void RotateGear()
        {
            m_WeaponUIManager.RotateGear();
        }

        public GameObject GetEffectPos()
        {
            return m_EffectPos;
        }
    }
}
