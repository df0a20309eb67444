/// <summary>
/// Visual side of heroes.
/// </summary>
public class HeroVisual : MoverVisual
{
}
