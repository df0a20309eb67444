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
	/// SKILL1 to SKILL4 cast the attacker's skill of that index where the table aims it.
	/// </summary>
	protected override Hashtable PlayAction(Hashtable hashtable)
	{
		if (hashtable.ContainsKey((byte)Action.KEY))
		{
			byte key = (byte)hashtable[(byte)Action.KEY];
			if (key >= (byte)Action.SKILL1 && key <= (byte)Action.SKILL4)
			{
				Skill skill = Attacker.GetSkill(key - (byte)Action.SKILL1);
				if (skill != null)
				{
					SkillParams param = GetSkillData(hashtable);
					Attacker.UseSkill(skill, param);
				}
			}
		}
		return base.PlayAction(hashtable);
	}

	public override void Respawn(UnityEngine.Vector3 pos)
	{
		Attacker.AttackTarget = null;
		base.Respawn(pos);
	}
}
