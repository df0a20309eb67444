/*
 * Animates a page flip for the profile menu by grabbing screenshots of its left and right halves
 * and mapping them onto cover meshes and a turning page mesh. Start measures both page rectangles
 * in normalized screen coordinates, choosing a DirectX or OpenGL layout from the graphics device,
 * and every later capture through Screen depends on those values. A turn starts from the buttons
 * through NextPage or PreviousPage, or from a swipe on a drag area. The menu is stepped first, one
 * half is captured at once and the other at end of frame, and then the page mesh is shown.
 * HideCovers closes a turn by clearing isTurningPage and destroying the captured textures.
 */
using System;
using System.Collections;
using System.Linq;
using _GUI._Daikon.Menu.Profile;
using UnityEngine;

/// <summary>
/// Taking picture of current UI and turning page to another one
/// </summary>
public class PageChanger : MonoBehaviour
{
    public PageTurnController turningPage;
    public UIProfileMenu ProfileMenu;
    public CameraScreenGrabber screenGrabber;
    public MeshRenderer LeftCover;
    public MeshRenderer RightCover;
    public GameObject HidingCover;
    public dfButton PreviousPageButton;
    public dfButton NextPageButton;

    public dfControl NextPageDragArea;
    public dfControl PreviousPageDragArea;

    /// <summary>
    /// These hold each page's normalized capture origin, top-left for DirectX and bottom-left for
    /// OpenGL, plus the shared capture size in VH, and are set only in SetUpPivots.
    /// </summary>
    private Vector2 leftPage;
    private Vector2 rightPage;
    private Vector2 VH;

    public Camera ScreenCamera;
    public Transform LeftLT;
    public Transform LeftRB;
    public Transform RightLT;
    public Transform RightRB;
    public GameObject MaskLeft;
    public GameObject MaskRight;
    /// <summary>
    /// Start sets at most one of these, and SetUpPivots checks only DirectX, so an unrecognised
    /// device gets the OpenGL layout.
    /// </summary>
    private bool openGL;
    private bool DirectX;

    /// <summary>
    /// This class never assigns it; StartTrackFinger passes whatever value it holds when a swipe
    /// turn begins tracking.
    /// </summary>
    public Vector3 startpos { get; set; }
    public bool IsTurningPage
    {
        get { return isTurningPage; }
    }

    void Start()
    {
        // Drag handlers are attached here and detached in OnDestroy, and the ControlHidden
        // subscription below is paired the same way.
        AddDragEvents();
        string graphicsDevice = SystemInfo.graphicsDeviceVersion;
        if (graphicsDevice.Contains("OpenGL"))
        {
            openGL = true;
        }
        else if(graphicsDevice.Contains("Direct"))
        {
            DirectX = true;
        }
        else
        {
            Debug.LogError("Using OpenGl screenshot mode! because graphics is not DirectX and not OpenGL its: " + SystemInfo.graphicsDeviceVersion);
            openGL = true;
        }
        // This must follow the device check because SetUpPivots reads the DirectX flag, and the
        // page rectangles are measured only here.
        SetUpPivots();
        ProfileMenu.Control.ControlHidden += ProfileHidden;
    }

    /// <summary>
    /// Hiding the profile menu tears down any turn in progress, releasing covers and textures.
    /// </summary>
    void ProfileHidden(dfControl control, bool value)
    {
        HideCovers();
    }

    void OnDestroy()
    {
        RemoveDragEvents();
        ProfileMenu.Control.ControlHidden -= ProfileHidden;
    }

    private void PreviousPageDragArea_DragEnd(dfControl control, dfDragEventArgs dragEvent)
    {
        if (dragEvent != null)
            dragEvent.Use();
        // It acts only when the page mesh is visible and a swipe turn is flagged; otherwise the
        // drag end is just consumed.
        if (turningPage.gameObject.activeInHierarchy && changingBySwype)
        {
            StartCoroutine(DelayEndPrevious());
        }
    }

