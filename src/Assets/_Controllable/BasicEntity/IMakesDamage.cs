namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// A skill or effect whose damage can be read before it is dealt.
	/// </summary>
	public interface IMakesDamage
	{
		float Damage { get; }
	}
}
