/*
 * Shows or hides the m_NobodyPic object depending on whether ChangePic is told the slot is empty.
 * The UserFBPic on the same object is looked up in Awake, and again on demand if it is still null.
 */
using UnityEngine;

namespace PKTournament
{
    public class NobodyPic : MonoBehaviour
    {

        [SerializeField]
        private GameObject m_DefaultPic;
        [SerializeField]
        private GameObject m_NobodyPic;



        UserFBPic m_FBPic;

        private void Awake()
        {
            m_FBPic = this.GetComponent<UserFBPic>();
        }


        public void ChangePic(bool IsNobody)
        {
            if (m_FBPic == null)
            {
                m_FBPic = this.GetComponent<UserFBPic>();
            }
            if (IsNobody)
            {
                m_NobodyPic.SetActive(true);
            }
            else
            {
                m_NobodyPic.SetActive(false);
            }

        }

    }
}
