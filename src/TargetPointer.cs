/*
 * Marker that SetTarget places above a position, reached through the static instance. Each frame
 * it then falls by dropSpeed while its height is above -1.
 */
using UnityEngine;

public class TargetPointer : MonoBehaviour
{
    public static TargetPointer instance;
        
    public float dropSpeed;
    public float beginOffset;
    [HideInInspector]
    public Transform trans;
    
    // Use this for initialization
	void Start ()
    {
        trans = transform;
        // Starting far below -1 keeps Update from moving it until SetTarget runs. SetTarget needs
        // Start to have set the instance first.
        trans.Translate(0, -1000, 0);
        instance = this;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (trans.position.y > -1) trans.Translate(0, -dropSpeed, 0);
	}

    public static void SetTarget(Vector3 pos)
    {
        pos.y += instance.beginOffset;
        instance.trans.position = pos;
        
    }

    void OnDestroy()
    {
        instance = null;
    }
}
