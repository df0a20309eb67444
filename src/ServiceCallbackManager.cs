/*
 * Drives the client's async service callbacks from a Unity coroutine: every 0.1 s it checks for
 * session errors, runs one queued callback from its AsyncCallManager, and after more than three
 * minutes asks ServiceManager to check the session. AddTask queues requests there, or fails them
 * at once while the service is marked as crashed.
 */
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using Galmetec.ServerEngine.Client.Threading;
using Galmetec.ServerEngine.Client.Communication;
using System;

public class ServiceCallbackManager : MonoBehaviour
{
    /// <summary>
    /// Session-check period in minutes, compared against the stopwatch's TotalMinutes.
    /// </summary>
    public const int checkInterval = 3;

    Galmetec.ServerEngine.Client.Threading.AsyncCallManager asyncCallManager;

    float waitInterval;
    WaitForSeconds wait;
    Stopwatch timer;

    void Awake()
    {
        waitInterval = 0.1f;
        wait = new WaitForSeconds(waitInterval);

        asyncCallManager = new AsyncCallManager();

        timer = new Stopwatch();
        timer.Start();

        StartCoroutine(ProcessTasks());
    }

    IEnumerator ProcessTasks()
    {
        while (true)
        {
            if(PlayerAccount.IsLoggedIn)
                SessionHelper.CheckSessionError();
            
            // A throwing callback is logged instead of ending the coroutine, which would stop
            // every later callback.
            try
            {
                asyncCallManager.RunNextCallback();
            }
            catch(Exception ex)
            {
                UnityEngine.Debug.LogError (ex.ToString ());
            }

            if (timer.Elapsed.TotalMinutes > checkInterval)
            {
                // Stopwatch.Reset also stops the timer, so Start must follow it.
                timer.Reset();
                timer.Start();

                if(PlayerAccount.IsLoggedIn)
                    PersistentSingleton<ServiceManager>.instance.CheckSession(null);
            }
        
            yield return wait;
        }
    }

    public void AddTask(AsyncTask task)
    {
        // Offline path: the callback runs right away with a null result and a new empty AsyncTask;
        // it must be an Action<object, AsyncTask> or the cast throws.
        if(ServiceManager.ServiceCrash)
        {
            UnityEngine.Debug.LogError ("You are offline, can't send request");
            ((Action<object, AsyncTask>)task.Callback)(null, new AsyncTask());
        }
        else
            AsyncCallManager.AddTask(task);
    }

    public AsyncCallManager AsyncCallManager
    {
        get { return asyncCallManager; }
    }
}
