using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial highlight of GUI sprites: while it exists the selected sprites are brought to the
/// front of the GUI camera's view; destroying the object puts them back in their former order.
/// </summary>
public class GUIShaderBasedSelection : MonoBehaviour
{
    private readonly List<dfTextureSprite> selectedSprites = new List<dfTextureSprite>();
    private readonly List<int> formerZOrders = new List<int>();

    public Camera GUICamera { get; private set; }

    public static GUIShaderBasedSelection CreateGUISelection(List<dfTextureSprite> selected, Camera guiCamera)
    {
        GameObject go = new GameObject("GUIShaderBasedSelection");
        GUIShaderBasedSelection selection = go.AddComponent<GUIShaderBasedSelection>();
        selection.GUICamera = guiCamera;
        if (selected != null)
        {
            foreach (dfTextureSprite sprite in selected)
            {
                if (sprite == null)
                    continue;
                selection.selectedSprites.Add(sprite);
                selection.formerZOrders.Add(sprite.ZOrder);
                sprite.BringToFront();
            }
        }
        return selection;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < selectedSprites.Count; i++)
        {
            if (selectedSprites[i] != null)
                selectedSprites[i].ZOrder = formerZOrders[i];
        }
    }
}
