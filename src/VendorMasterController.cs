/*
 * Controls a vendor entity that respawns after death. When a hit leaves it dead, a respawner
 * object is created under the vendor's parent. That object's MethodActivator is set to call
 * SelfRespawn after the vendor's respawn interval. The death position is stored so the vendor
 * respawns there.
 */
using UnityEngine;

using Assets._Controllable.Tower;

using Assets._AI.Controller.BasicEntity;
using Assets._Controllable.BasicEntity;



public class VendorMasterController: EntityMasterController {
	private Vector3 lastVendorPos;


	public VendorMasterController() { }



	public override IEntityControllable Entity {
		get { return Vendor; }
	}
	protected IVendorEntityControllable Vendor { get; set; }


	public override void Initialize() {
		Vendor = Singleton<NetworkManager>.instance.isMultiplayer?
			new VendorEntitySender(GetEntityComponent<VendorEntity>()) :
			(IVendorEntityControllable)GetEntityComponent<VendorEntity>();
		
		base.Initialize();
	}


	public override void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false) {
		base.HandleHit(dmg, attacker, skill, forceDmg);

		if(Vendor.State == EntityState.Dead) {
			GameObject newRespawner = new GameObject("VendorRespawner") {
				transform = {
					parent = Vendor.Trans.parent
				}
			};
			newRespawner.AddComponent<MethodActivator>().SetMethodToActivate(SelfRespawn, Vendor.RespawnInterval);

			// SelfRespawn reads this later, when the activator fires.
			lastVendorPos = Vendor.Position;
		}
	}
	private void SelfRespawn() {
		Respawn(lastVendorPos);
	}
}
