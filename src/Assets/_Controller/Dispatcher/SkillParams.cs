using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
	/// <summary>
	/// Where a skill is aimed: an entity, a point, a line or a drawn curve, as its targeting type
	/// needs.
	/// </summary>
	public class SkillParams
	{
		public IEntityControllable targetEntity;
		public Vector3 targetPosition;
		public Vector3 startPosition;
		public Vector3 endPosition;
		public Vector3[] points;

		public SkillParams()
		{
		}

		public SkillParams(IEntityControllable targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		/// <summary>
		/// Aimed at target from caster, whatever the skill's targeting type: the target, its place, a
		/// line from the caster to it, and a curve through it.
		/// </summary>
		public static SkillParams At(IEntityControllable caster, IEntityControllable target)
		{
			SkillParams param = new SkillParams(target);
			param.targetPosition = target.Position;
			param.startPosition = caster.Position;
			param.endPosition = target.Position;
			param.points = new[] { target.Position };
			return param;
		}
	}
}