    private IEnumerator DelayEndPrevious()
    {
        // The one-frame wait places the finish after the drag-end event has returned.
        yield return null;
        changingBySwype = false;
        turningPage.StopAutoFollowFinger();

        // At half progress or less the turn counts as abandoned: the left half is captured onto
        // the cover and the menu steps forward, undoing the PreviousPage made at drag start. A
        // release at 0.3 reverts, while 0.7 keeps the new page.
        if (turningPage.Progress <= 0.5f)
        {
            LeftCover.material.SetTexture(0, Screen(leftPage, true, false));
            LeftCover.gameObject.SetActive(true);
            ProfileMenu.NextPage(true);
            DisableChangePageButtons();
        }
        // Either way the page animation completes, and its callback hides the covers and rebuilds
        // the buttons from the menu's current page.
        turningPage.FinishPreviousPage(() =>
        {
            HideCovers();
            SetChangePageButtons();
        });
    }

    private void NextPageDragArea_DragEnd(dfControl control, dfDragEventArgs dragEvent)
    {
        if (dragEvent != null)
        dragEvent.Use();
        if (turningPage.gameObject.activeInHierarchy && changingBySwype)
        {
            StartCoroutine(DelayEndNext());
        }
    }

    private IEnumerator DelayEndNext()
    {
        yield return null;
        changingBySwype = false;
        turningPage.StopAutoFollowFinger();

        // This mirrors DelayEndPrevious: an abandoned next-page swipe captures the right half onto
        // its cover and steps the menu back.
        if (turningPage.Progress <= 0.5f)
        {
            RightCover.material.SetTexture(0, Screen(rightPage, false, true));
            RightCover.gameObject.SetActive(true);
            ProfileMenu.PreviousPage(true);
            DisableChangePageButtons();
        }
        turningPage.FinishNextPage(() =>
        {
            HideCovers();
            SetChangePageButtons();
        });
    }

    private void NextPageDragAreaOnDragStart(dfControl control, dfDragEventArgs dragEvent)
    {
        // A new swipe is accepted only when no page mesh is showing and no turn is running;
        // otherwise the drag is ended at once as cancelled.
        if (turningPage.gameObject.activeInHierarchy == false && IsTurningPage == false)
        {
            if (ProfileMenu.IsThereNextPage())
            {
                // Low quality skips the animation: the drag is closed immediately and a coroutine
                // decides from one frame of mouse movement whether to turn.
                if (QualityManager.instance.GameQuality <= Quality.Lo)
                {
                    dragEvent.Use();
                    StartCoroutine(NextPageLowQuality());
                    dragEvent.State = dfDragDropState.Dragging;
                    control.OnDragEnd(dragEvent);
                }
                else
                {
                    // The swipe is flagged so the drag-end handler runs DelayEndNext, and finger
                    // tracking is passed as the step to run after the turn starts.
                    changingBySwype = true;
                    dragEvent.Use();
                    dragEvent.State = dfDragDropState.Dragging;
                    NextPage(StartTrackFinger);
                }
            }
            else
            {
                changingBySwype = true;
                dragEvent.State = dfDragDropState.CancelledNoTarget;
                control.OnDragEnd(dragEvent);
            }
        }
        else
        {
            dragEvent.State = dfDragDropState.CancelledNoTarget;
            control.OnDragEnd(dragEvent);
            dragEvent.Use();
        }
    }

    private IEnumerator NextPageLowQuality()
    {
        // For a next page the pointer must move left within one frame, so x = 500 then 480 turns
        // the page and no movement does nothing.
        float xStart = Input.mousePosition.x;
        yield return null;
        if (xStart > Input.mousePosition.x)
        {
            NextPage(null, null);
        }
    }

    private IEnumerator PreviousPageLowQuality()
    {
        // A previous page needs rightward motion instead, the opposite comparison.
        float xStart = Input.mousePosition.x;
        yield return null;
        if (xStart < Input.mousePosition.x)
        {
            PreviousPage(null, null);
        }
    }

