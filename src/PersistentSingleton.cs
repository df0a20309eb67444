/*
 * Base for components that keep one instance across scene loads, where the first one wins: Awake
 * marks the first instance DontDestroyOnLoad, while any later duplicate destroys its own
 * GameObject at once and leaves instance unchanged. OnDestroy clears instance only when the
 * current one goes.
 */
using UnityEngine;

public abstract class PersistentSingleton<T> : MonoBehaviour where T : PersistentSingleton<T> {
    public static T instance;
	
    protected PersistentSingleton(){}
	
	protected PersistentSingleton<T> InstanceCheck(PersistentSingleton<T> instanceCheck)
    {
        if (instanceCheck != null && instanceCheck != this)
        {
            DestroyImmediate(gameObject);
            return instanceCheck;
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
