// Stand-in for the UnityMainThreadDispatcher package: actions queued from any thread run in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher s_instance;
    readonly Queue<Action> queue = new Queue<Action>();

    /// <summary>Call it first on the main thread: it makes the dispatcher's object when there is none.</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (!s_instance)
        {
            var go = new GameObject("UnityMainThreadDispatcher");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<UnityMainThreadDispatcher>();
        }
        return s_instance;
    }

    public void Enqueue(Action action)
    {
        lock (queue)
            queue.Enqueue(action);
    }

    void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
