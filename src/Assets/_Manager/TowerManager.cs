/*
 * Declares TowerManager as a Singleton subclass with no members of its own.
 */
using Assets._Controllable.Tower;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;

namespace Assets._Manager
{
	public class TowerManager : Singleton<TowerManager>
	{
	}
}
