/*
 * Registers itself as the static instance on Awake and keeps a list of entities in step with
 * visibility callbacks. The list changes only through OnUnitVisiblityChange.
 */
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Keeps which units are visible to the local player.
    /// </summary>
    public class HUDUnits : HUDElement
    {
        public static HUDUnits instance;

        private readonly List<IEntityControllable> visibleUnits = new List<IEntityControllable>();

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        private void OnDestroy()
        {
            // Clears the static reference only if it still points here, so a newer instance keeps
            // its own.
            if (instance == this)
                instance = null;
        }

        public void OnUnitVisiblityChange(IEntityControllable entity, bool isVisible)
        {
            if (isVisible)
            {
                // The Contains check lists an entity at most once, however often it is reported
                // visible. Removing an entity that isn't listed changes nothing.
                if (!visibleUnits.Contains(entity))
                    visibleUnits.Add(entity);
            }
            else
            {
                visibleUnits.Remove(entity);
            }
        }
    }
}
