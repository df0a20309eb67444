/*
 * Tracks the one entity the local player has selected and shows it with a team-coloured
 * silhouette, a flat marker prefab parented under the entity, an attack-range ring for enemy
 * towers, and the HUD target panel (or, for spectators, the player panel and camera centering).
 * Select and SelectVendor call ClearSelection first, so at most one marker and range ring exist at
 * a time. Update runs each frame during play: it drops the selection when the marker is gone, the
 * entity dies or fog of war hides it, and it shrinks the marker toward its target scale while
 * matching its visibility to the entity's renderer. Death and local-hero respawn events also clear
 * the selection.
 */
using UnityEngine;

using Assets._Controllable.BasicEntity;
using Assets._Manager;


public class SelectionManager : Singleton<SelectionManager>
{
    public Transform selectionAllyPrefab;
    public Transform selectionEnemyPrefab;
    public Transform selectionNeutralPrefab;
    public Transform selectionInactivePrefab;
	
    public float selectionScale;
    public RangeViewerShadered rangeOfSelectionPref;

	/// <summary>
	/// Marker instance for the current selection; null when nothing is selected, and Update treats
	/// a destroyed marker as a lost selection.
	/// </summary>
	[SerializeField]
	private Transform selectionObject;
	private Renderer selectionObjectRenderer;
	/// <summary>
	/// Target X/Z size of the marker; Update shrinks the instantiated marker down to this value.
	/// </summary>
	private float selectionObjectScale;

    private IEntityControllable selectedEntity;
	public IEntityControllable SelectedEntity { get { return selectedEntity; } }
    /// <summary>
    /// Asks the local hero whether it can target the selection, so it needs PlayerManager to have a
    /// local hero set.
    /// </summary>
    public bool IsSelectedEntityEnemy { get { return PlayerManager.instance.LocalHero.CanTargetEnemy(selectedEntity); } }
    private FOWRenderers selectedEntityFOWRenderers;
	
	private RangeViewerShadered rangeViewerShadered;

	private float lastSelectionTime;

	void Start()
	{
		PlayerManager.instance.onLocalHeroSet += OnLocalHeroSet;
	}
	
    protected override void OnDestroy()
	{
		// A destroyed Unity object compares as false, so during teardown the unsubscribe is
		// skipped if PlayerManager is already gone.
		if (PlayerManager.instance)
			PlayerManager.instance.onLocalHeroSet -= OnLocalHeroSet;

		base.OnDestroy();
	}

	void OnLocalHeroSet()
	{
		// Subscribes on each local hero assignment; the respawn handler clears any selection.
		PlayerManager.instance.LocalHero.LocalEntity.onRespawn += OnLocalHeroRespawn;
	}


    void OnLocalHeroRespawn(IEntityControllable obj)
	{
        if(selectedEntity == null)
            return;

        PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = null;
        ClearSelection();
	}

	void Update()
	{
        // GameData not loaded yet, lobby cinematics are playing
        if(GameStateManager.Current.Type != GameStateType.PlayingGame || PersistentSingleton<GUIManager>.instance.GameLayout == null)
            return;

		// Unity reports a destroyed marker as null, for example after the entity it was parented
		// to is destroyed, so the HUD target and the selection are dropped.
		if(selectionObject == null)
		{
            if(!NetworkManager.instance.Spectator)
                    PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = null;

            if(selectedEntity != null) ClearSelection();
		}

        if(selectedEntity == null)
            return;

		if(selectedEntity != null)
		{
		    // A dead entity, or one whose fog-of-war renderers report it hidden, cannot stay
		    // selected; the return skips the scale and visibility updates on the now-cleared
		    // state.
		    if(selectedEntity.State == EntityState.Dead || (selectedEntityFOWRenderers != null && selectedEntityFOWRenderers.isVisible == false))
		    {
                if(!NetworkManager.instance.Spectator)
                    PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = null;
                
                ClearSelection();
                return;
		    }
		}

        // The marker is shown only while the entity's main renderer is enabled.
        if (selectedEntity != null && selectedEntity.MainRenderer.enabled != selectionObjectRenderer.enabled)
			selectionObjectRenderer.enabled = selectedEntity.MainRenderer.enabled;

        // Shrink-in animation: with selectionScale 1 and a building of Radius 2 the target is 2
        // and the marker starts at 3.5, so it loses 0.25 per frame and stops after six frames at
        // exactly 2.
        if (selectionObject.localScale.x > selectionObjectScale)
            selectionObject.localScale = new Vector3(selectionObject.localScale.x - 0.25f, 0.01f, selectionObject.localScale.z - 0.25f);
	
        if(selectedEntity != null && selectionObjectRenderer.enabled != selectedEntity.MainRenderer.enabled)
			selectionObjectRenderer.enabled = selectedEntity.MainRenderer.enabled;
	}

