/*
 * Shows a title-and-message popup and hides it on OK. Init fills both labels and activates the
 * object, then one frame later resets the scroll view and resizes the message collider. ClickOk
 * clears the message to a dash before hiding.
 */
using UnityEngine;



namespace SolleZa
{
    public class EventSystem_ActivityStoreProductInfoMsg : MonoBehaviour
    {
        [SerializeField]
        private MultLangBehaviour m_Title;
        [SerializeField]
        private MultLangBehaviour m_Msg;
        [SerializeField]
        private UIScrollView m_RootScrollView;



        public void Init(string _sTitle, string _sMsg)
        {
            m_Title.SetLabelString("title", _sTitle);
            m_Msg.SetLabelString("msg", _sMsg);
            // Activation comes before StartCoroutine because Unity cannot start a coroutine on an
            // inactive object.
            this.gameObject.SetActive(true);
            StartCoroutine(ResizeColliderCor());
        }



        private System.Collections.IEnumerator ResizeColliderCor()
        {
            yield return new WaitForEndOfFrame();
            m_RootScrollView.ResetPosition();
            m_Msg.FindLabel("msg").ResizeCollider();
        }



        public void ClickOk()
        {
            m_Msg.SetLabelString("msg", "-");
            m_RootScrollView.ResetPosition();
            this.gameObject.SetActive(false);
        }
    }
}
