/// <summary>
/// Values of a unit that a skill creates: how long it lives, whether it destroys itself, and the
/// skill it uses.
/// </summary>
[System.Serializable]
public class SpawnInitValues : MoveAttackerInitValues
{
	public float lifeTime;
	public bool selfDestruct;
	public string skill;
	/// <summary>
	/// The spawn is placed relative to its creator instead of at a world position.
	/// </summary>
	public bool localPositionBound;
}
