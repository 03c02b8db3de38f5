using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One object that calls the game's plain update and late-update callbacks every frame, so that
/// the callers need no Update of their own. It is made on first use and kept across scenes.
/// </summary>
public class MonoUpdater : MonoBehaviour
{
    private static MonoUpdater s_Instance = null;

    public static MonoUpdater Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("MonoUpdater");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<MonoUpdater>();
            }
            return s_Instance;
        }
    }

    private readonly List<Action> m_UpdateList = new List<Action>();
    private readonly List<Action> m_LateUpdateList = new List<Action>();

    public void AddToUpdate(Action callback) { Add(m_UpdateList, callback); }
    public void DelToUpdate(Action callback) { m_UpdateList.Remove(callback); }
    public void AddToLateUpdate(Action callback) { Add(m_LateUpdateList, callback); }
    public void DelToLateUpdate(Action callback) { m_LateUpdateList.Remove(callback); }

    private static void Add(List<Action> list, Action callback)
    {
        if (callback != null && !list.Contains(callback))
        {
            list.Add(callback);
        }
    }

    // A copy is run, so a callback may add or remove callbacks.
    private static void Run(List<Action> list)
    {
        foreach (Action callback in list.ToArray())
        {
            callback();
        }
    }

    void Update() { Run(m_UpdateList); }

    void LateUpdate() { Run(m_LateUpdateList); }

    void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
