namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// Marks objects that the debug tools may switch on and off in a test map.
	/// </summary>
	public interface ITestable
	{
	}
}