    /// <summary>
    /// Vendors get the neutral marker with a fixed target scale of 1, starting at 1.75; no
    /// silhouette, HUD target, fog-of-war lookup or death subscription is set up for them.
    /// </summary>
    public void SelectVendor(VendorEntity vendor)
    {
        ClearSelection();

        if(vendor == null)
            return;

        selectedEntity = vendor;

        selectionObject = (Transform)Instantiate(selectionNeutralPrefab);

        selectionObjectScale = 1f;
        selectionObject.parent = vendor.gameObject.transform;
        selectionObject.rotation = Quaternion.identity;
        selectionObject.localPosition = new Vector3(0, 0.05f, 0);
        selectionObject.localScale = new Vector3(selectionObjectScale * 1.75f, 0.01f, selectionObjectScale * 1.75f);
        selectionObjectRenderer = selectionObject.renderer;
    }
    /// <summary>
    /// Replaces the selection; with active false, entities outside the local hero's team get the
    /// inactive marker instead of the enemy one.
    /// </summary>
    public void Select(IEntityControllable entity, bool active = true)
    {
        ClearSelection();

        if(entity == null)
            return;

        selectedEntity = entity;
        selectedEntityFOWRenderers = entity.Trans.GetComponent<FOWRenderers>();
        // Removed again in OnEntityDeath when this entity dies.
        selectedEntity.LocalEntity.onDeath += OnEntityDeath;

        if(selectedEntity != null)
        {
            // The silhouette uses the entity's team colour, or gray if it cannot be targeted, at
            // alpha 0.8.
            Color color = selectedEntity.LocalEntity.TeamColor;

            if (selectedEntity.IsTargetable == false)
                color = Color.gray;

            color.a = 0.8f;
            SilhouetteController.instance.AddSilhouette(selectedEntity.LocalEntity.MainRendererComponent, color);
        }
        
        if(active)
        {
            if(entity.EntityTeam == PlayerManager.instance.LocalHeroTeam)
                selectionObject = (Transform)Instantiate(selectionAllyPrefab);
            else
                selectionObject = (Transform)Instantiate(selectionEnemyPrefab);
        }
        else
        {
            if(entity.EntityTeam == PlayerManager.instance.LocalHeroTeam)
                selectionObject = (Transform)Instantiate(selectionAllyPrefab);
            else
                selectionObject = (Transform)Instantiate(selectionInactivePrefab);
        }

        // Spectators have no target panel, so the selection drives the player HUD and the camera
        // centres on the entity.
        if(NetworkManager.instance.Spectator)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HudPlayer.SelectEntity(entity);
            CameraController.instance.SetCenteringOnEntity(entity, 0);
        }
        else
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = entity;
        }

        // Only buildings get a non-zero target scale (selectionScale times Radius); for other
        // entities both the target and the starting size are zero.
        selectionObjectScale = selectionScale * (entity.IsBuilding ? entity.Radius : 0);
        selectionObject.parent = entity.Trans;
        selectionObject.rotation = Quaternion.identity;
        selectionObject.localPosition = new Vector3(0, 0.05f, 0);
        selectionObject.localScale = new Vector3(selectionObjectScale * 1.75f, 0.01f, selectionObjectScale * 1.75f);
		selectionObjectRenderer = selectionObject.renderer;

        // Enemy towers also show their attack range; the entity is cast to IAttackerControllable
        // for Init, which throws if it does not implement it.
        if(entity.EntityType == EType.Tower && entity.EntityTeam != PlayerManager.instance.LocalHeroTeam)
        {
            rangeViewerShadered = (RangeViewerShadered)Instantiate(rangeOfSelectionPref);
            rangeViewerShadered.Init( (IAttackerControllable)entity );
        }

		lastSelectionTime = Time.time;
    }
	
    /// <summary>
    /// Can be called with nothing selected, since each step checks for null; the silhouette is
    /// removed before the reference is cleared because it is looked up through the entity.
    /// </summary>
    public void ClearSelection()
	{
        if(selectedEntity != null)
        {
            SilhouetteController.instance.RemoveSilhouette(selectedEntity.LocalEntity.MainRendererComponent);
        }

        if(selectedEntity != null)
        {
            selectedEntity = null;
        }
        selectedEntityFOWRenderers = null;

        if(selectionObject != null)
        {
            Destroy(selectionObject.gameObject);
            selectionObject = null;

        }

		if(rangeViewerShadered != null)
		{
			Destroy(rangeViewerShadered.gameObject);
			rangeViewerShadered = null;
		}
	}
    /// <summary>
    /// The handler can still be attached to an entity selected earlier, so only a match with the
    /// current selection clears it.
    /// </summary>
    void OnEntityDeath(IEntityControllable entity)
	{
		// Unregister as we are not going to care anymore.
        entity.LocalEntity.onDeath -= OnEntityDeath;

        if(selectedEntity == entity)
            ClearSelection();
	}
}
