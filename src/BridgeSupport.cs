/*
 * A bridge support is an entity that only heroes can target. Only hits without a skill damage it:
 * a skill hit returns 0 without reaching the base damage handling.
 */
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable;

using Assets._Network;
using Assets._Common._Containers;
using Assets._Controllable._EntityPreferences;
using Assets._Common;
using _GUI._Daikon.HUD;

public class BridgeSupport :  Entity, IEntityControllable, IBridgeSupportControllable
{
	public EntityInitValues initData;

	public BridgeSupport() : base() { }


	public override void Awake()
	{
		base.Awake();
		EntityType = EType.BridgeSupport;
	}

	public override bool IsTargetableBy(IEntityControllable attacker)
	{
		return attacker.EntityType == EType.Hero && base.IsTargetableBy(attacker);
	}

	public override float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
	{
		if (skill == null)
			return base.ReceiveHit(dmg, attacker, null);
		else return 0;
	}
}
