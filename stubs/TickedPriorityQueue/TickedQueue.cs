// Stand-in for the TickedPriorityQueue library (TickedObject, UnityTickedQueue): named queues that call
// each added object's callback once per TickLength seconds of game time, at most MaxProcessedPerUpdate
// callbacks per frame, the most overdue first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TickedPriorityQueue
{
    public class TickedObject
    {
        public float TickLength;
        internal float NextTick;
        readonly Action<object> m_Callback;

        public TickedObject(Action<object> callback, float tickLength = 0f)
        {
            m_Callback = callback;
            TickLength = tickLength;
        }

        public void OnTick()
        {
            m_Callback(this);
        }
    }

    public class UnityTickedQueue : MonoBehaviour
    {
        static readonly Dictionary<string, UnityTickedQueue> s_Queues = new Dictionary<string, UnityTickedQueue>();

        public int MaxProcessedPerUpdate = int.MaxValue;
        readonly List<TickedObject> m_Objects = new List<TickedObject>();

        /// <summary>The queue of that name, made (on a kept GameObject) on first use.</summary>
        public static UnityTickedQueue GetInstance(string name)
        {
            UnityTickedQueue queue;
            if (!s_Queues.TryGetValue(name, out queue) || queue == null)
            {
                GameObject go = new GameObject("UnityTickedQueue " + name);
                DontDestroyOnLoad(go);
                queue = go.AddComponent<UnityTickedQueue>();
                s_Queues[name] = queue;
            }
            return queue;
        }

        public void Add(TickedObject obj)
        {
            obj.NextTick = Time.time + obj.TickLength;
            m_Objects.Add(obj);
        }

        public void Remove(TickedObject obj)
        {
            m_Objects.Remove(obj);
        }

        void Update()
        {
            float now = Time.time;
            List<TickedObject> due = m_Objects.FindAll(o => o.NextTick <= now);
            due.Sort((a, b) => a.NextTick.CompareTo(b.NextTick));
            for (int i = 0; i < due.Count && i < MaxProcessedPerUpdate; i++)
            {
                due[i].NextTick = now + due[i].TickLength;
                due[i].OnTick();
            }
        }
    }
}
