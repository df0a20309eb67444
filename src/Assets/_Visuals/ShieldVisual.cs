namespace Assets._Visuals
{
	/// <summary>
	/// Visual of a shield entity; it shows like any other entity.
	/// </summary>
	public class ShieldVisual : EntityVisual
	{
	}
}
