using UnityEngine;

/// <summary>
/// A spot on the map where a worker works.
/// </summary>
public class WorkPlace : MonoBehaviour
{
}
