/*
 * A spawn that sits on a followed entity as a shield whose life and visibility can track mana. The
 * followed entity's id comes from the first command string, and each update snaps the shield onto
 * that entity. The shield is ended with a large negative support value when that entity dies, or,
 * in ManaNDestroy mode, when its mana drops below 10. In ManaNHide mode, the owner's mana fraction
 * is checked once per shieldHideRefreshInterval and toggles the hidden flag, which makes the
 * shield untargetable. Its click collider is disabled, and ShieldVisual drives its visuals.
 */
using UnityEngine;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Manager;
using Assets._Visuals;

public class Shield: SimpleSpawn
{
    public const float shieldHideRefreshInterval = 1.0f;

    public enum ShieldFollowType
    {
        Life, //default old one, spawn health depends on this hero's health
        ManaNHide, //spawn health depends on this hero's total mana, and shield is hidden unless hero's current mana > some treshold; circle around hero must be visible
        ManaNDestroy, //same as above, only destroy on low mana insted of hiding
    }

    public ShieldFollowType followType;
    public float manaHideTreshold = 0.001f;
    public float manaShowTreshold = 0.002f;

    private string[] commands;
    private IEntityControllable target;
    private float nextHideRefreshTime;

    private bool hidden = false;
    protected ShieldVisual shieldVisual;

    public Shield()
        : base()
    {
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);
        // Disables the click collider so the shield cannot be picked by clicking it.
        if (clickableObject != null && clickableObject.collider != null)
        {
            clickableObject.collider.enabled = false;
        }
    }
    public override void PostInitialize()
    {
        base.PostInitialize();

        // Records MaxLife - 1 as already lost right after setup.
        Controller.SetLostEntityLife(MaxLife - 1);
        // A missing owner, or one on another team, is only logged; setup continues.
        if (SpawnOwner == null || EntityTeam != SpawnOwner.EntityTeam)
        {
            Debug.LogError("Different team than owner in " + name);
        }
    }

    protected override void InitVisuals(EntityInitValues initVals)
    {
        entityVisual = this.AddComponentIfMissing<ShieldVisual>().Initialize(this, initVals);
        // Keeps a typed reference to the same component stored in entityVisual.
        shieldVisual = (ShieldVisual) entityVisual;
    }

    public override string[] Commands
    {
        get
        {
            return commands;
        }
        set
        {
            commands = value;
            int sisterId;
            // commands[0] is the followed entity's id; a parse failure logs the error and leaves
            // target as it was.
            if (!int.TryParse(commands[0], out sisterId))
            {
                Debug.LogError("Unable to parse command[0]!! " + commands[0]);
            }
            else
            {
                target = EntityManager.instance.GetEntity(sisterId);
            }
        }
    }

    public bool IsTargetAlive
    {
        get
        {
            return target == null || target.State != EntityState.Dead;
        }
    }

    public override void UpdateEntity(bool updateState)
    {
        base.UpdateEntity(updateState);
        if (target == null)
        {
            return;
        }

        // Snapped to the target on every update, with no easing.
        Controller.Entity.Position = target.Position;
        // The ManaNDestroy test reads the followed entity's mana as an absolute amount below 10,
        // casting that entity to IHeroControllable.
        if (target.State == EntityState.Dead || 
           (followType == ShieldFollowType.ManaNDestroy) && ((IHeroControllable)target).Mana < 10)
        {
            // Applies -100000 as support from the owner to bring the shield's life down.
            Controller.HandleSupport(-100000f, (IAttackerControllable)SpawnOwner, null);
        }
        else if (followType == ShieldFollowType.ManaNHide && nextHideRefreshTime < Time.time)
        {
            nextHideRefreshTime = Time.time + shieldHideRefreshInterval;

            IHeroControllable owner = (IHeroControllable)SpawnOwner;
            // This is the fraction of the owner's mana, not of the followed entity's mana; if it
            // comes out NaN, neither comparison below holds and the state stays.
            float manaPercent = owner.Mana / owner.MaxMana;

            // Two thresholds give hysteresis: below 0.001 hides and above 0.002 shows, while a
            // fraction such as 0.0015 keeps the current state.
            if (manaPercent > manaShowTreshold && hidden)
            {
                hidden = false;
            }
            if (manaPercent < manaHideTreshold && !hidden)
            {
                hidden = true;
            }
        }
    }

    public override SpawnSpecialisation SpecialistationOfSpawn
    {
        get
        {
            return SpawnSpecialisation.Shield;
        }
    }

    public override bool DistributeBody(float startAt)
    {
        // Sinks the body by 1.01 per call and reports true without running the base body handling.
        Position += new Vector3(0, -1.01f, 0);
        return true;
    }

    public override bool IsTargetable
    {
        get
        {
            // A hidden shield cannot be targeted, even when the base flag allows it.
            return base.IsTargetable && !hidden;
        }
        set
        {
            base.IsTargetable = value;
        }
    }

    public bool Hidden
    {
        get
        {
            return hidden;
        }
    }
}
