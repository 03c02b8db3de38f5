using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Final remote action performing by HMI
    /// Inherit this class to do HMI Features
    /// </summary>
    public abstract class FeatureRemoteEx : MonoBehaviour
    {
        #region __Outer_Event__
        /// <summary>
        /// Raised by Finish; the controller listens to it in order to run the ending and stop
        /// tracking this remote.
        /// </summary>
        public System.Action<FeatureRemoteEx> Event_Finished;
        #endregion

        #region __Accessor__
        public SlotGameEx.FeatureData Data
        {
            get { return m_Data; }
        }
        #endregion

        #region __Attribution__
        protected SlotGameEx.FeatureData m_Data;
        [HideInInspector]
        public bool IsPlaying = false;
        #endregion

        #region __Public__
        // Invoke by controller to start feature effect
        public virtual void StartFeature()
        {
            // Start marks the remote as playing before any data arrives, so CheckHasPlayFeature
            // can already see it.
            IsPlaying = true;
        }

        /// <summary>
        /// Overrides that leave IsPlaying false are not added to the controller's shower list.
        /// </summary>
        public virtual bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_Data = DataArg;
            return true;
        }

        // 代表滾輪還有結算中: 但應該改播送顯示，結算中。做到語意上的分層。
        public virtual void PlayEnding()
        {
            m_Data = null;
        }

        // 停輪時，該remote 的提供HMI操作
        public virtual void ActionWhenStop(int WheelIndex)
        {

        }
        
        // Invoke when remote's justNow playing FeatureData's ending
        protected void Finish()
        {
            // IsPlaying is cleared before the event fires, so listeners already see this remote as
            // stopped.
            IsPlaying = false;
            
            if (Event_Finished != null)
                Event_Finished(this);
        }
        #endregion
    }
}
