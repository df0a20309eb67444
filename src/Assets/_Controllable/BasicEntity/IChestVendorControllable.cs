/*
 * A chest vendor with a range, an update interval and a shop. For each entity it tracks whether
 * its chest is open and when that entity may next open it, and callers can subscribe to the
 * chest-close event and unsubscribe from it.
 */
using Assets._Shop;

namespace Assets._Controllable.BasicEntity
{
	public interface IChestVendorControllable : IEntityControllable
	{
		float Range { get; }
		float UpdateInterval { get; }
		ChestShop ChestShop { get; }
		bool GetIsOpenedForEntity(IEntityControllable entity);
		void SetIsOpenedForEntity(IEntityControllable entity, bool value);
		int GetNextOpenTimeForEntity(IEntityControllable entity);
		void SetNextOpenTimeForEntity(IEntityControllable entity, int time);
		void AddOnCloseChestEvent(ChestVendor.ChestCloseForEntity onChestClosed);
		void RemoveOnCloseChestEvent(ChestVendor.ChestCloseForEntity onChestClosed);
	}
}
