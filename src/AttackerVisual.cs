/// <summary>
/// Visual side of units that attack. The entity reads it as its AttackerVisual.
/// </summary>
public class AttackerVisual : EntityVisual
{
}
