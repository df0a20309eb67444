using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's screen shadow: a copy of the GUI camera draws into RenderTex, which the tutorial
/// shows full screen (Tutorial.ShowTexturedShadow) over everything but the selected sprites.
/// Destroying the object releases the texture.
/// </summary>
public class GUISelectiveShadowRenderer : MonoBehaviour
{
    private Camera shadowCamera;
    private RenderTexture renderTex;
    private List<dfTextureSprite> selectedSprites = new List<dfTextureSprite>();

    public RenderTexture RenderTex
    {
        get { return renderTex; }
    }

    /// <summary>
    /// selected may be null (the shadow then covers the whole GUI).
    /// </summary>
    public static GUISelectiveShadowRenderer CreateGUISelection(List<dfTextureSprite> selected, Camera guiCamera)
    {
        GameObject go = new GameObject("GUISelectiveShadowRenderer");
        GUISelectiveShadowRenderer shadowRenderer = go.AddComponent<GUISelectiveShadowRenderer>();
        shadowRenderer.Init(selected, guiCamera);
        return shadowRenderer;
    }

    private void Init(List<dfTextureSprite> selected, Camera guiCamera)
    {
        if (selected != null)
            selectedSprites.AddRange(selected);

        renderTex = new RenderTexture(Screen.width, Screen.height, 24);
        renderTex.Create();

        shadowCamera = gameObject.AddComponent<Camera>();
        if (guiCamera != null)
            shadowCamera.CopyFrom(guiCamera);
        shadowCamera.targetTexture = renderTex;
        shadowCamera.Render();
    }

    private void OnDestroy()
    {
        if (shadowCamera != null)
            shadowCamera.targetTexture = null;
        if (renderTex != null)
            renderTex.Release();
    }
}
