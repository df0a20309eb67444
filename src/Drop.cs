/*
 * Makes a drop that can be picked up by clicking it. The click counts only if the local hero is in
 * range and the drop is not dead. It then sends a pickup request through the input dispatcher and
 * deactivates the drop.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Manager;
using UnityEngine;

public class Drop : Entity, IDropControllable
{
    public string dropName;

    public override void Awake()
    {
        base.Awake();
    }

    public override void ReactOnClick(Vector3 pos)
    {
        base.ReactOnClick(pos);

        if (HasInRange(PlayerManager.instance.LocalHero))
        {
            if (State != EntityState.Dead)
            {
                PlayerManager.InputDispatcher.PickUpDrop(this);
                Active = false;
            }
        }
    }
}
