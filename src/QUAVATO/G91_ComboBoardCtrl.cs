using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The combo board: shows the combo count (2 to 10) with its animation, loops the wild in
    /// the middle between rounds, and plays the ending before hiding.
    /// </summary>
    public class G91_ComboBoardCtrl : MonoBehaviour
    {
        [SerializeField] protected Animator m_Anim;
        [SerializeField] protected Image m_ComboImage;
        /// <summary>Sprites for 2 to 10 combos, index 0 being 2 combos.</summary>
        [SerializeField] protected Sprite[] m_ComboSprites;

        public void StartComboAni(int ComboTimes)
        {
            int _index = ComboTimes - 2;
            if (_index >= 0 && _index < m_ComboSprites.Length)
            {
                m_ComboImage.sprite = m_ComboSprites[_index];
            }
            m_Anim.Play("Combo", 0, 0f);
        }

        public void SetWildOnMidAndLoop()
        {
            m_Anim.Play("WildLoop", 0, 0f);
        }

        public void EndingShow()
        {
            m_Anim.Play("End", 0, 0f);
        }

        /// <summary>Animation event at the end of the ending clip.</summary>
        public void OnEndingShowEnd()
        {
            gameObject.SetActive(false);
        }
    }
}
