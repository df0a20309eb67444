/*
 * Base component that binds to the Entity found on this object or a parent in Start; Initialized
 * stays false from Awake until Initialize runs.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public bool Initialized { get; private set; }

    protected Entity entity;

    public virtual void Initialize(Entity entity)
    {
        this.entity = entity;
        Initialized = true;
    }

    protected virtual void Awake()
    {
        Initialized = false;
    }

    protected virtual void Start()
    {
        Initialize(GetComponentInParent<Entity>());
    }
}
