using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Base for a hero model's animation event receiver. It is bound to the hero entity it sits
/// under when it starts.
/// </summary>
public class HeroAnimationEvents : MonoBehaviour
{
    protected Entity entity;

    protected virtual void Start()
    {
        if (entity == null)
        {
            Entity parentEntity = GetComponentInParent<Entity>();
            if (parentEntity != null)
                Initialize(parentEntity);
        }
    }

    public virtual void Initialize(Entity entity)
    {
        this.entity = entity;
    }
}
