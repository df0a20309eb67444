using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// Master rules of an activator: it casts each of its skills when what the skill's name says
/// happens. The hit skill at whoever hits it, the seen skill at a hero that sees it, the seen and
/// selected skill at the local hero while it is selected and seen, the line skill at a unit on
/// its line. A skill is cast again only once its cooldown has passed.
/// </summary>
public class EntityActivatorMasterController : AttackerMasterController
{
	public override IEntityControllable Entity
	{
		get { return Activator; }
	}

	protected override IAttackerControllable Attacker
	{
		get { return Activator; }
	}

	protected IEntityActivatorControllable Activator { get; set; }

	public override void Initialize()
	{
		Activator = Singleton<NetworkManager>.instance.isMultiplayer ?
			new EntityActivatorSender(GetEntityComponent<EntityActivator>()) :
			(IEntityActivatorControllable)GetEntityComponent<EntityActivator>();

		base.Initialize();
	}

	protected override bool CanAutoTarget()
	{
		return false;
	}

	protected override void Update()
	{
		base.Update();
		if (!isInitialized || !Activator.IsAlive)
			return;

		EntityActivator activator = (EntityActivator)Activator.LocalEntity;
		IHeroControllable seer = EntityManager.instance.GetEntitiesOfType(EType.Hero).OfType<IHeroControllable>()
			.FirstOrDefault(hero => hero.IsAlive && hero.HasInVisibilityRange(Activator));
		Cast(Activator.SkillOnSee, seer);

		IHeroControllable local = PlayerManager.instance.LocalHero;
		if (SelectionManager.instance != null && SelectionManager.instance.SelectedEntity == (IEntityControllable)activator && local != null && local.HasInVisibilityRange(Activator))
			Cast(Activator.SkillOnSelectAndSee, local);

		Vector2 begin = activator.lineActivationBegin, end = activator.lineActivationEnd;
		Entity crossing = EntityManager.instance.GetAllEntities()
			.FirstOrDefault(e => e.IsAlive && e.IsMover && DistanceToLine(e.QuadTreePosition, begin, end) <= activator.lineActivationWidth * 0.5f);
		Cast(Activator.SkillOnLineColide, crossing);
	}

	public override void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false)
	{
		base.HandleHit(dmg, attacker, skill, forceDmg);
		if (Activator.IsAlive)
			Cast(Activator.SkillOnHit, attacker);
	}

	private void Cast(Skill skill, IEntityControllable target)
	{
		if (skill == null || target == null || !skill.IsActivable)
			return;
		Activator.UseSkill(skill, SkillParams.At(Activator, target));
	}

	private static float DistanceToLine(Vector2 point, Vector2 begin, Vector2 end)
	{
		Vector2 line = end - begin;
		float along = line.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(point - begin, line) / line.sqrMagnitude) : 0f;
		return (point - (begin + line * along)).magnitude;
	}
}
