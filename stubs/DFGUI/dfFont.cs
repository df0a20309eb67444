// Stand-in for Daikon Forge GUI's dfFont: a font asset; nothing is drawn.
using UnityEngine;

public class dfFont : MonoBehaviour
{
}
