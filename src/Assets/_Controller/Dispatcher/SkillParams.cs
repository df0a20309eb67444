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

		public SkillParams(Vector3 targetPosition)
		{
			this.targetPosition = targetPosition;
		}

		public SkillParams(Vector3 startPosition, Vector3 endPosition)
		{
			this.startPosition = startPosition;
			this.endPosition = endPosition;
		}

		public SkillParams(Vector3[] points)
		{
			this.points = points;
		}
	}
}
