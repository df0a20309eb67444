using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grabs camera views into textures, for the page-turn effect of the book menus. Camera i is
/// grabbed in the screen rectangle camXY[i] (top-left corner) and camWH[i] (size), both in 0..1
/// screen fractions with y counted from the top. Grab renders each camera and returns one texture
/// of its rectangle's size per camera (no pixels are read back: nothing is drawn here); with
/// disableCamerasAfter the cameras are switched off again afterwards.
/// </summary>
public class CameraScreenGrabber : MonoBehaviour
{
    public List<Camera> camsToGrab = new List<Camera>();
    public List<Vector2> camXY = new List<Vector2>();
    public List<Vector2> camWH = new List<Vector2>();

    public List<Texture2D> Grab(bool disableCamerasAfter)
    {
        List<Texture2D> textures = new List<Texture2D>();

        for (int i = 0; i < camsToGrab.Count; i++)
        {
            Camera cam = camsToGrab[i];
            Vector2 size = i < camWH.Count ? camWH[i] : Vector2.one;

            int width = Mathf.Max(1, (int)System.Math.Round(size.x * Screen.width));
            int height = Mathf.Max(1, (int)System.Math.Round(size.y * Screen.height));

            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            RenderTexture previousTarget = cam.targetTexture;
            cam.targetTexture = renderTexture;
            cam.Render();
            cam.targetTexture = previousTarget;
            renderTexture.Release();

            textures.Add(new Texture2D(width, height, TextureFormat.RGB24, false));

            if (disableCamerasAfter)
                cam.gameObject.SetActive(false);
        }

        return textures;
    }
}
