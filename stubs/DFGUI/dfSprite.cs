// Stand-in for Daikon Forge GUI's dfSprite, dfRadialSprite and dfTextureSprite: keep the sprite
// name or texture the game sets; nothing is drawn.
using UnityEngine;

public class dfSprite : dfControl
{
}

public class dfRadialSprite : dfSprite
{
}

public class dfTextureSprite : dfControl
{
}
