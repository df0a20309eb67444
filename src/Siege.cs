/*
 * A siege engine that a nearby allied hero fires by aiming at a point, gated by workers at its
 * workstation and by the skill's cooldown. Initialize builds the siege skill at level 1. A click,
 * or a poll every 0.3 seconds while the engine is selected, runs TryToFireSiege. When its checks
 * pass, the viewfinder starts targeting, and the chosen point comes back through OnSiegeEnd to
 * SiegeShootRequest. That call plays the fire animation and blocks further targeting for the
 * cooldown, and state changes into and out of Destroyed swap between the normal and destroyed
 * meshes.
 */
using UnityEngine;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Controller.Basic;
using Assets._Controller.Support.Spawn;
using Assets._Controller.Support.Tower;
using Assets._Utilities;
using Assets._Visuals;
using Assets._Manager;
using Assets._Client;
using Assets._Quest;
using Pathfinding;

public class Siege : Attacker, IAttackerControllable, ISiegeControllable {

    public string siegeSkillName;
    public GameObject destroyedMesh;
    private Skill siegeSkill;
    private WorkStation workstation;
    /// <summary>
    /// Time.time before which no new targeting starts; each shot sets it to the current time plus
    /// the skill cooldown.
    /// </summary>
    private float blockUntilTime = 0;
    private float lastUpdate;
    private float updateInterval = 0.3f;
    private bool enteredSiege = false;
    public delegate void OnSiegeFireEnd(float coolDownTime);
    private OnSiegeFireEnd siegeFireEndDelegate;

    public override void Awake()
    {
        base.Awake();

        EntityType = EType.Siege;

        // Without a WorkStation component this stays null, and TryToFireSiege then never starts
        // targeting.
        workstation = GetComponent<WorkStation>();
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);

        //init skill.
        siegeSkill = SkillManager.CreateSkill(siegeSkillName, this);
        // Always level 1, independent of the entity's level.
        siegeSkill.Level = 1;
    }

    /// <summary>
    /// The siege skill is the engine's one skill, in the first slot, as its actions send it.
    /// </summary>
    public override int FindSkillId(Skill skill)
    {
        return skill == siegeSkill ? 0 : -1;
    }

    public override Skill GetSkill(int id)
    {
        return id == 0 ? siegeSkill : null;
    }

    public Skill SiegeSkill
    {
        get { return siegeSkill; }
    }

    public void SiegeShootRequest(Vector3 pos)
    {
        ((SiegeAnimationController)animationController).Fire(siegeSkill, pos);

        // With a CoolDown of 8 fired at Time.time 100, targeting stays blocked until after 108.
        blockUntilTime = Time.time + siegeSkill.CoolDown;
    }

    public override void ReactOnClick(Vector3 pos)
    {
        // Ignored before initialization, and when the local hero is this very entity.
        if (!Inited || (PlayerManager.instance.LocalHero.Id == Id))
            return;

        base.ReactOnClick(pos);
        TryToFireSiege(); 
    }
   
    private void TryToFireSiege()
    {
        if (workstation == null || workstation.NumberOfWorkers < 1)
        {
            return;
        }

        // All four conditions must hold: within 2 units, same team, not destroyed, and the
        // cooldown over.
        if ((PlayerManager.instance.LocalHero.Position - Position).magnitude < 2 /*is on range */ &&
            PlayerManager.instance.LocalHero.EntityTeam == EntityTeam /*is ally entity */ &&
            State != EntityState.Destroyed /*is living*/ &&
            Time.time > blockUntilTime) /*is not sealed from attack*/
        {
            SiegeViewfinder.instance.StartTargeting(OnSiegeEnd, this);
        }
    }
    private void OnSiegeEnd(Vector3 pos)
    {
        // The engine may have been destroyed while targeting ran; in that case no shot is fired.
        if (State != EntityState.Destroyed)
            SiegeShootRequest(pos);
    }
    private void Update()
    {
        // Throttled to once per updateInterval of 0.3 seconds, and it only proceeds while this
        // engine is the selected entity.
        if (Time.time > lastUpdate + updateInterval)
        {
            lastUpdate = Time.time;
            if(!(SelectionManager.instance.SelectedEntity == (IEntityControllable)this))
                return;
            TryToFireSiege();
        }
    }

    protected override void OnStateChange(EntityState before, EntityState after)
    {
        base.OnStateChange(before, after);

        if (after == EntityState.Destroyed)
        {
            MainRenderer.gameObject.SetActive(false);
            destroyedMesh.gameObject.SetActive(true);
        }
        //if spawn siege was destroyed
        if (before == EntityState.Destroyed)
        {
            MainRenderer.gameObject.SetActive(true);
            destroyedMesh.gameObject.SetActive(false);
        }
    }

    public void AddSiegeFireEnd(OnSiegeFireEnd siegeFireEndDelegate)
    {
        // Adds to the multicast delegate; handlers added earlier stay registered.
        this.siegeFireEndDelegate += siegeFireEndDelegate;
    }

    public void UseSkill(Vector3 position)
    {
        Debug.Log("position: " + position + " siegeSkill: " + SiegeSkill.SkillName);
        // Activates the skill at the given point directly, with no cooldown or worker check here.
        this.siegeSkill.Activate(position);
    }
}
