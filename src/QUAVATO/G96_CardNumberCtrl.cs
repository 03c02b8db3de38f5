using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// One number cell of a G96 card: plain, marked by a drawn ball (Bingo), or part of a won line
    /// (award look, with a small win animation).
    /// </summary>
    public class G96_CardNumberCtrl : MonoBehaviour
    {
        [SerializeField] private Text m_NumberText;
        [SerializeField] private GameObject m_BingoMark;
        [SerializeField] private GameObject m_AwardMark;
        [SerializeField] private Animator m_Animator;

        public void SetNumber(int _number)
        {
            m_NumberText.text = _number.ToString();
        }

        public void ResetThis()
        {
            m_BingoMark.SetActive(false);
            m_AwardMark.SetActive(false);
        }

        //落球號碼命中
        public void Bingo()
        {
            m_BingoMark.SetActive(true);
        }

        public void ChangeToAward()
        {
            m_BingoMark.SetActive(false);
            m_AwardMark.SetActive(true);
        }

        public void PlaySmallWinAward()
        {
            if (m_Animator != null)
                m_Animator.Play("SmallWin");
        }
    }
}
