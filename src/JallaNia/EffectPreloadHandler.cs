/*
 * Starts preloading the configured effects, trigger titles and fish on Start and raises
 * OnPreloadFinish once a callback has arrived for each of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    //局內特效預先載入
    public class EffectPreloadHandler : MonoBehaviour
    {
        [SerializeField]
        private List<string> m_PreloadEffect = new List<string>();
        [SerializeField]
        private List<string> m_PreloadTrigger = new List<string>();
        [SerializeField]
        private List<string> m_PreloadFish = new List<string>();
        [SerializeField]
        private List<string> m_PreloadWeaponGun = new List<string>();

        public Action OnPreloadFinish;

        private int m_PreloadCount;
        private int m_DownloadCount;

        private void Awake()
        {
        }

        private void Start()
        {


            // Expected total, e.g. 2 effects, 1 trigger and 3 fish give 6, and OnPreloadFinish
            // fires on the sixth callback.
            m_PreloadCount = m_PreloadEffect.Count + m_PreloadTrigger.Count + m_PreloadFish.Count;

            for (int i = 0; i < m_PreloadEffect.Count; i++)
            {
                SourceManager.Instance.EffectPreLoad(m_PreloadEffect[i],Responder);
            }
 
            for (int i = 0; i < m_PreloadTrigger.Count; i++)
            {
                SourceManager.Instance.TriggerTitlePreLoad(m_PreloadTrigger[i],Responder);
            }
 
            for (int i = 0; i < m_PreloadFish.Count; i++)
            {
                SourceManager.Instance.FishPreLoad(m_PreloadFish[i],Responder,true);
            }
        }


        /// <summary>
        /// Counts callbacks whether res is true or false, so a failed load still advances toward
        /// the finish event; OnPreloadFinish fires only on the exact match, and not at all when the
        /// lists are empty.
        /// </summary>
        void Responder(bool res)
        {
            m_DownloadCount++;
            if (m_DownloadCount == m_PreloadCount && OnPreloadFinish != null)
            {
                OnPreloadFinish();
            }
        }

    }
}
