/*
 * Checks whether game packages are already present by reading each ID's step in AstHandler's
 * dictionary, and queues the IDs that are missing. A coroutine works through that queue using the
 * shared Status field. It takes the next ID only when status is DownloadNext and marks it
 * Downloading. OnPatch moves status back to DownloadNext, or to Idle, when it receives a progress
 * report with nType 2. Instance is set in Start and cleared in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class PKTourDownloadProc : MonoBehaviour
    {
        /// <summary>
        /// Null before this component's Start runs and again after it is destroyed.
        /// </summary>
        public static PKTourDownloadProc Instance = null;
        /// <summary>
        /// Idle is the only state in which StartDonwload accepts a request. Downloading blocks the
        /// coroutine from taking another ID until OnPatch reports nType 2.
        /// </summary>
        private enum Status
        {
            Idle,
            Downloading,
            DownloadNext,
            Finished
        };

        public delegate void OnDownloadProgress(int nType, int gameID, object Args = null);
        Queue<string> m_NeedDownloadQueue = null;
        Status m_Status = Status.Idle;

        OnDownloadProgress OnDownloadProgressCallback = null;

        void Start()   
        {
            m_Status = Status.Idle;

            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Checks every ID. A single missing one gives false. A null or empty array is logged and
        /// still returns true.
        /// </summary>
        public bool IsAllGameExists(string[] strGameIdList)
        {
            if(strGameIdList ==null || strGameIdList.Length ==0)
            {
                Debug.LogError("data format is wrong");
                return true;
            }

            int nNotAny = 0;
            for (int i =0;i<strGameIdList.Length;++i)
            {
                if (!IsGameExists(strGameIdList[i]))
                    ++nNotAny;
            }

            if (nNotAny > 0)
                return false;
            
            return true;
        }

        public bool IsGameExists(string strGameIdList)
        {
            bool ret = false;
            // An ID that has no entry in the dictionary counts as not present.
            if (!AstHandler.Instance.m_AstDic.ContainsKey(strGameIdList))
                return false;

            // Steps before End_DownloadFile count as missing. End_DownloadFile, the unzip steps
            // and any other step count as present, even while unzipping is still under way.
            switch (AstHandler.Instance.m_AstDic[strGameIdList].GetStep())
            {
                //다운로드하지 않았습니다.
                case AstData.Step.Default: 
                case AstData.Step.Start_DownloadFile:
                case AstData.Step.Prgs_DownloadFile:
                    break;
                //다운로드가 완료되었습니다.
                case AstData.Step.End_DownloadFile:
                case AstData.Step.Start_UnzipFile:
                case AstData.Step.Prgs_UnzipFile:
                default:
                    ret = true;
                    break;
            }
            return ret;
        }


        public void StartDonwload(string[] strGameIdList, OnDownloadProgress callback = null, bool bForce = false)
        {
            // Any status other than Idle rejects the call, so only one request runs at a time.
            if (m_Status != Status.Idle)
            {
                Debug.LogError("already download process");
                return;
            }

            if (strGameIdList == null || strGameIdList.Length == 0)
            {
                Debug.LogError("data format is wrong");
                return;
            }

            // Passing null keeps the callback stored by an earlier call rather than clearing it.
            if (callback != null)
                OnDownloadProgressCallback = callback;

            if (m_NeedDownloadQueue == null)
            {
                // Created once with an initial capacity of 11, then cleared and reused on later
                // calls.
                m_NeedDownloadQueue = new Queue<string>(11);
            }
            else
            {
                m_NeedDownloadQueue.Clear();
            }
            
           

            // Only missing IDs are queued. An ID that appears twice in the array is queued twice.
            for (int i = 0; i < strGameIdList.Length; i++)
            {
                if (!IsGameExists(strGameIdList[i]))
                {
                    m_NeedDownloadQueue.Enqueue(strGameIdList[i]);
                }
            }
        }

        void OnPatch(int nType, int gameID, object Args = null)
        { 
            if (OnDownloadProgressCallback != null)
                OnDownloadProgressCallback(nType, gameID, Args);

            // nType 2 ends one item. If IDs remain, status becomes DownloadNext so the coroutine
            // takes the next one; otherwise it becomes Idle.
            if(nType == 2)
            {
                if (m_NeedDownloadQueue.Count > 0)
                    m_Status = Status.DownloadNext;
                else
                {
                    //완료 
                    m_Status = Status.Idle;
                    StopCoroutine(DownloadProc());
                }
            }
        }

        /// <summary>
        /// Polls every 0.1 seconds while the queue is non-empty. An ID found present at dequeue
        /// time is dropped, and the next ID is taken on the following poll.
        /// </summary>
        IEnumerator DownloadProc(bool bForce = false)
        {
            m_Status = Status.DownloadNext;
            while (m_NeedDownloadQueue.Count > 0)
            {
                if (m_Status == Status.DownloadNext)
                {
                    var strGameId = m_NeedDownloadQueue.Dequeue();
                    if (!IsGameExists(strGameId))
                    {
                        m_Status = Status.Downloading;
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }

            // Once the queue is empty, status goes back to Idle only if no download is still
            // marked Downloading.
            if (m_Status == Status.DownloadNext)
                m_Status = Status.Idle;
        }
    }
}
