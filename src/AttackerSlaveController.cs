using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using ExitGames.Client.Photon;

/// <summary>
/// Client copy of a fighting unit: adds the attack target and the skill casts the master sends.
/// </summary>
public abstract class AttackerSlaveController : EntitySlaveController
{
	protected abstract IAttackerControllable Attacker { get; }

	protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue)
	{
		hashtable = base.UpdateProperties(hashtable, overdue);

		if (hashtable.ContainsKey((byte)Property.ATTACK_TARGET))
		{
			int targetId = (int)hashtable[(byte)Property.ATTACK_TARGET];
			// -1 clears the target.
			Attacker.AttackTarget = targetId == -1 || EntityManager.instance == null ? null : EntityManager.instance.GetEntity(targetId);
		}

		return hashtable;
	}

	/// <summary>
	/// A skill cast: the attacker's skill of the sent id, aimed where the table aims it.
	/// </summary>
	protected override Hashtable PlayAction(Hashtable hashtable)
	{
		if (hashtable.ContainsKey((byte)Action.KEY) && (byte)hashtable[(byte)Action.KEY] == (byte)Action.SKILL1)
		{
			Skill skill = Attacker.GetSkill((int)hashtable[(byte)Action.SKILL_ID]);
			if (skill != null)
				Attacker.UseSkill(skill, GetSkillData(hashtable));
		}
		return base.PlayAction(hashtable);
	}

	public override void Respawn(UnityEngine.Vector3 pos)
	{
		Attacker.AttackTarget = null;
		base.Respawn(pos);
	}
}
