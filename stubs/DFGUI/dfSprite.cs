// Stand-in for Daikon Forge GUI's dfSprite, dfRadialSprite and dfTextureSprite: keep the sprite
// name, flip, fill amount or texture the game sets; nothing is drawn.
using UnityEngine;

public class dfSprite : dfControl
{
    [SerializeField] string spriteName;
    [SerializeField] dfSpriteFlip flip;
    [SerializeField] float fillAmount = 1f;

    public string SpriteName
    {
        get { return spriteName; }
        set { spriteName = value; }
    }

    public dfSpriteFlip Flip
    {
        get { return flip; }
        set { flip = value; }
    }

    public float FillAmount
    {
        get { return fillAmount; }
        set { fillAmount = Mathf.Clamp01(value); }
    }
}

public class dfRadialSprite : dfSprite
{
}

public class dfTextureSprite : dfControl
{
    [SerializeField] Texture texture;
    [SerializeField] Material material;

    public Texture Texture
    {
        get { return texture; }
        set { texture = value; }
    }

    public Material Material
    {
        get { return material; }
        set { material = value; }
    }
}

[System.Flags]
public enum dfSpriteFlip
{
    None = 0,
    FlipHorizontal = 1,
    FlipVertical = 2
}
