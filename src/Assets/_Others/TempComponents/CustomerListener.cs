/*
 * Opens and closes a vendor's shop for one hero by polling their distance, throttled to
 * UpdateInterval seconds, and does nothing until Setup has supplied both references or while the
 * map is in DeathMatch. Being in range opens the shop only while the summary HUD is hidden;
 * leaving range, or the summary HUD appearing, closes it. OnTargetChange closes the shop when the
 * hero targets something other than this vendor while out of range, and SelfRemove unsubscribes it
 * from the hero's onTargetChange and destroys the component.
 */
using Assets._Controllable.BasicEntity;
using Assets.maps;
using UnityEngine;

namespace Assets._Others.TempComponents
{
    public class CustomerListener : MonoBehaviour
    {
        private Attacker _hero;
        private VendorEntity _vendor;
        private bool _hasInRange = false;
        /// <summary>
        /// Reset to zero in Setup so a reused component does not wait on an earlier poll time.
        /// </summary>
        private float _lastUpdateTime = 0;

        public float UpdateInterval = 0.1f;

        public void Setup(Attacker hero, VendorEntity vendor)
        {
            this._hero = hero;
            this._vendor = vendor;
            this._lastUpdateTime = 0;
        }

        public void Update()
        {
            if (_hero == null || _vendor == null || MapManager.instance.LastLoadedMap.gameMode == GameMode.DeathMatch || Time.time < _lastUpdateTime + UpdateInterval)
                return;
            _lastUpdateTime = Time.time;
            this._hasInRange = _vendor.HasInRange(_hero, _vendor.VendorShopRange);
            if (_hasInRange && !_vendor.IsShopOpened && GUIManager.instance.GameLayout != null && !GUIManager.instance.GameLayout.HUDSummary.IsVisible)
                this._vendor.OpenShop(this);
            else if ((_hasInRange == false && _vendor.IsShopOpened) ||
            (GUIManager.instance.GameLayout != null && GUIManager.instance.GameLayout.HUDSummary.IsVisible))
                this._vendor.CloseShop(this);
        }

        public void OnTargetChange(IEntityControllable target)
        {
            if (target != this._vendor && _vendor.HasInRange(_hero, _vendor.VendorShopRange) == false)
            {
                _vendor.CloseShop(this);
            }
        }

        public void SelfRemove()
        {
            _hero.onTargetChange -= OnTargetChange;
            Destroy(this);
        }
    }
}
