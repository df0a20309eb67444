/*
 * A moving unit that also carries a start position and team data.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	public interface ICommanderControllable : IMoverControllable
	{
		Vector3 StartPosition { get; }
		CommanderTeamData TeamData { get; }
	}
}
