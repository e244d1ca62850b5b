/*
 * Lets code on other threads hand work to Unity's main thread. Enqueue adds actions to a locked
 * queue, and Update on the single persistent instance drains and runs them each frame. Instance
 * finds or creates that object, and Awake keeps the first one across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;

    private Queue<Action> _executionQueue = new();

    public static UnityMainThreadDispatcher Instance()
    {
        // The first call should come from the main thread, since it may search for and create
        // GameObjects.
        if (_instance == null)
        {
            // Try to find an existing instance in the scene
            _instance = FindObjectOfType<UnityMainThreadDispatcher>();

            // If no instance exists, create a new one
            if (_instance == null)
            {
                GameObject go = new("UnityMainThreadDispatcher");
                _instance = go.AddComponent<UnityMainThreadDispatcher>();
            }
        }
        return _instance;
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Enqueue(Action action)
    {
        if (action == null)
        {
            throw new ArgumentNullException("action");
        }

        lock (_executionQueue)
        {
            _executionQueue.Enqueue(action);
        }
    }

    private void Update()
    {
        // Each action runs outside the lock, so other threads can keep enqueuing; actions added
        // meanwhile run this same frame, because the loop rechecks Count.
        while (_executionQueue.Count > 0)
        {
            Action action = null;
            lock (_executionQueue)
            {
                if (_executionQueue.Count > 0)
                {
                    action = _executionQueue.Dequeue();
                }
            }
            action?.Invoke();
        }
    }

    /// <summary>
    /// Unlike Enqueue, this calls StartCoroutine directly, so it must itself be called on the main
    /// thread.
    /// </summary>
    public Coroutine RunOnMainThread(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }
}
