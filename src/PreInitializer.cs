using System;
using UnityEngine;

/// <summary>
/// Lives on a map scene and reports when the scene's objects are initialized: after every object
/// of the scene has run its Start, at this object's first Update. A handler added after that is
/// called at once.
/// </summary>
public class PreInitializer : MonoBehaviour
{
    public static PreInitializer instance;

    private Action onAllInitialized;
    private bool allInitialized;

    public event Action OnAllInitialized
    {
        add
        {
            if (allInitialized)
            {
                if (value != null)
                    value();
                return;
            }
            onAllInitialized += value;
        }
        remove { onAllInitialized -= value; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (allInitialized)
            return;
        allInitialized = true;
        Action handlers = onAllInitialized;
        onAllInitialized = null;
        if (handlers != null)
            handlers();
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
