/*
 * Drives a serialized array of Animators by index. Open places one at the given x with y 3,
 * activates it and plays "ChangeAppear". The Loop and Out calls switch its state, and Close
 * deactivates it.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G101_FeatureAnimatorCtrl : MonoBehaviour
    {

        [SerializeField]
        Animator[] m_FeatureWildAnimator;

        public void OpenFeatureAnimator(int _animaIndex,float _wheelPosX)
        {
            // The index must fall inside m_FeatureWildAnimator, and the Vector2 sets local z to 0.
            m_FeatureWildAnimator[_animaIndex].transform.localPosition = new Vector2(_wheelPosX, 3f);
            m_FeatureWildAnimator[_animaIndex].gameObject.SetActive(true);
            m_FeatureWildAnimator[_animaIndex].Play("ChangeAppear");
        }

        public void CloseFeatureAnimator(int _animaIndex)
        {
            m_FeatureWildAnimator[_animaIndex].gameObject.SetActive(false);
        }

        public void ShowFeatureAnimaLoop(int _animaIndex)
        {
            m_FeatureWildAnimator[_animaIndex].Play("Loop");
        }

        public void ShowFeatureAnimaOut(int _animaIndex)
        {
            m_FeatureWildAnimator[_animaIndex].Play("Out");
        }
    }
}
