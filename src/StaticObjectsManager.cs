using UnityEngine;

using System.Collections;
using System;

/// <summary>
/// Manager for static objects.
/// </summary>
/// Split static scene objects into areas this makes visibility occlusion possible.
public class StaticObjectsManager : MonoBehaviour 
{	
	public delegate void OnLoadFinish();
	public static string CurrentMainSceneName = string.Empty;
	
	public event OnLoadFinish onLoadFinish;
	/// <summary>
	/// The static object. Use can choose between static objects and split scenes.
	/// </summary>
	public GameObject[] staticObjects;
	/// <summary>
	/// The prefabs in scenes.
	/// </summary>
	public string[] prefabsInScenes;

	private static string[] prefabsInScenesForDelete;

	/// <summary>
	/// The size of the split areas.
	/// </summary>
	/// Only need to assign if prefabs are not assigned, which mean the scene should be spawned.
	public Vector2 splitAreaSize = Vector2.one;
	/// <summary>
	/// The split count.
	/// </summary>
	/// Only need to assing if prefabs are not assigned, which mean the scene should be spawned.
	public Vector2 splitCount = Vector2.one;
	public bool spawnLog = true;
	public float afterLoadSceneWaitTime = 0.1f;
	public float minHeight;
	public float maxHeight;

	public Texture2D sceneHeightMap;


	private int spawnCounter;
	private bool ableToLoad;
	private float startLoadTime = float.PositiveInfinity;
	
	//Name of current main scene, to spawn actual splitted scenes
	private string mainSceneName;


	private void Awake()
	{
	}

	/// <summary>
	/// Chunk loading starts afterLoadSceneWaitTime seconds after a level load. The static copy
	/// exists because the console command is static, and it always holds the names from the most
	/// recently loaded manager.
	/// </summary>
	private void OnLevelWasLoaded(int lvl)
	{
		startLoadTime = Time.time + afterLoadSceneWaitTime;
		ableToLoad = true;

		DebugConsole.RegisterCommand("unloadmap", UnloadStatic);
		prefabsInScenesForDelete = prefabsInScenes;
	}

	private static object UnloadStatic(string[] args)
	{
		foreach(string s in prefabsInScenesForDelete)
		{
			GameObject g = GameObject.Find(s);
			if(g != null)
			{
				Destroy(g);
			}
		}
		return "scenes removed";
	}

	/// <summary>
	/// Updates one scene in each frame.
	/// </summary>
	private void Update()
	{
		// ableToLoad is false while a chunk loads, so chunks load one at a time in index order.
		if (startLoadTime < Time.time && ableToLoad && spawnCounter < prefabsInScenes.Length)
		{
			StartCoroutine(SceneUpdate());
		}

		//If scne counter is larger than spawnable scenes
		//Call onLoadFinish
		if (spawnCounter >= prefabsInScenes.Length)
		{
			FOWSystem.instance.RecreateGrid();
			if (sceneHeightMap != null)
			{
				// A height map texture takes priority. Without one, the height map is rebuilt from
				// the Ground, Water and Heightmap layers.
				HeightMap.LoadFromTexture(sceneHeightMap, minHeight, maxHeight);
			}
			else
			{
				LayerMask layerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Water")) | (1 << LayerMask.NameToLayer("Heightmap"));
				HeightMap.Rebuild(layerMask, maxHeight);
			}



			UpdateObstacleAndHeightmap();

			ableToLoad = false;

			if (onLoadFinish != null)
				onLoadFinish();

			DestroyImmediate(gameObject);
		}
	}

	private IEnumerator SceneUpdate()
	{
		// Chunk i loads from "<quality in lower case>/<CurrentMainSceneName>-<i>". The entries of
		// prefabsInScenes set the count and appear in logs, but not in the path.
		ableToLoad = false;
		
		// A full garbage collection is forced before every chunk.
		System.GC.Collect();
		
		//Start time for scene spawn
		float startTime = Time.time;

		//Log spawning fro debugging
		if (spawnLog)
			Debug.Log("Spawning: " + prefabsInScenes[spawnCounter]);

		//Add to scene
        yield return StartCoroutine(Singleton<DataLoader>.instance.LoadLevelAdditiveAsync(
            UpdateManager.AssetsQuality.ToString().ToLower() + "/" + CurrentMainSceneName + "-" + spawnCounter));

		

		ableToLoad = true;

		//log laod time for scene
		if (spawnLog)
		{
			Debug.Log("Addtive scene spawned: " + prefabsInScenes[spawnCounter] + "\nwith time:" + (Time.time - startTime));
		}
		//increase spawn count to load next scene
		spawnCounter++;
	}

