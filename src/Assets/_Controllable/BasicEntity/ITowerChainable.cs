namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// Marks entities that take part in a chain of towers guarding a lane.
	/// </summary>
	public interface ITowerChainable
	{
	}
}
