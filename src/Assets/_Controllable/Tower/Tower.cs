/*
 * Runs a defensive tower entity. On initialization it drops null entries from its chain of
 * preceding towers and, when bundle loading is on, requests a normal and a destroyed skin through
 * callbacks. The normal skin replaces the child named "Skin", and the destroyed one is kept for
 * death. Death swaps in the destroyed form, either on the state change or, if that skin arrives
 * later, in its load callback. Below half life a burning effect is attached once, and the tower
 * only becomes targetable after a preceding tower has fallen.
 */
using System.Linq;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Assets._Animations;
using Assets._Controller;
using Assets._Manager;
using _GUI._Daikon.HUD;


namespace Assets._Controllable.Tower
{
    public class Tower : Attacker, ITowerChainable, ITowerControllable, ITestable
    {
        public bool LoadSkinsFromBundle = true;

        /// <summary>
        /// destructedPrefab is overwritten by the destroyed skin from the bundle; while it is null,
        /// death shows no destroyed form.
        /// </summary>
        public Transform destructedPrefab, explosionPrefab, burningPrefab;
        public Tower[] previousTower;
        public int towerInitId;

        /// <summary>
        /// Holds the spawned burning effect; once it is set, UpdateEntity spawns no second one.
        /// </summary>
        private Transform burningObject;

        protected TowerVisual towerVisual;

        public Entity[] PreviousTower
        {
            get { return previousTower; }
        }

        public override void Awake()
        {
            base.Awake();

            EntityType = EType.Tower;
        }

        public override void Initialize(IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
        {
            base.Initialize(controller, initValues, team, entityId);

            previousTower = previousTower.RemoveNulls();

            if (LoadSkinsFromBundle)
            {
                // Both loads finish through callbacks, so the skins can appear after Initialize
                // returns; the second bundle name is the first with "Destroyed" appended.
                DataLoader.instance.LoadSkinFromBundle("Skin" + initValues.dataPackage, OnModelLoaded);
                DataLoader.instance.LoadSkinFromBundle("Skin" + initValues.dataPackage + "Destroyed", OnModelDestroyedLoad);
            }
        }

        protected override void InitVisuals(EntityInitValues initVals)
        {
            entityVisual = this.AddComponentIfMissing<TowerVisual>().Initialize(this, initVals);
            towerVisual = entityVisual as TowerVisual;
            attackerVisual = entityVisual as AttackerVisual;
        }

        void OnModelLoaded(GameObject model, GameObject weapon, object data)
        {
            // The loaded model takes the placeholder's place with zero local offset and rotation,
            // and the animation controller and click handler are re-read because they now live on
            // the new model.
            Transform placeholderModel = transform.FindChild("Skin");

            Transform prefab = model.transform;
            Destroy(placeholderModel.gameObject);

            prefab.parent = transform;
            prefab.localPosition = Vector3.zero;
            prefab.localRotation = Quaternion.Euler(Vector3.zero);

            animationController = prefab.GetComponent<AbstractAnimationController>();
            clickableObject = prefab.GetComponentInChildren<ClickableObject>();

            if (clickableObject)
                clickableObject.onClick = ReactOnClick;

            UpdateRendering();
        }

        void OnModelDestroyedLoad(GameObject model, GameObject weapon, object data)
        {
            if (model != null)
                destructedPrefab = model.transform;
            else
                Debug.LogError("Null model transform");

            // Covers a tower that died before this load finished: OnStateChange found no destroyed
            // prefab then and did nothing.
            if (state == EntityState.Dead)
                ChangeToDestroyedForm();
        }

        protected override void OnStateChange(EntityState before, EntityState after)
        {
            base.OnStateChange(before, after);

            if (after == EntityState.Dead)
                ChangeToDestroyedForm();
        }

        void ChangeToDestroyedForm()
        {
            if (destructedPrefab == null)
                return;

            Instantiate(explosionPrefab, Position, Rotation);
            Instantiate(destructedPrefab, Position, Rotation);

            // Only the main renderer is hidden; the explosion and the destroyed model are separate
            // instances at the tower's position and rotation.
            MainRenderer.enabled = false;
        }

        public override void UpdateEntity(bool updateState)
        {
            base.UpdateEntity(updateState);

            // E.g. 400 of 1000 life gives 0.4, so the burning effect spawns at the shoot offset
            // and is parented to follow the tower.
            if (Life / MaxLife < 0.5f && burningObject == null)
            {
                burningObject = (Transform)Instantiate(burningPrefab, Position + ShootOffset, Quaternion.identity);
                burningObject.parent = trans;
            }
        }

        public override bool IsTargetable
        {
            get
            {
                // A chained tower is targetable only if it has no preceding towers or at least one
                // of them is dead.
                return base.IsTargetable && (previousTower.Length == 0 || previousTower.Any(tower => tower.State == EntityState.Dead));
            }

            set
            {
                base.IsTargetable = value;
            }
        }

        /// <summary>
        /// Empty override: towers issue no call for help.
        /// </summary>
        protected override void CallForHelp()
        {
        }

        public void TestMe()
        {
            foreach (Tower tower in previousTower)
            {
                if (tower == null)
                {
                    Debug.LogError("Null tower in Tower.previousTower ", gameObject);
                }
            }
        }
    }
}
