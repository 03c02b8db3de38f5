/*
 * Queues a spin's feature data by section and plays each item through the FeatureRemoteEx found
 * under the GameObject registered for its key. SetFeatureData fills three queues (Rotating, End,
 * SingleEnd), and PlayFeatureProcess takes the next item of one section from its queue. The
 * controller looks up the item's remote, subscribes to its finish event and raises
 * Event_FreatureEnter, then plays the item. A remote that reports IsPlaying joins
 * FeatureShowerList, and ActionFeatureWhenSingleStop forwards each wheel stop to every remote in
 * that list. When a remote finishes, OnFeatureFinished unsubscribes and PlayFeatureEnding raises
 * Event_FreatureLeave and drops the remote from the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    // Feature push controller
    // FeatureControllerEx把Featuredata清掉,給SlotgameEx判斷完結才開始算序盤Dlay
    // 怪怪鬼作法

    public class FeatureControllerEx : MonoBehaviour
    {
        #region __Attribution__
        // Input a remoteEc's game object
        [SerializeField]
        private GameObjectDictionary m_FeatureRemoteList = new GameObjectDictionary();

        // Stroge. 把Spin帶進來做播放的局部變數列出
        private Queue<SlotGameEx.FeatureData> m_RotFeatureQueue = new Queue<SlotGameEx.FeatureData>();
        /// <summary>
        /// SingleEnd items wait here until PlaySingleEndFeature or PlayFeatureProcess takes them
        /// for the SingleEnd section.
        /// </summary>
        private Queue<SlotGameEx.FeatureData> m_SingleFeatureQueue = new Queue<SlotGameEx.FeatureData>();
        /// <summary>
        /// End-section items wait here until PlayFeatureProcess is called with FeatureType.End.
        /// </summary>
        private Queue<SlotGameEx.FeatureData> m_EndFeatureQueue = new Queue<SlotGameEx.FeatureData>();

        // 把當前有播放的Feature加入，便於動態增刪
        public DynamicList<FeatureRemoteEx> FeatureShowerList = new DynamicList<FeatureRemoteEx>();

        #endregion

        #region __LifeCycle__
        /// <summary>
        /// Activating every registered GameObject lets GetFeatureRemote find the remote later,
        /// because GetComponentInChildren without includeInactive skips inactive objects.
        /// </summary>
        private void Awake()
        {
            // remote物件必須掛在Feature控制器下，對HMI子物件做控制
            foreach (KeyValuePair<string, GameObject> DicPair in m_FeatureRemoteList)
            {
                DicPair.Value.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            m_RotFeatureQueue.Clear();
            m_SingleFeatureQueue.Clear();
            m_EndFeatureQueue.Clear();

            // After this point the queues are null, so any later Check, Next or SetFeatureData
            // call on this instance would throw a NullReferenceException.
            m_RotFeatureQueue = null;
            m_SingleFeatureQueue = null;
            m_EndFeatureQueue = null;

            if (m_WaitForFeatureEndCoroutine != null)
                StopCoroutine(m_WaitForFeatureEndCoroutine);

            FeatureShowerList = null;
        }
        #endregion

        #region __Public_Method__
        /// <summary>
        /// These checks count items that are still waiting in a queue, not remotes that are
        /// playing.
        /// </summary>
        public bool CheckHasRotFeature()
        {
            return m_RotFeatureQueue.Count > 0;
        }
        public bool CheckHasEndFeature()
        {
            return m_EndFeatureQueue.Count > 0;
        }
        public bool CheckHasSingleEndFeature()
        {
            return m_SingleFeatureQueue.Count > 0;
        }

        /// <summary>
        /// Check any of the feature has playing, with type.
        /// </summary>
        /// <param name="Ftype">Feature type, Rot, line or single.</param>
        /// <returns>whether the feature plays</returns>
        public bool CheckHasPlayFeature(SlotGameEx.FeatureType Ftype)
        {
            
            // Gives true when at least one remote in FeatureShowerList is playing and its data
            // belongs to the asked section.
            int FindIndex = FeatureShowerList.FindIndex(feature =>
            {
                return feature.IsPlaying && feature.Data.FeatureSection == Ftype;
            });
            return FindIndex == -1 ? false : true;
        }
        
        /// <summary>
        /// Check any of the feature has playing. 
        /// 不判斷type是避免某些特色處理的Feature種類搞不懂，導致死在同一個種類判斷的loop當中跳不出來
        /// </summary>
        /// <returns>whether the feature plays</returns>
        public bool CheckHasPlayFeature()
        {
            
            // Ignores the section, so any playing remote makes the result true.
            int FindIndex = FeatureShowerList.FindIndex(feature =>
            {
                return feature.IsPlaying;
            });
            return FindIndex == -1 ? false : true;
        }

        // 常見偏好，判斷時打兩行太煩，所以包一起成函數吧?
        public bool CheckIsFeature(SlotGameEx.FeatureType Ftype)
        {
            // Only the three queued sections are mapped, and any other FeatureType gives false.
            if(Ftype == SlotGameEx.FeatureType.Rotating)
            {
                return CheckHasRotFeature();
            }
            else if(Ftype == SlotGameEx.FeatureType.End)
            {
                return CheckHasEndFeature();
            }
            else if(Ftype == SlotGameEx.FeatureType.SingleEnd)
            {
                return CheckHasSingleEndFeature();
            }

            return false;
        }

        /// <summary>
        /// 播放Feature的Function，以通常使用習慣判斷區分，一個是Feature某type的結算，一個是Feature單滾停下時中途加入的處理
        /// </summary>
        /// <param name="Ftype">如果要用這個切割feature播放的時機，那請依頻率由高低判斷是置放的class位置(ex:FeatureType, 分成feature主要滾輪與feature停輪)</param>
        /// <param name="ResultAry"></param>
        /// <returns></returns>
        public bool PlayFeatureProcess(SlotGameEx.FeatureType Ftype, List<short[]> ResultAry)
        {
            // One item is taken from the queue before its remote is looked up, so an item whose
            // key has no registered remote is still used up and the call returns false.
            SlotGameEx.FeatureData FData = null;
            switch(Ftype)
            {
                case SlotGameEx.FeatureType.Rotating:
                    FData = NextRotFeature();
                    break;

                case SlotGameEx.FeatureType.End:
                    FData = NextEndFeature();
                    break;

                case SlotGameEx.FeatureType.SingleEnd:
                    FData = NextSingleEndFeature();
                    break;

                default:
                    break;
            }
                
                    
            if (null == FData)
                return false;

            bool HasFPlaying = false;

            string FKey = FData.FeatureKey;
            FeatureRemoteEx FRemote = GetFeatureRemote(FKey);
            // StartFeature does nothing when FRemote is null, and PlayFeature then returns false
            // for the same null remote.
            StartFeature(FRemote, FKey, Ftype);
            HasFPlaying = PlayFeature(FRemote, FData, ResultAry);

            return HasFPlaying;
        }

        /// <summary>
        /// On the first stop (FisrtStop true) this takes and plays one item of Ftype, and on later
        /// stops CanActionWhenStop stays true. For example, a first stop with an empty queue
        /// returns false, and no remote receives ActionWhenStop for that wheel.
        /// </summary>
        public bool PlaySingleEndFeature(bool FisrtStop, int WheelIndex, SlotGameEx.FeatureType Ftype, List<short[]> ResultAry)
        {
            bool CanActionWhenStop = true;

            if (FisrtStop)
                CanActionWhenStop = PlayFeatureProcess(Ftype, ResultAry);

            /*==========*/
            if (CanActionWhenStop)
                ActionFeatureWhenSingleStop(WheelIndex);

            return CanActionWhenStop;
        }
    
        public void StartFeature(string NowFeatureKey, SlotGameEx.FeatureType Ftype)
        {
            // A null or empty key is skipped, so no remote is looked up and no enter event is
            // raised.
            if(!string.IsNullOrEmpty(NowFeatureKey))
                StartFeature(GetFeatureRemote(NowFeatureKey), NowFeatureKey, Ftype);
        }
        /// <summary>
        /// Each call adds one more OnFeatureFinished subscription, and each finish removes one, so
        /// starting the same remote twice before it finishes makes it report the finish twice.
        /// </summary>
        public void StartFeature(FeatureRemoteEx Remote, string NowFeatureKey, SlotGameEx.FeatureType Ftype)
        {
            if (Remote != null)
            {
                Remote.Event_Finished += OnFeatureFinished;
                Remote.StartFeature();

                if (Event_FreatureEnter != null)
                    Event_FreatureEnter(NowFeatureKey, Ftype);
            }
            else
            {
                
            }
        }
        /// <summary>
        /// The bool returned by Remote.PlayFeature is not used, and the result comes from the
        /// remote's IsPlaying flag after the call.
        /// </summary>
        public bool PlayFeature(FeatureRemoteEx Remote, SlotGameEx.FeatureData Data, List<short[]> ResultAry)
        {
            // 判斷該遊戲中是否此Local版本有開啟此remote，沒有則反回false，表示無法播放
            if (Data == null || Remote == null)
                return false;

            Remote.PlayFeature(Data, ResultAry);

            // Step1. Move to playing cache
            if (Remote.IsPlaying)
            {
                FeatureShowerList.Add(Remote);
            }

            // Scheme1
            return Remote.IsPlaying;
        }

        /// <summary>
        /// This is reached through OnFeatureFinished once the remote calls its Finish method.
        /// </summary>
        public void PlayFeatureEnding(FeatureRemoteEx Remote)
        {
            if (Remote != null)
            {
                Remote.PlayEnding();

                // Callback
                if (Event_FreatureLeave != null)
                    Event_FreatureLeave(Remote.Data.FeatureKey, Remote.Data.FeatureSection);

                // Step2. Remove from playing cache
                FeatureShowerList.Remove(Remote);
            }
        }
        
        // 這裡隱含的一些問題是，有時stop幾個wheel會跟feature type衝到，不過大多數應該只會由feature代表的數值做結算播放，目前還不遇到這問題
        // 目前遇到直開的問題，所以加入ActionFeatureWhenSingleStop這個行為來控制
        public void ActionFeatureWhenSingleStop(int WheelIndex)
        {
            // update featureshower， featureshower active的話該shower會有順序播放的表現行為。
            // 個別行為，ex:一個frwild圖案，在第2停輪時，附上wild。

            int ShowerCount = FeatureShowerList.Count;
            // The loop reads the count once before running, so it walks the remotes that were in
            // the list at the start.
            for (int i = 0; i < ShowerCount; i++)
            {
                FeatureShowerList[i].ActionWhenStop(WheelIndex);
            }
        }
        #endregion

        #region __Private_Method__
        // Call back
        private void OnFeatureFinished(FeatureRemoteEx Remote)
        {
            // The handler unsubscribes first, so a remote that finishes again later does not call
            // back through this subscription.
            Remote.Event_Finished -= OnFeatureFinished;
            PlayFeatureEnding(Remote);
        }
        #endregion

        #region __Interface__
        // 把slotgame取出的featuredata，進行滾輪停輪前處理，以供外部使用
        // 目前預期會用再需要做差異性滾輪停輪結算
        public void SetFeatureData(List<SlotGameEx.FeatureData> DataList)
        {
            string debugString = string.Empty;
            
            // DataList must not be null, and an empty list adds nothing to any queue.
            int ListCount = DataList.Count;
            for(int i=0;i<ListCount;i++)
            {
                SlotGameEx.FeatureData data = DataList[i];
                // Items whose section is not Rotating, End or SingleEnd fall through the switch
                // and are not queued.
                switch(data.FeatureSection)
                {
                    case SlotGameEx.FeatureType.Rotating:
                        m_RotFeatureQueue.Enqueue(data);
                        break;

                    case SlotGameEx.FeatureType.End:
                        m_EndFeatureQueue.Enqueue(data);
                        break;

                    case SlotGameEx.FeatureType.SingleEnd:
                        m_SingleFeatureQueue.Enqueue(data);
                        break;
                }

                debugString += data.FeatureKey + " : " + data.Value.ToString() + "\n";
            }
        }

        // 由FeatureKey取得相關的RemoteEx去播放相應行為
        public FeatureRemoteEx GetFeatureRemote(string FeatureKey)
        {
            // A missing key gives null, and GetComponentInChildren also checks the registered
            // GameObject itself, not only its children.
            if (m_FeatureRemoteList.ContainsKey(FeatureKey))
                return m_FeatureRemoteList[FeatureKey].GetComponentInChildren<FeatureRemoteEx>();

            return null;
        }

        /// <summary>
        /// These return null instead of calling Dequeue on an empty queue, which would throw
        /// InvalidOperationException.
        /// </summary>
        public SlotGameEx.FeatureData NextRotFeature()
        {
            if (CheckHasRotFeature())
                return m_RotFeatureQueue.Dequeue();

            return null;
        }
        public SlotGameEx.FeatureData NextEndFeature()
        {
            if (CheckHasEndFeature())
                return m_EndFeatureQueue.Dequeue();

            return null;
        }
        public SlotGameEx.FeatureData NextSingleEndFeature()
        {
            if (CheckHasSingleEndFeature())
                return m_SingleFeatureQueue.Dequeue();

            return null;
        }

        #endregion

        #region __Outer_Event__
        // Feature Enter, FeatureType Rot, Line, Single
        public System.Action<string, SlotGameEx.FeatureType> Event_FreatureEnter;

        // Feature End, FeatureType Rot, line, Single
        public System.Action<string, SlotGameEx.FeatureType> Event_FreatureLeave;
        #endregion

        #region __Coroutine__
        // Wait the time so that ending TW can stop
        private Coroutine m_WaitForFeatureEndCoroutine = null;
        #endregion
    }
}
