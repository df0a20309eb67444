/*
 * On Start, climbs to the root of the hierarchy and copies the remaining life time from the
 * AttackingSpawn component there.
 */
using UnityEngine;

public class ThornsAnimController : MonoBehaviour
{
	float lifeTime;
	
	void Start ()
	{
		Transform parent = transform.parent;
		while (parent.parent != null) //find parent on top of all
			parent = parent.parent;
		
		AttackingSpawn p = parent.GetComponent<AttackingSpawn>();
		lifeTime = p.LifeTimeLeft;
		
	}
}
