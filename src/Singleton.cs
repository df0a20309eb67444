/*
 * Base for components with one live instance across scene loads, where the newest wins: a later
 * Awake destroys the earlier instance's GameObject at once, marks its own DontDestroyOnLoad and
 * becomes instance. OnDestroy clears it only for the current one.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T> {
    public static T instance = null;
	
    protected Singleton<T> InstanceCheck(Singleton<T> instanceCheck)
    {
        if (instanceCheck != null && instanceCheck != this)
        {
            DestroyImmediate(instanceCheck.gameObject);
        }
        DontDestroyOnLoad(gameObject);
        return this;
    }

    protected virtual void Awake()
    {
        instance = InstanceCheck(instance) as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
