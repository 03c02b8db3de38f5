/*
 * Base class for tournament message windows. SetOpen stores the JSON and shows the window; OnClose
 * hides it and then reports the GameObject's name to the external callback and then the internal
 * one. Each instance subscribes OnClose to PKTourResultWindow's static close event in Start and
 * removes it in OnDestroy, so a close click there closes every started, undestroyed window of this
 * kind.
 */
using UnityEngine;

namespace PKTournament
{
    public class PKTourMsgBase : MonoBehaviour
    {
        protected JSON m_data = null;
        
        public MsgCallback OnCloseExternalCallback = null;
        public MsgCallback OnCloseInternalCallback = null;
        
        public void Start()
        {
            RegisterDelegateEvent();
        }

        public void OnDestroy()
        {
            UnRegisterStaticDelegateEvent();
        }
        
        void RegisterDelegateEvent()
        {
            PKTourResultWindow.OnClickCloseBtnEvent += OnClose;
        }
        
        void UnRegisterStaticDelegateEvent()
        {
            PKTourResultWindow.OnClickCloseBtnEvent -= OnClose;
        }
        
        public void SetCloseExternalCallback(MsgCallback callback)
        {
            OnCloseExternalCallback = callback;
        }
        
        public void SetCloseInternalCallback(MsgCallback callback)
        {
            OnCloseInternalCallback = callback;
        }
        
        public void SetOpen(JSON _data)
        {
            m_data = _data;
            
            OnOpenWindowEvent();
        }
        
        /// <summary>
        /// The name passed is what callbacks such as CheckAppVersionCallback compare against, for
        /// example "UpdateMsg".
        /// </summary>
        public void OnClose()
        {
            OnCloseWindowEvent();
            if (OnCloseExternalCallback != null)
            {
                OnCloseExternalCallback(gameObject.name);
            }

            if (OnCloseInternalCallback != null)
            {
                OnCloseInternalCallback(gameObject.name);
            }
        }
        
        public virtual void OnOpenWindowEvent()
        {
            gameObject.SetActive(true);
        }
        
        public virtual void OnCloseWindowEvent()
        {
            gameObject.SetActive(false);
        }
        
      
    }
}
