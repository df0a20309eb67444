/*
 * Places the object at a base local position plus an independent random offset on each axis. The
 * offset is drawn again every frame.
 */
using UnityEngine;

public class Jitter : MonoBehaviour {
	public float posX;
	public float posY;
	public float posZ;
	public float jitX_size;
	public float jitY_size;
	public float jitZ_size;
	
	
	void Awake()
	{
		// Example: posX 1 with jitX_size 0.5 puts x anywhere from 0.5 to 1.5.
		base.transform.localPosition=new Vector3(posX+Random.Range(-jitX_size,jitX_size),posY+Random.Range(-jitY_size,jitY_size),posZ+Random.Range(-jitZ_size,jitZ_size));
	}
	
	void Update()
	{
		base.transform.localPosition=new Vector3(posX+Random.Range(-jitX_size,jitX_size),posY+Random.Range(-jitY_size,jitY_size),posZ+Random.Range(-jitZ_size,jitZ_size));
	}
}
