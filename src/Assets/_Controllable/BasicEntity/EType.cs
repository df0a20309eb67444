/*
 * The kind of an entity, stored as a byte. Entity.IsBuilding counts Tower, TOWER, Base,
 * HealingTower and BridgeSupport as buildings.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum EType : byte
	{
		None,
		Hero,
		Minion,
		Monster,
		Tower,
		TOWER,
		Base,
		Spawn,
		Siege,
		Bot,
		Worker,
		Commander,
		Chest,
		ChestVendor,
		Vendor,
		ConquestPoint,
		HealingTower,
		BridgeSupport,
		Activator
	}
}
