using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

namespace Assets._AI.Actions
{
    /// <summary>
    /// Base of the action components a React behaviour tree calls on an entity: its conditions
    /// return bool and its actions IEnumerator&lt;NodeResult&gt;. Bound to the entity it sits on
    /// when it starts, unless Initialize was called before.
    /// </summary>
    public abstract class EntityActions : MonoBehaviour
    {
        protected IEntityControllable Entity { get; private set; }

        protected virtual void Start()
        {
            if (Entity == null)
            {
                Entity entity = GetComponent<Entity>() ?? GetComponentInParent<Entity>();
                if (entity != null)
                    Initialize(entity);
            }
        }

        public virtual void Initialize(IEntityControllable entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Entities whose circle touches the circle of this range around the entity.
        /// </summary>
        protected ICollection<Entity> GetEntitiesInArea(float range)
        {
            return QuadTreeFinder.FindCircle(Entity.QuadTreePosition, range);
        }
    }
}
