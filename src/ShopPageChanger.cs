/*
 * Plays a page-turn animation whenever the shop raises PageChanged. It grabs the screen region
 * between two pivot transforms, puts it on the turning page, slides the page once the turn has
 * progressed far enough, and runs the caller's callback when the turn completes. At low quality it
 * skips the animation and runs the callback at the end of the frame. The pivots are converted once
 * at start to screen fractions, using a different vertical convention for DirectX and OpenGL.
 */
using _GUI._Daikon.Menu.Champion;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopPageChanger : MonoBehaviour
{
    public UIShopMenu shopMenu;
    public PageTurnController turningPage;
    public CameraScreenGrabber screenGrabber;


    /// <summary>
    /// Top-left of the grabbed region as a fraction of screen width and height; VH holds the
    /// region's width and height in the same units.
    /// </summary>
    private Vector2 grabbingPivot;
    private Vector2 VH;

    public Camera ScreenshotCamera;
    public Transform PivotLT;
    public Transform PivotRB;

    public Vector3 speed;
    private bool openGL;
    private bool DirectX;

    /// <summary>
    /// Page-turn progress after which Translate starts moving the page.
    /// </summary>
    public float startProgress = 0.3f;

    private bool translating;

    /// <summary>
    /// Page position recorded on the first turn. Every later turn restarts from it, because
    /// Translate moves the page.
    /// </summary>
    Vector3 startPagePosition = Vector3.zero;


    public Vector3 startpos {
        get;
        set;
    }
    public GameObject Mask;
    public Texture2D PageBack;

    /// <summary>
    /// Picks the pivot convention from the graphics API name; anything that is neither OpenGL nor
    /// Direct is logged and treated as OpenGL. Pivots are computed only here, so they reflect the
    /// screen size at start.
    /// </summary>
    private void Start()
    {
        string version = SystemInfo.graphicsDeviceVersion;

        if (version.Contains("OpenGL"))
        {
            openGL = true;
        }
        else if (version.Contains("Direct"))
        {
            DirectX = true;
        }
        else
        {
            Debug.LogError("Using OpenGl screenshot mode! because graphics is not DirectX and not OpenGL its: " + SystemInfo.graphicsDeviceVersion);
            openGL = true;
        }

        SetUpPivots();

        shopMenu.PageChanged += BrakeOff;
        shopMenu.Control.IsVisibleChanged += ShopVisibleChanged;
    }

    /// <summary>
    /// When the shop is hidden, any turning page is torn down.
    /// </summary>
    private void ShopVisibleChanged(dfControl control, bool value)
    {
        if(!value)
        {
            turningPage.HideAndDestroy();
        }
    }

    private void OnDestroy()
    {
        shopMenu.PageChanged -= BrakeOff;
        shopMenu.Control.IsVisibleChanged -= ShopVisibleChanged;
    }

    /// <summary>
    /// At Lo quality or below there is no animation. Otherwise the two grabbed textures become the
    /// page front and PageBack its reverse. ChangePage's completion hides the page and then runs
    /// callback, while Translate slides the page in parallel.
    /// </summary>
    private void BrakeOff(Action callback)
    {
        if (Singleton<QualityManager>.instance.GameQuality<= Quality.Lo)
        {
            StartCoroutine(ShowSkinOnLow(callback));
            return;
        }
        turningPage.HideAndDestroy();
        Mask.SetActive(true);
        if (startPagePosition == Vector3.zero)
        {
            startPagePosition = new Vector3(turningPage.transform.position.x, turningPage.transform.position.y, turningPage.transform.position.z);
        }

        turningPage.gameObject.SetActive(false);
        List<Texture2D> s = Screen(grabbingPivot);
        turningPage.transform.position = new Vector3(startPagePosition.x, startPagePosition.y, startPagePosition.z);
        turningPage.Initialize();
        turningPage.SetTexture1(s[0], s[1],false);
        turningPage.SetTexture2(PageBack, false, false);
        turningPage.ChangePage(() =>
        {
            turningPage.gameObject.SetActive(false);
            callback();
        });
        StartCoroutine(Translate());
        Mask.SetActive(false);
    }

    private IEnumerator ShowSkinOnLow(Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }

    /// <summary>
    /// The translating flag stops a second call from running while one is active. Once progress
    /// passes startProgress, the page moves by speed per second until progress reaches 1.
    /// </summary>
    private IEnumerator Translate()
    {
        if(translating)
            yield break;
        translating = true;
        while(turningPage.Progress<1f)
        {
            if(turningPage.Progress>startProgress)
            {
                turningPage.transform.Translate(speed * Time.deltaTime);
            }
            
            yield return new WaitForEndOfFrame();
        }

        translating = false;
    }

    /// <summary>
    /// Makes sure camXY and camWH each have two entries, then sets both entries to the same region,
    /// so the grab covers one area twice.
    /// </summary>
    private List<Texture2D> Screen(Vector2 position)
    {
        if (screenGrabber.camXY.Count < 1)
            screenGrabber.camXY.Add(new Vector2());

        if (screenGrabber.camXY.Count < 2)
            screenGrabber.camXY.Add(new Vector2());

        if (screenGrabber.camWH.Count < 1)
            screenGrabber.camWH.Add(new Vector2());

        if (screenGrabber.camWH.Count < 2)
            screenGrabber.camWH.Add(new Vector2());

        screenGrabber.camXY[0] = position;
        screenGrabber.camXY[1] = position;
        screenGrabber.camWH[0] = VH;
        screenGrabber.camWH[1] = VH;
        return screenGrabber.Grab(false);
    }

    private void SetUpPivots()
    {
        if (DirectX)
        {
            PivotsDirectX();
            return;
        }
        PivotsOpenGL();
    }
    /// <summary>
    /// Y is flipped so it is measured from the top. Example on a 1000 by 800 screen with LT at
    /// (200, 600) and RB at (600, 200): the pivot is (0.2, 0.25), temp is (0.6, 0.75) and VH is
    /// (0.4, 0.5).
    /// </summary>
    private void PivotsDirectX()
    {
        grabbingPivot = (Vector2)ScreenshotCamera.WorldToScreenPoint(PivotLT.position);
        grabbingPivot.x /= UnityEngine.Screen.width;
        grabbingPivot.y /= UnityEngine.Screen.height;
        grabbingPivot.y = 1 - grabbingPivot.y;
        Vector3 temp = ScreenshotCamera.WorldToScreenPoint(PivotRB.position);
        temp.x /= UnityEngine.Screen.width;
        temp.y /= UnityEngine.Screen.height;
        temp.y = 1 - temp.y;
        VH = new Vector2(Math.Abs(temp.x - grabbingPivot.x), Math.Abs(temp.y - grabbingPivot.y));
    }
    /// <summary>
    /// Keeps y measured from the bottom by taking the pivot's y from RB and the far corner's y from
    /// LT. With the same screen and pivots as the DirectX example, the pivot is (0.2, 0.25) and VH
    /// is (0.4, 0.5).
    /// </summary>
    private void PivotsOpenGL()
    {
        grabbingPivot = (Vector2)ScreenshotCamera.WorldToScreenPoint(PivotLT.position);
        grabbingPivot.x /= UnityEngine.Screen.width;
        grabbingPivot.y = ScreenshotCamera.WorldToScreenPoint(PivotRB.position).y;
        grabbingPivot.y /= UnityEngine.Screen.height;
        Vector3 temp = ScreenshotCamera.WorldToScreenPoint(PivotRB.position);
        temp.x /= UnityEngine.Screen.width;
        temp.y = ScreenshotCamera.WorldToScreenPoint(PivotLT.position).y;
        temp.y /= UnityEngine.Screen.height;
        VH = new Vector2(Math.Abs(temp.x - grabbingPivot.x), Math.Abs(temp.y - grabbingPivot.y));
    }
}
