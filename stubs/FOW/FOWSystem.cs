// Stand-in for the Fog of War asset's FOWSystem (Tasharen Fog of War, as customised by the game): a point is visible when a revealer's outer range covers it; the fog texture is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

public class FOWSystem : MonoBehaviour
{
    public enum LOSChecks
    {
        None,
        OnlyOnce,
        EveryUpdate
    }

    public static FOWSystem instance;

    static readonly List<FOWRevealer> revealers = new List<FOWRevealer>();

    /// <summary>Seconds between fog refreshes.</summary>
    public float updateFrequency = 0.1f;
    public int textureSize = 128;
    public Texture2D mTexture0;

    void Awake()
    {
        instance = this;
        RecreateGrid();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>Starts the fog over with a fresh texture.</summary>
    public void RecreateGrid()
    {
        mTexture0 = new Texture2D(textureSize, textureSize);
        mTexture0.name = "FOW";
    }

    internal static void AddRevealer(FOWRevealer revealer)
    {
        if (!revealers.Contains(revealer))
            revealers.Add(revealer);
    }

    internal static void RemoveRevealer(FOWRevealer revealer)
    {
        revealers.Remove(revealer);
    }

    /// <summary>
    /// True when an active revealer stands within its outer range (range.y) of the point, measured
    /// on the ground plane.
    /// </summary>
    public static bool IsVisible(Vector3 position)
    {
        for (int i = revealers.Count - 1; i >= 0; i--)
        {
            FOWRevealer revealer = revealers[i];
            if (revealer == null)
            {
                revealers.RemoveAt(i);
                continue;
            }
            if (!revealer.isActive || !revealer.isActiveAndEnabled)
                continue;
            Vector3 offset = position - revealer.transform.position;
            offset.y = 0f;
            if (offset.sqrMagnitude <= revealer.range.y * revealer.range.y)
                return true;
        }
        return false;
    }
}
