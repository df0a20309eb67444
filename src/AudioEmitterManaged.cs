/*
 * Wraps an AudioEmitter on a pooled game object whose active state doubles as its pool state. A
 * caller takes one through TryGetFromPool, aims it with SetTarget or SetPosition, then calls Play.
 * Update keeps the object on its target. It deactivates the object once the sound ends or, unless
 * playAfterLoseTarget is set, once the target goes away. Any deactivation runs OnDisable, which
 * clears the target, stops the sound, returns the emitter to AudioManager's pool and fires
 * onPlayingStop. Setting IsEnqueued to false turns the object back on.
 */
using UnityEngine;
using System.Collections;
using System;
using Object = UnityEngine.Object;
using AudioSystem;

public class AudioEmitterManaged : MonoBehaviour
{
    /// <summary>
    /// Raised from OnDisable, after which all handlers are dropped, so each subscription covers a
    /// single playback.
    /// </summary>
    public event Action onPlayingStop;

    AudioEmitter audioEmitter;

    // Maintains playing after target will destroyed 
    bool playAfterLoseTarget = false;

    // Audio emitter follows target while exists
    Transform  target;
    bool hadTarget = false;

    Transform trans;

    /// <summary>
    /// Shared across instances and only ever incremented, so each emitter made by CreateNew gets a
    /// distinct numbered name.
    /// </summary>
    static int poolCounter = 0;

    void Awake()
    {
        trans = transform;
        audioEmitter = gameObject.AddComponent<AudioEmitter>();
        audioEmitter.m_PlayMode = AudioEmitter.PlayMode.Interrupt;
        // AudioManager.instance must already exist here; emitters live under its transform and,
        // with DontDestroyOnLoad, survive scene loads.
        trans.parent = AudioManager.instance.trans;
        DontDestroyOnLoad(gameObject);
    }

#region EditorOnly
    void OnDrawGizmos()
    {
        if (AudioManager.instance == null || !AudioManager.instance.debugPooledEmitters)
            return;

        Gizmos.color = IsPlaying() ? Color.green : Color.red;

        Gizmos.DrawWireSphere(trans.position, 3f);
    }
#endregion

    public static AudioEmitterManaged CreateNew()
    {
        GameObject emitter = new GameObject("AudioEmitterManaged" + poolCounter++);
        return emitter.AddComponent<AudioEmitterManaged>();
    }

    public static AudioEmitterManaged TryGetFromPool(AudioEmissionCategory category, bool isLocalEmission, Vector3 predictedPosition)
    {
        return AudioManager.instance.DequeueAudioEmitterFromPool(category, isLocalEmission, predictedPosition);
    }

    void Update()
    {
        // Unity's null check also matches a destroyed Transform. With no live target, a
        // position-only emitter (hadTarget false) plays its sound out. An emitter whose target was
        // lost stops at once unless playAfterLoseTarget was set.
        if (target == null || !target.gameObject.activeSelf)
        {
            if((hadTarget && !playAfterLoseTarget) || !audioEmitter.GetIsPlaying())
                StopPlaying();

            return;
        }

        else if(!audioEmitter.GetIsPlaying())
        {
            StopPlaying();
            return;
        }

        trans.position = target.position;
    }

    public void SetTarget(Transform target, bool playAfterLoseTarget=false)
    {
        this.target = target;
        this.playAfterLoseTarget = playAfterLoseTarget;

        hadTarget = true;
    }

    public void SetPosition(Vector3 pos)
    {
        trans.position = pos;
        // Clearing hadTarget makes Update treat the emitter as free-standing, so it stops only
        // when its sound ends.
        hadTarget = false;
    }

    public void Play(AudioEvent ae)
    {
        if(IsEnqueued)
        {
            Debug.LogWarning("First you should dequeue emitter from pool " + name, this);
        }

        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
        audioEmitter.Play(ae);
    }

    public void StopPlaying(AudioEvent ae)
    {
        if (IsPlaying(ae))
            StopPlaying();
    }

    public void StopPlaying()
    {
        // Stopping is only deactivation; the pool return and the onPlayingStop callback both
        // happen in OnDisable.
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }

    public void TimedStop(float time)
    {
        // Unity halts coroutines when the object deactivates, so an earlier stop cancels this
        // pending one.
        StartCoroutine(TimedStopCoroutine(time));
    }

    IEnumerator TimedStopCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        StopPlaying();
    }

    void OnDisable()
    {
        hadTarget = false;
        target = null;

        audioEmitter.Stop();

        AudioManager.instance.EnqueueAudioEmitterToPool(this);

        if (onPlayingStop != null)
        {
            onPlayingStop();
            onPlayingStop = null;
        }
    }

    #region Properties

    public AudioEmitter AudioEmitter
    {
        get
        {
            return audioEmitter;
        }
    }

    public bool PlayAfterLoseTarget
    {
        get
        {
            return playAfterLoseTarget;
        }

        set
        {
            playAfterLoseTarget = value;
        }
    }

    public bool IsPlaying(AudioEvent ae = null)
    {
        return audioEmitter.GetIsPlaying(ae);
    }

    public bool IsEnqueued
    {
        get
        {
            return isEnqueued;
        }

        set
        {
            isEnqueued = value;
            if (!value && !gameObject.activeSelf)
            {
                // Activate on dequeue
                gameObject.SetActive(true);
            }
        }
    }
    bool isEnqueued = false;

    #endregion
}
