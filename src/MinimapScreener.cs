/*
 * Describes the minimap's world rectangle and keeps the minimap's textures in step with the game.
 * Awake publishes the rectangle and its center to MapManager, and HeightMap reads the same
 * rectangle from this instance. Every five seconds, Update points the fog drawer at the fog
 * system's texture, picks the normal or flipped background for the local hero's team, republishes
 * the minimap data to MapManager, and rescales the fog system's update frequency by the frame
 * time.
 */
using UnityEngine;
using Assets.maps;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;

public class MinimapScreener : MonoBehaviour
{
    public static MinimapScreener instance;

    public Vector2 dragScale = new Vector2(1f, 1f);
    public Vector2 clickOffset = Vector2.zero;

    public Renderer fogDrawer;
    public Texture minmapTex;
	public Texture minimapBG;
	public Texture minimapBGFlipped;

    public Transform fullViewMapPlane;
    public float pawnOffset;
    public float selectorOffset;
    public PawnDrawer pawnDrawer;
    public MinimapEffectDrawer effectDrawer;

    public Transform voiceSignEffect;

	public Vector2 mapLeftBot;
	public Vector2 mapSize;

    /// <summary>
    /// Starting at -4 makes the first refresh happen once game time passes one second.
    /// </summary>
    private float lastUpTime = -4f;
    private float fowSystemUpFreq;

    private MeshRenderer _miniMapTerrainMeshRenderer;

    void Awake()
    {
        instance = this;

        MapManager.instance.currentMapSize = mapSize;
        MapManager.instance.currentMapLeftBot = mapLeftBot;
        // Center of the rectangle at ground level; a left-bottom of (-50, -40) and a size of (100,
        // 80) give (0, 0, 0).
        MapManager.instance.currentMapMiddle3D = new Vector3(mapLeftBot.x + mapSize.x * 0.5f, 0, mapLeftBot.y + mapSize.y * 0.5f);

        //get controllers
        if (pawnDrawer == null)
        {
            pawnDrawer = gameObject.GetComponent<PawnDrawer>();
        }
        if (pawnDrawer == null)
        {
            Debug.LogWarning("Unable to find PawnDrawer!");
        }
        _miniMapTerrainMeshRenderer = fullViewMapPlane.GetComponent<MeshRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        // Raises the object tagged Selector to the plane height plus selectorOffset; that object
        // must exist in the scene.
        GameObject selector = GameObject.FindGameObjectWithTag("Selector");
        selector.transform.position = new Vector3(selector.transform.position.x,
                                                    fullViewMapPlane.position.y + selectorOffset,
                                                    selector.transform.position.z);

        // The base frequency is kept so each rescale in Update starts from the original value.
        fowSystemUpFreq = FOWSystem.instance.updateFrequency;
    }

    void OnDestroy()
    {
        instance = null;
    }

	// Update is called once per frame
	void Update () 
	{
		if (lastUpTime + 5f < Time.time)
		{
            if (fogDrawer.sharedMaterial.mainTexture != FOWSystem.instance.mTexture0)
            {
                fogDrawer.sharedMaterial.mainTexture = FOWSystem.instance.mTexture0;
            }

            lastUpTime = Time.time;

            _miniMapTerrainMeshRenderer.material.mainTexture = SelectTexture();

            fogDrawer.material.SetTexture("_UnseenTex", SelectTexture());

			// The frequency rescale after this assumes 60 frames per second: a base of 0.1 at 30
			// fps (deltaTime about 0.033) becomes 0.05, and stays 0.1 at 60 fps.
			MapManager.instance.currentMinimap = SelectTexture();
			MapManager.instance.currentMapSize = mapSize;
			MapManager.instance.currentMapLeftBot = mapLeftBot;

			//player fpscheck
	        FOWSystem.instance.updateFrequency = fowSystemUpFreq / (Time.deltaTime * 60);
		}
	}

    Texture SelectTexture()
    {
        // East's local hero gets the flipped background; with no local hero, the normal one is
        // used.
        return PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHeroTeam == Team.East
			   ? minimapBGFlipped
			   : minimapBG;
    }

    void OnDrawGizmosSelected()
    {
        DrawMapRect();
    }

    public void DrawMapRect()
    {
        Gizmos.color = Color.red;
        // Gizmo drawing a thin red box over the map rectangle at height 2.
        float x = mapLeftBot.x + 0.5f * mapSize.x;
		float y;
		float z = mapLeftBot.y + 0.5f * mapSize.y;
        
        y = 2f;

        Gizmos.DrawWireCube(new Vector3(x, y, z), new Vector3(mapSize.x, 0.01f, mapSize.y));
    }
}
