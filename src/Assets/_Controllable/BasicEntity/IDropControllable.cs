/*
 * Marker interface that adds nothing to IEntityControllable.
 */
namespace Assets._Controllable.BasicEntity
{
	public interface IDropControllable : IEntityControllable
	{
	}
}