    private void PreviousPageDragArea_DragStart(dfControl control, dfDragEventArgs dragEvent)
    {
        if (turningPage.gameObject.activeInHierarchy == false && IsTurningPage == false)
        {
            if (ProfileMenu.IsTherePreviousPage())
            {
                if (QualityManager.instance.GameQuality <= Quality.Lo)
                {
                    dragEvent.Use();
                    StartCoroutine(PreviousPageLowQuality());
                    dragEvent.State = dfDragDropState.Dragging;
                    control.OnDragEnd(dragEvent);
                }
                else
                {
                    changingBySwype = true;
                    dragEvent.Use();
                    dragEvent.State = dfDragDropState.Dragging;
                    PreviousPage(StartTrackFinger);
                }
            }
            else
            {
                changingBySwype = true;
                dragEvent.State = dfDragDropState.CancelledNoTarget;
                control.OnDragEnd(dragEvent);
            }
        }
        else
        {
            dragEvent.State = dfDragDropState.CancelledNoTarget;
            control.OnDragEnd(dragEvent);
            dragEvent.Use();
        }
    }

    /// <summary>
    /// This runs at end of frame after the page mesh is shown, placing the page at startpos before
    /// it starts following the finger.
    /// </summary>
    private void StartTrackFinger()
    {
        turningPage.SetFingerPos(startpos);
        turningPage.AutoFollowFinger();
    }

    /// <summary>
    /// This is the button path: the page turns by itself, HideCovers runs when the animation ends,
    /// and the buttons are rebuilt right away.
    /// </summary>
    public void NextPage(dfControl control, dfMouseEventArgs args)
    {
        NextPage(() =>
        {
            turningPage.ChangePage(HideCovers);
            SetChangePageButtons();
        });
    }

    public void PreviousPage(dfControl control, dfMouseEventArgs args)
    {
        PreviousPage(() =>
        {
            turningPage.ChangePage(HideCovers);
            SetChangePageButtons();
        });
    }

    /// <summary>
    /// The menu is stepped first; when ProfileMenu.NextPage(false) returns false nothing else
    /// happens and afterStart is never called. In the animated branch afterStart must not be null.
    /// </summary>
    public void NextPage(Action afterStart)
    {
        if (ProfileMenu.NextPage(false))
        {
            // Low quality only refreshes the buttons after the menu step, with no capture or
            // animation.
            if (QualityManager.instance.GameQuality <= Quality.Lo)
            {
                SetChangePageButtons();
                return;
            }
            ProfileMenu.DisableButtons();
            isTurningPage = true;
            DisableChangePageButtons();
            // A next-page turn flips from 0 to 180 degrees with a positive page width;
            // PreviousPage uses -180 and a negative width for the mirrored flip.
            turningPage.startRot.y = 0;
            turningPage.transform.localEulerAngles = turningPage.startRot;
            turningPage.endRot.y = 180;

            turningPage.pageSize.x = Math.Abs(turningPage.pageSize.x);
            // The right half is captured in the same frame as the menu step and becomes the page's
            // first texture, while the left cover shows a left-half capture beneath the page.
            var tex1 = Screen(rightPage, false, true);

            turningPage.Initialize();
            turningPage.SetTexture1(tex1, null, false);
            LeftCover.material.SetTexture(0, Screen(leftPage, true, false));
            LeftCover.gameObject.SetActive(true);

            HidingCover.SetActive(true);

            // The second capture waits for end of frame, so it is grabbed after that frame has
            // rendered, and only then is the page mesh activated.
            StartCoroutine(ChangePage(() =>
            {
                turningPage.SetTexture2(Screen(leftPage, true, false), true, true);
                turningPage.gameObject.SetActive(true);
                afterStart.Invoke();
            }));
        }
    }

    /// <summary>
    /// isTurningPage is set when an animated turn starts and cleared only in HideCovers;
    /// changingBySwype marks a turn driven by a drag area.
    /// </summary>
    bool isTurningPage = false;
    bool changingBySwype = false;

