namespace Assets._Visuals
{
	/// <summary>
	/// Visual of a vendor entity; it shows like any other entity.
	/// </summary>
	public class VendorVisual : EntityVisual
	{
	}
}
