/// <summary>
/// Visual side of units that walk; it also serves as their AttackerVisual.
/// </summary>
public class MoverVisual : AttackerVisual
{
}
