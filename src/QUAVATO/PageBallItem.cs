/*
 * One indicator dot, whose visibility is the scale of BallObj's object: 0 hides it and 1 shows it.
 * NORMAL sets the scale at once. FADEIN and FADEOUT restart the TweenScale between 0 and 1 over
 * the controller's ScaleDuration, so m_PageBallCtrl must be assigned before any fade. Hide reacts
 * only to NORMAL and FADEOUT, and ShowUp only to NORMAL and FADEIN; other types do nothing.
 */
using UnityEngine;

namespace QUAVATO
{
    public class PageBallItem : MonoBehaviour {
        public PageBallCtrl m_PageBallCtrl;
        public TweenScale BallObj;
        void SetScale(Vector3 scale) {
            BallObj.gameObject.transform.localScale = scale;
        }

        public void Init() {
            SetScale(Vector3.zero);
        }


        public void Hide(PageBallCtrl.AnimType type) {
            switch (type) {
                case PageBallCtrl.AnimType.NORMAL:
                    SetScale(Vector3.zero);
                    break;
                case PageBallCtrl.AnimType.FADEOUT:
                    BallObj.ResetToBeginning(true);
                    BallObj.duration = m_PageBallCtrl.ScaleDuration;
                    BallObj.from = Vector3.one;
                    BallObj.to = Vector3.zero;
                    BallObj.PlayForward();
                    break;
                default:
                    break;
            }

        }


        public void ShowUp(PageBallCtrl.AnimType type) {
            switch (type) {
                case PageBallCtrl.AnimType.NORMAL:
                    SetScale(Vector3.one);
                    break;
                case PageBallCtrl.AnimType.FADEIN:
                    BallObj.ResetToBeginning(true);
                    BallObj.duration = m_PageBallCtrl.ScaleDuration;
                    BallObj.from = Vector3.zero;
                    BallObj.to = Vector3.one;
                    BallObj.PlayForward();
                    break;
                default:
                    break;
            }
        }
    }
}
