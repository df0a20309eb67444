using Assets._Controllable._EntityPreferences;

/// <summary>
/// Gives the stat panels one getter per hero stat.
/// </summary>
public interface IHeroInspectable
{
	System.Func<SimplePreference>[] GetStats();
}
