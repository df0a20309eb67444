// Stand-in for the weapon trail effect asset's WeaponTrail component: a trail behind a swung weapon; nothing is drawn.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
}
