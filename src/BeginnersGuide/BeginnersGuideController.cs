using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeginnersGuide
{
    /// <summary>
    /// Runs the beginner's guides: one guide (BGuideCollectionController) at a time, from Trigger in
    /// the lobby's start-up queue or SetUpSlotMachineGuideStep in a machine; the game moves a guide on
    /// with Transit(step name, condition). Steps waiting for another scene run again when it comes up.
    /// Disabled (enabled = false) once every guide has been saved as done.
    /// </summary>
    public class BeginnersGuideController : MonoBehaviour
    {
        public static BeginnersGuideController MonoRef = null;

        /// <summary>A guide ended.</summary>
        public static Action s_StateTerminateCallback;
        /// <summary>The controller has nothing more to run now (the lobby queue goes on).</summary>
        public static Action s_BGControllerStopCallback;

        public BGuideCollectionController[] m_Collections = new BGuideCollectionController[0];
        /// <summary>Guide started by a fish deep link.</summary>
        public string m_sDeepLinkCollectionName = "OceanKingIntro";
        public string m_sMachineCollectionName = "MachineIntro";

        [HideInInspector] public string m_CurrentCollectionsName = string.Empty;
        [HideInInspector] public string m_CurrentSceneName = string.Empty;
        [HideInInspector] public bool m_bIsFHTodayShow = false;
        public Dictionary<string, BGuideFocusObj> m_FocusObjDic = new Dictionary<string, BGuideFocusObj>();

        private BGuideCollectionController m_Current;

        void Awake()
        {
            if (MonoRef != null && MonoRef != this)
            {
                Destroy(gameObject);
                return;
            }
            MonoRef = this;
            DontDestroyOnLoad(gameObject);
            m_CurrentSceneName = SceneManager.GetActiveScene().name;
            enabled = Array.Exists(m_Collections, c => !c.IsDone);
        }

        void OnDestroy()
        {
            if (MonoRef == this)
            {
                MonoRef = null;
            }
        }

        void Update()
        {
            string sScene = SceneManager.GetActiveScene().name;
            if (sScene != m_CurrentSceneName)
            {
                m_CurrentSceneName = sScene;
                if (m_Current != null)
                {
                    m_Current.Retry();
                }
            }
        }

        /// <summary>Starts the first guide from _iStartIndex on that is not done; none left stops at once.</summary>
        public void Trigger(bool _bStart, int _iStartIndex)
        {
            if (!_bStart)
            {
                Stop();
                return;
            }
            for (int i = Math.Max(0, _iStartIndex); i < m_Collections.Length; i++)
            {
                if (!m_Collections[i].IsDone && m_Collections[i].m_sName != m_sMachineCollectionName)
                {
                    StartCollection(m_Collections[i]);
                    return;
                }
            }
            Stop();
        }

        /// <summary>Moves the running guide on from the named step (empty: whatever step it is at).</summary>
        public void Transit(string _sStepName, int _iCondition = 0, JSON _data = null)
        {
            if (m_Current != null)
            {
                m_Current.Transit(_sStepName, _iCondition, _data);
            }
        }

        /// <summary>In a machine: runs the machine guide if it has not been done.</summary>
        public void SetUpSlotMachineGuideStep()
        {
            BGuideCollectionController col = Find(m_sMachineCollectionName);
            if (col != null && !col.IsDone && m_Current == null)
            {
                StartCollection(col);
            }
        }

        /// <summary>A fish deep link: the running guide gives way to the fish guide.</summary>
        public void DeepLinkToChangeFlow()
        {
            BGuideCollectionController col = Find(m_sDeepLinkCollectionName);
            if (col == null || col.IsDone)
            {
                return;
            }
            if (m_Current != null)
            {
                m_Current.Stop();
            }
            StartCollection(col);
        }

        /// <summary>After a relogin: the running guide stops unsaved; the next Trigger starts again.</summary>
        public void Restart()
        {
            if (m_Current != null)
            {
                m_Current.Stop();
                m_Current = null;
            }
            m_CurrentCollectionsName = string.Empty;
            m_FocusObjDic.Clear();
            enabled = Array.Exists(m_Collections, c => !c.IsDone);
        }

        public void OnCollectionTerminated(BGuideCollectionController _col)
        {
            if (_col != m_Current)
            {
                return;
            }
            if (s_StateTerminateCallback != null)
            {
                s_StateTerminateCallback();
            }
            enabled = Array.Exists(m_Collections, c => !c.IsDone);
            Stop();
        }

        private void StartCollection(BGuideCollectionController _col)
        {
            m_Current = _col;
            m_CurrentCollectionsName = _col.m_sName;
            _col.Start(this);
        }

        private void Stop()
        {
            m_Current = null;
            m_CurrentCollectionsName = string.Empty;
            if (s_BGControllerStopCallback != null)
            {
                s_BGControllerStopCallback();
            }
        }

        private BGuideCollectionController Find(string _sName)
        {
            return Array.Find(m_Collections, c => c.m_sName == _sName);
        }
    }
}
