using UnityEngine;

/// <summary>
/// Path following of a moving entity on the game master; the entity keeps it beside its
/// controller.
/// </summary>
public class EntityPath : MonoBehaviour
{
}
