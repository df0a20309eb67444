using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// A unit created by a skill: it lives for a limited time on behalf of its owner.
	/// </summary>
	public interface ISpawnControllable : IEntityControllable
	{
		Vector3 LookAtPosition { get; set; }
		string[] Commands { get; set; }
		float LifeTime { get; }
		float LifeTimeLeft { get; }
		SpawnType TypeOfSpawn { get; }
		bool IsSelfDestruct { get; }
		IEntityControllable SpawnOwner { get; set; }
		SpawnSpecialisation SpecialistationOfSpawn { get; }
	}
}