    void PreviousPage(Action afterStart)
    {
        if (ProfileMenu.PreviousPage(false))
        {
            if (QualityManager.instance.GameQuality <= Quality.Lo)
            {
                SetChangePageButtons();
                return;
            }
            ProfileMenu.DisableButtons();
            isTurningPage = true;

            DisableChangePageButtons();
            turningPage.startRot.y = 0;
            turningPage.transform.localEulerAngles = turningPage.startRot;
            turningPage.endRot.y = -180;

            // The negative width and the -180 end rotation mirror the flip, and here the left half
            // feeds the second texture while the right cover is shown.
            turningPage.pageSize.x = -Math.Abs(turningPage.pageSize.x);
            var tex2 = Screen(leftPage, true, false);

            turningPage.Initialize();
            turningPage.SetTexture2(tex2, true, true);

            RightCover.material.SetTexture(0, Screen(rightPage, false, true));
            RightCover.gameObject.SetActive(true);

            HidingCover.SetActive(true);
            
            StartCoroutine(ChangePage(() =>
            {
                turningPage.SetTexture1(Screen(rightPage, false, true), null, false);
                turningPage.gameObject.SetActive(true);
                afterStart.Invoke();
            }));
        }
    }

    private void DisableChangePageButtons()
    {
        PreviousPageButton.Disable();
        NextPageButton.Disable();
    }

    IEnumerator ChangePage(Action method)
    {
        yield return new WaitForEndOfFrame();
        method.Invoke();
    }

    public void Hide()
    {
        HideCovers();
    }

    /// <summary>
    /// This resets all turn state and destroys the covers' current textures with DestroyImmediate,
    /// so a cover needs a fresh capture before it is shown again.
    /// </summary>
    void HideCovers()
    {
        ProfileMenu.EnableButtons();
        isTurningPage = false;
        turningPage.gameObject.SetActive(false);
        HidingCover.SetActive(false);
        LeftCover.gameObject.SetActive(false);
        DestroyImmediate(LeftCover.material.GetTexture(0));
        RightCover.gameObject.SetActive(false);
        DestroyImmediate(RightCover.material.GetTexture(0));
        turningPage.DestroyTextures();
    }

    /// <summary>
    /// Each direction's button and drag area follow whether the menu has a page that way; with
    /// none, the button is hidden and the drag area stops taking input.
    /// </summary>
    public void SetChangePageButtons()
    {
        if (!ProfileMenu.IsTherePreviousPage())
        {
            PreviousPageButton.Hide();
            PreviousPageDragArea.IsInteractive = false;
        }
        else
        {
            PreviousPageButton.Show();
            PreviousPageButton.Enable();
            PreviousPageDragArea.IsInteractive = true;
            PreviousPageDragArea.Invalidate(true);
        }


        if (!ProfileMenu.IsThereNextPage())
        {
            NextPageButton.Hide();
            NextPageDragArea.IsInteractive = false;
        }
        else
        {
            NextPageButton.Show();
            NextPageButton.Enable();
            NextPageDragArea.IsInteractive = true;
            NextPageDragArea.Invalidate(true);
        }
    }

    /// <summary>
    /// This grabs one screen region: position is its normalized origin and VH its size, written
    /// into slot 0 of the grabber's lists, which are grown to one element when empty. Only the
    /// first grabbed texture is returned, and both masks are switched off afterwards whatever was
    /// requested.
    /// </summary>
    Texture2D Screen(Vector2 position, bool leftmask, bool rightmas)
    {
        MaskLeft.SetActive(leftmask);
        MaskRight.SetActive(rightmas);
        if (screenGrabber.camXY.Count < 1)
        {
            screenGrabber.camXY.Add(new Vector2());
        }
        if (screenGrabber.camWH.Count < 1)
        {
            screenGrabber.camWH.Add(new Vector2());
        }
        screenGrabber.camXY[0] = position;
        screenGrabber.camWH[0] = VH;
        foreach (var cam in screenGrabber.camsToGrab)
        {
            cam.gameObject.SetActive(true);
        }
        var tex = screenGrabber.Grab(true).First();
        MaskRight.SetActive(false);
        MaskLeft.SetActive(false);
        return tex;
    }

