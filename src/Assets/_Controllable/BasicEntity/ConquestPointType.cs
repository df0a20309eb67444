/*
 * Names two kinds of conquest point: a plain point and a lever.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum ConquestPointType
	{
		ConquestPoint,
		Lever
	}
}
