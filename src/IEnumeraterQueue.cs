/*
 * Runs queued coroutines a few at a time on this MonoBehaviour. Add puts an IEnumerator and its
 * optional start and finish callbacks into a shared idle list. Each worker created in Start polls
 * that list, takes the head item, starts it and waits for it to end before taking another, so the
 * worker count caps how many queued coroutines run at once. Remove drops an item that is still
 * waiting, and StopCoroutineC cancels one that a worker is running. Clean stops every worker's
 * current item and empties the queue. The first instance to run Start becomes the static Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class IEnumeraterQueue : MonoBehaviour
{
	[SerializeField]int 					m_ListCount;

	/// <summary>
	/// Capacity of the idle list: with 40, the 41st waiting item is refused and Add returns false.
	/// </summary>
	[SerializeField]int 					m_iIdleMax = 40;
	/// <summary>
	/// Read only in Start, so changing it later adds no workers; each worker is a coroutine on the
	/// main thread, not an OS thread.
	/// </summary>
	[SerializeField]int 					m_iIEnumeraterThreadCount = 1;	//需要開幾個 Thread

	private static IEnumeraterQueue _Instance = null;

	public static IEnumeraterQueue Instance
	{
		get { return _Instance; }
	}

	/// <summary>
	/// One queued item: the coroutine to run plus the callbacks the worker that takes it will
	/// invoke.
	/// </summary>
	public class IEnumeratorData
	{
		public IEnumerator					m_IEnumerator = null;
		/// <summary>
		/// Receives the Coroutine handle, which is the value StopCoroutineC matches against.
		/// </summary>
		public Action<Coroutine>				m_StartCoroutineCallback = null;		// 開始執行時
		/// <summary>
		/// Runs only after the coroutine ends on its own; an item cancelled through Stop never
		/// reaches this call.
		/// </summary>
		public Action						m_FinishCoroutineCallback = null;	// 職行運作後的結果
	}

	List<IEnumeratorData>					m_IdleList = new List<IEnumeratorData>();
	List<IEnumeraterThread> 				m_ThreadList = new List<IEnumeraterThread>();

	/// <summary>
	/// Workers take items from the front of this list; code that adds to it directly bypasses the
	/// m_iIdleMax check.
	/// </summary>
	public List<IEnumeratorData> IdleList
	{
		get { return m_IdleList; }
	}
		
	/// <summary>
	/// 先放進閒置的行程
	/// </summary>
	public bool Add(IEnumerator _Func, Action<Coroutine> _StartCoroutineCallback = null, Action _FinishCoroutineCallback = null,
        bool _isFirst = false)
	{
        // Count > max - 1 is the same as Count >= max, so the list never grows past m_iIdleMax
        // through Add.
        if (m_IdleList.Count > m_iIdleMax - 1)
            return false;

        IEnumeratorData vIEnumeratorData = new IEnumeratorData();
        vIEnumeratorData.m_IEnumerator = _Func;
        vIEnumeratorData.m_StartCoroutineCallback = _StartCoroutineCallback;
        vIEnumeratorData.m_FinishCoroutineCallback = _FinishCoroutineCallback;

        // A true _isFirst puts the item at the head, so the next free worker takes it before older
        // items.
        if (_isFirst)
        {
            m_IdleList.Insert(0, vIEnumeratorData);
        }
        else
        {
            m_IdleList.Add(vIEnumeratorData);
        }
        return true;
    }

    /// <summary>
    /// 碎片可能正在Loading, 拿掉指定對象
    /// </summary>
    public bool Remove(IEnumerator _Func)
    {
        // Matches by IEnumerator reference and removes only the first match; an item a worker has
        // already taken is no longer in this list.
        for (int i = 0; i < m_IdleList.Count; i++)
        {
            if (m_IdleList[i] != null)
            {
                if (m_IdleList[i].m_IEnumerator == _Func)
                {
                    m_IdleList.RemoveAt(i);
                    return true;
                }
            }
            
        }
        return false;
    }

    public bool StopCoroutineC(Coroutine _Cor)
	{
		for (int i = 0; i < m_ThreadList.Count; i++)
		{
			// The handle is the one passed to the start callback; Stop also restarts that worker's
			// loop so it keeps draining the queue.
			if (m_ThreadList[i].ProcessingCor == _Cor)
			{
				m_ThreadList[i].Stop();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 清理
	/// </summary>
	public void Clean()
	{
		// 清理工作線程
		for (int i = 0; i < m_ThreadList.Count; i++)
		{
			// Stop restarts each worker, so after Clean the workers stay alive and poll an empty
			// list.
			m_ThreadList[i].Stop();
		}

		// 清理閒置區的任務
		m_IdleList.Clear();
	}

	void Start()
	{
		// Only the first instance sets Instance, but every instance still builds its own workers.
		if (_Instance == null)
			_Instance = this;

		for (int i = 0; i < m_iIEnumeraterThreadCount; i++)
		{
            IEnumeraterThread vIEnumeraterThread = new IEnumeraterThread();
            m_ThreadList.Add(vIEnumeraterThread);
            // The worker's loop runs on this MonoBehaviour, so it ends if this component is
            // destroyed or its GameObject is deactivated.
            vIEnumeraterThread.Init(this);
        }
	}

    /// <summary>
    /// Processes one queued item at a time; both its polling loop and the item's coroutine run on
    /// the owning IEnumeraterQueue.
    /// </summary>
    private class IEnumeraterThread
    {
        private Coroutine m_ProcessingCor;
        private IEnumeratorData m_ProcessingData = null;

        public Coroutine ProcessingCor
        {
            get { return m_ProcessingCor; }
        }

        private IEnumeraterQueue m_Main = null;

        private Coroutine m_MainCor = null;

        WaitForSeconds m_Wait = new WaitForSeconds(0.1f);

        public void Init(IEnumeraterQueue _Main)
        {
            m_Main = _Main;

            // 如果 Thread 在執行就停止他
            if (m_MainCor != null)
            {
                m_Main.StopCoroutine(m_MainCor);
                m_MainCor = null;
            }
            m_MainCor = m_Main.StartCoroutine(DownloadPicListCor());
        }

        /// <summary>
        /// Drops the current item without calling its finish callback, then starts a fresh polling
        /// loop.
        /// </summary>
        public void Stop()
        {
            // 清理 Thread
            if (m_MainCor != null)
            {
                m_Main.StopCoroutine(m_MainCor);
                m_MainCor = null;
            }

            // 清理 Task
            if (m_ProcessingCor != null)
            {
                m_Main.StopCoroutine(m_ProcessingCor);
                m_ProcessingCor = null;
            }
            m_ProcessingData = null;

            // 重啟動 Thread
            m_MainCor = m_Main.StartCoroutine(DownloadPicListCor());
        }

        /// <summary>
        /// Takes the head item, runs it to the end, then waits 0.1 seconds before checking again,
        /// which leaves a 0.1-second gap between items.
        /// </summary>
        private IEnumerator DownloadPicListCor()
        {
            while (true)
            {
                if (m_Main.IdleList != null && m_Main.IdleList.Count > 0)
                {
                    // 找出順位
                    m_ProcessingData = m_Main.IdleList[0];
                    // 拿掉關聯
                    m_Main.IdleList.RemoveAt(0);

                    // A null IEnumerator is removed from the queue and skipped, and neither of its
                    // callbacks runs.
                    if (m_ProcessingData.m_IEnumerator != null)
                    {

                        m_ProcessingCor = m_Main.StartCoroutine(m_ProcessingData.m_IEnumerator);

                        // 啟用Coroutine

                        if (m_ProcessingData != null && m_ProcessingData.m_StartCoroutineCallback != null)
                        {
                            m_ProcessingData.m_StartCoroutineCallback(m_ProcessingCor);
                        }

                        // Yielding on the Coroutine suspends this loop until the item's coroutine
                        // finishes.
                        yield return m_ProcessingCor;

                        if (m_ProcessingData != null && m_ProcessingData.m_FinishCoroutineCallback != null)
                        {
                            m_ProcessingData.m_FinishCoroutineCallback();
                        }
                    }

                    // 清空
                    m_ProcessingCor = null;
                    m_ProcessingData = null;
                }

                // This wait also runs after each processed item, not only when the list is empty.
                yield return m_Wait;
            }
        }

    }
}
