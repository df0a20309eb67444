/*
 * Pools copies of a prefab component per loaded level. GetInstanceOfThis, called on the prefab,
 * reuses a queued copy, moved to pos and activated, or instantiates one that remembers its prefab.
 * Deactivate, called on a copy, parks it at storePos, queues it under its prefab and disables it.
 * A level change replaces the pool, so copies from earlier levels are never reused.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StoredObject<T> : MonoBehaviour where T : StoredObject<T>
{
	private T instancedFromPrefab;
	

	private static Dictionary<object, Queue<T>> pool = null;
	/// <summary>
	/// -2 matches no level index, so the first call of either method always builds the pool.
	/// </summary>
	private static int lastPoolInitLevel = -2;
	
	private static Vector3 storePos = new Vector3(-10000, -10000, -10000);
	
	public T GetInstanceOfThis()
	{
		return GetInstanceOfThis(storePos);
	}
	
	public T GetInstanceOfThis(Vector3 pos)
	{
		if(lastPoolInitLevel != Application.loadedLevel)
		{
			lastPoolInitLevel = Application.loadedLevel;
			pool = new Dictionary<object, Queue<T>>();
		}
		else
		{
			Queue<T> typedPool = null;
			if(pool.TryGetValue(this, out typedPool))
			{
				if(typedPool.Count > 0)
				{
					T go = typedPool.Dequeue();
					try
					{
						GameObject gameObj = go.gameObject;
						gameObj.transform.position = pos;
						gameObj.SetActive(true);
						return go;
					}catch{}
				}
			}
		}
		T n = Instantiate(this, pos, Quaternion.identity) as T;
		n.instancedFromPrefab = this as T;
		return n;
	}
	
	public void Deactivate()
	{
		transform.position = storePos;
		
		if(lastPoolInitLevel != Application.loadedLevel)
		{
			lastPoolInitLevel = Application.loadedLevel;
			pool = new Dictionary<object, Queue<T>>();
		}//for purpose of not reusing any object from unloaded levels
		
		// Only valid on copies made by GetInstanceOfThis, since instancedFromPrefab is the pool
		// key and is null otherwise.
		if(pool.ContainsKey(instancedFromPrefab))
		{
			pool[instancedFromPrefab].Enqueue(this as T);
		}
		else
		{
			Queue<T> qGO = new Queue<T>();
			qGO.Enqueue(this as T);
			pool[instancedFromPrefab] = qGO;
		}
		
		gameObject.SetActive(false);
	}
}
