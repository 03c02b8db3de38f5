/*
 * One odds-board entry. It holds a score label and a highlight made of two objects, which are
 * shown by moving them to the local origin and hidden by moving them to x = 10000. The optional
 * animator and particle are switched on and off with the highlight.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G60_OddsBoardItem : MonoBehaviour
    {
        [SerializeField] private GameObject m_SelectLightObj;
        [SerializeField] private GameObject m_SelectObj;
        [SerializeField] private UILabel m_Label;
        [SerializeField] private Animator m_Animator;
        [SerializeField] private GameObject m_Particle;

        void OnDestroy()
        {

        }

        public void Init()
        {
            UnSelect();            
        }

        public void SetLabel(string ScoreTxt)
        {            
            m_Label.text = ScoreTxt;
        }

        public void UnSelect()
        {
            // The animator and particle are optional, but the two highlight objects must be
            // assigned.
            if (m_Animator != null)
            {
                m_Animator.enabled = false;
            }
            if(m_Particle != null)
            {
                m_Particle.SetActive(false);
            }
            // Moved far away instead of deactivated, so the objects stay active while hidden.
            m_SelectLightObj.transform.localPosition = new Vector3(10000, 0);
            m_SelectObj.transform.localPosition = new Vector3(10000, 0);
        }

        public void Select()
        {
            if (m_Animator != null)
            {
                m_Animator.enabled = true;
            }
            if (m_Particle != null)
            {
                m_Particle.SetActive(true);
            }

            m_SelectLightObj.transform.localPosition = new Vector3(0, 0);
            m_SelectObj.transform.localPosition = new Vector3(0, 0);
        }
    }
}
