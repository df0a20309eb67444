/// <summary>
/// Visual side of towers.
/// </summary>
public class TowerVisual : AttackerVisual
{
}
