/// <summary>
/// Values of units that walk.
/// </summary>
[System.Serializable]
public class MoveAttackerInitValues : AttackerInitValues
{
	public float moveSpeed;
}