	/// <summary>
	/// Gets the progress of static scene instantiation.
	/// </summary>
	/// <value>The progress.</value>
	public float Progress
	{
		get
		{
			// A destroyed MonoBehaviour compares equal to null in Unity, so progress reads 1 once
			// loading has finished. Otherwise, for example, 3 loaded of 4 gives 0.75.
			if (this == null)
			{ return 1f; }
			return Mathf.Clamp01((float)spawnCounter / prefabsInScenes.Length);
		}
	}


	/// <summary>
	/// Updates the obstacle and heightmap. Because some static objects are natural collision. We don't need them to be extra obstacled 
	/// and also the heightmao is to heavy.
	/// </summary>
	public static void UpdateObstacleAndHeightmap()
	{
		// Objects on the Obstacles or Heightmap layer lose all colliders on themselves and their
		// children. Every other object has its renderers registered with LightManager when one
		// exists. Destroy takes effect at the end of the frame.
		int obstacleLayer = LayerMask.NameToLayer("Obstacles");
		int heightmapLayer = LayerMask.NameToLayer("Heightmap");
		GameObject[] stObj = FindObjectsOfType(typeof(GameObject)) as GameObject[];

		for (int i = 0; i < stObj.Length; i++)
		{
			if (stObj[i].layer != obstacleLayer && stObj[i].layer != heightmapLayer)
			{
				if (LightManager.instance != null)
				{
					Renderer[] ren = stObj[i].GetComponentsInChildren<Renderer>();
					foreach (Renderer r in ren)
					{
						LightManager.instance.AddRendererAffectedByLight(r);
					}
				}
			}
			else
			{
				Collider col = stObj[i].GetComponent<Collider>();
				if (col != null)
				{
					Destroy(col);
				}
				Collider[] cldrs = stObj[i].GetComponentsInChildren<Collider>();
				for (int q = 0; q < cldrs.Length; q++)
				{
					Destroy(cldrs[q]);
				}
			}
		}
	}

	/// <summary>
	/// Removes the particle systems of a scene.
	/// </summary>
	public static void RemoveParticleSystems()
	{
		ParticleSystem[] particleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];

		foreach (ParticleSystem ps in particleSystems)
		{
			Destroy(ps);
		}
	}

	/// <summary>
	/// Shows splitting at the editor.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		if (staticObjects != null)
		{
			Gizmos.color = Color.grey;
			foreach (GameObject go in staticObjects)
			{
				Renderer[] ren = go.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in ren)
				{
					Gizmos.DrawSphere(r.bounds.center, 0.2f);
				}
			}
		}

		if (splitAreaSize.x > 0 && splitAreaSize.y > 0)
		{
			Gizmos.color = Color.blue;
			Vector3 size = new Vector3(splitAreaSize.x, 1, splitAreaSize.y);
			Gizmos.DrawWireCube(transform.position, size);

			if (splitCount.x > 0 && splitCount.y > 0)
			{
				Gizmos.color = Color.cyan;
				Vector3 begin = transform.position - 0.5f * size;
				// Split counts are floored. For example, a 10x10 area with count 2.5x2 draws 2x2
				// cells of 5x5.
				int xs = Mathf.FloorToInt(splitCount.x);
				int ys = Mathf.FloorToInt(splitCount.y);
				Vector3 areaSize = new Vector3(size.x / xs, 0, size.z / ys);
				Vector3 end = transform.position + 0.5f * size;
				for (int y = 0; y < ys; y++)
				{
					for (int x = 0; x < xs; x++)
					{
						Gizmos.DrawWireCube(begin + areaSize * 0.5f, areaSize);
						begin.x += areaSize.x;
					}
					begin.x = (transform.position - 0.5f * size).x;
					begin.z += areaSize.z;
				}
			}
		}
	}
}
