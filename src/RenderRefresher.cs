/*
 * After waitRefreshTime seconds from Start, switches every enabled Renderer in the scene off and
 * straight back on, then destroys its own GameObject, so each instance refreshes exactly once.
 * Create spawns a new instance with the chosen delay.
 */
using UnityEngine;

public class RenderRefresher: MonoBehaviour
{
	public float waitRefreshTime;
	private float startTime;
	
	void Start()
	{
		startTime = Time.time;
	}
	
	void Update()
	{
		if(Time.time > startTime + waitRefreshTime)
		{
			Renderer[] objects = FindObjectsOfType(typeof(Renderer)) as Renderer[];
			for(int i = 0; i < objects.Length; i++)
				if(objects[i].enabled)
				{
					objects[i].enabled = false;
					objects[i].enabled = true;
				}
			waitRefreshTime *= 2;
			Destroy(gameObject);
		}
	}

	public static void Create(float waitRefreshTime)
	{
		GameObject refreshGO = new GameObject("RenderRefresh");
		RenderRefresher refresher = refreshGO.AddComponent<RenderRefresher>();
		refresher.waitRefreshTime = waitRefreshTime;
	}
}
