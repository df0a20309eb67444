// Stand-in for Daikon Forge GUI's dfPanel and dfScrollPanel: containers of controls; nothing is
// drawn.
using UnityEngine;

public class dfPanel : dfControl
{
}

public class dfScrollPanel : dfControl
{
}