    void SetUpPivots()
    {
        if (DirectX)
        {
            PivotsDirectX();
        }
        else
        {
            PivotsOpenGL();
        }
    }

    void PivotsDirectX()
    {
        // WorldToScreenPoint yields pixels from the bottom-left; dividing by the screen size
        // normalizes, and 1 - y moves the origin to the top. On 1920x1080, a top-left corner at
        // (480, 810) gives (0.25, 0.25), and a bottom-right corner at (960, 270) gives (0.5,
        // 0.75), so VH is (0.25, 0.5).
        leftPage = ScreenCamera.WorldToScreenPoint(LeftLT.position);
        leftPage.x /= UnityEngine.Screen.width;
        leftPage.y /= UnityEngine.Screen.height;
        leftPage.y = 1f - leftPage.y;

        rightPage = ScreenCamera.WorldToScreenPoint(RightLT.position);
        rightPage.x /= UnityEngine.Screen.width;
        rightPage.y /= UnityEngine.Screen.height;
        rightPage.y = 1f - rightPage.y;

        Vector3 RBcorner = ScreenCamera.WorldToScreenPoint(LeftRB.position);
        RBcorner.x /= UnityEngine.Screen.width;
        RBcorner.y /= UnityEngine.Screen.height;
        RBcorner.y = 1f - RBcorner.y;

        // The size comes from the left page only, and right-page captures reuse it.
        VH = new Vector2(Math.Abs(RBcorner.x - leftPage.x), Math.Abs(RBcorner.y - leftPage.y));
    }

    void PivotsOpenGL()
    {
        // OpenGL keeps the bottom-left origin, so each page's origin takes x from its top-left
        // marker and y from its bottom-right marker. With the corners above, leftPage is (0.25,
        // 0.25) measured from the bottom, and VH is again (0.25, 0.5).
        leftPage = ScreenCamera.WorldToScreenPoint(LeftLT.position);
        leftPage.x /= UnityEngine.Screen.width;
        leftPage.y = ScreenCamera.WorldToScreenPoint(LeftRB.position).y; //LB
        leftPage.y /= UnityEngine.Screen.height;

        rightPage = ScreenCamera.WorldToScreenPoint(RightLT.position);
        rightPage.x /= UnityEngine.Screen.width;
        rightPage.y = ScreenCamera.WorldToScreenPoint(RightRB.position).y; //LB
        rightPage.y /= UnityEngine.Screen.height;

        Vector3 LBcorner = ScreenCamera.WorldToScreenPoint(LeftRB.position);
        LBcorner.x /= UnityEngine.Screen.width;
        LBcorner.y = ScreenCamera.WorldToScreenPoint(LeftLT.position).y; //LT
        LBcorner.y /= UnityEngine.Screen.height;

        VH = new Vector2(Math.Abs(LBcorner.x - leftPage.x), Math.Abs(LBcorner.y - leftPage.y));
    }

    private void AddDragEvents()
    {
        NextPageDragArea.DragStart += NextPageDragAreaOnDragStart;
        NextPageDragArea.DragEnd += NextPageDragArea_DragEnd;
        PreviousPageDragArea.DragStart += PreviousPageDragArea_DragStart;
        PreviousPageDragArea.DragEnd += PreviousPageDragArea_DragEnd;
    }

    private void RemoveDragEvents()
    {
        NextPageDragArea.DragStart -= NextPageDragAreaOnDragStart;
        NextPageDragArea.DragEnd -= NextPageDragArea_DragEnd;
        PreviousPageDragArea.DragStart -= PreviousPageDragArea_DragStart;
        PreviousPageDragArea.DragEnd -= PreviousPageDragArea_DragEnd;
    }
}
