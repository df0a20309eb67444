using System;
using UnityEngine;

/// <summary>
/// The turning page of the book menus (PageChanger, ShopPageChanger). Progress runs from 0 (page
/// flat at startRot) to 1 (turned over to endRot); the page's local rotation follows it. ChangePage
/// shows the page and turns it over by itself in turnTime seconds. AutoFollowFinger makes Progress follow the
/// pointer's sideways move from SetFingerPos, half the screen width being a whole turn, in the
/// direction of pageSize.x (positive: right to left). FinishNextPage and FinishPreviousPage end a
/// finger turn: past half way the page completes the turn, else it falls back to 0; the callback
/// runs in both cases. Texture 1 is the front (with an optional second part), texture 2 the back.
/// </summary>
public class PageTurnController : MonoBehaviour
{
    public Vector3 startRot;
    public Vector3 endRot;
    public Vector2 pageSize = new Vector2(1f, 1f);
    public float turnTime = 0.5f;

    private float progress;
    private float targetProgress;
    private bool animating;
    private Action onTurnEnd;
    private bool followFinger;
    private Vector3 fingerStart;

    private bool texture2Owned;

    public float Progress
    {
        get { return progress; }
    }

    public Texture2D Texture1 { get; private set; }
    public Texture2D Texture1Second { get; private set; }
    public bool Texture1Mirrored { get; private set; }
    public Texture2D Texture2 { get; private set; }
    public bool Texture2Mirrored { get; private set; }

    public void Initialize()
    {
        animating = false;
        followFinger = false;
        onTurnEnd = null;
        SetProgress(0f);
    }

    public void SetTexture1(Texture2D front, Texture2D frontSecond, bool mirrored)
    {
        Texture1 = front;
        Texture1Second = frontSecond;
        Texture1Mirrored = mirrored;
    }

    /// <summary>
    /// With destroyWithPage the back texture is destroyed with the page's other textures
    /// (DestroyTextures); without it the texture is left alone (a shared asset).
    /// </summary>
    public void SetTexture2(Texture2D back, bool mirrored, bool destroyWithPage)
    {
        Texture2 = back;
        Texture2Mirrored = mirrored;
        texture2Owned = destroyWithPage;
    }

    public void ChangePage(Action onEnd)
    {
        gameObject.SetActive(true);
        followFinger = false;
        AnimateTo(1f, onEnd);
    }

    public void FinishNextPage(Action onEnd)
    {
        Finish(onEnd);
    }

    public void FinishPreviousPage(Action onEnd)
    {
        Finish(onEnd);
    }

    public void SetFingerPos(Vector3 position)
    {
        fingerStart = position;
    }

    public void AutoFollowFinger()
    {
        animating = false;
        followFinger = true;
    }

    public void StopAutoFollowFinger()
    {
        followFinger = false;
    }

    /// <summary>
    /// Destroys the front textures, and the back one when it was given with destroyWithPage.
    /// </summary>
    public void DestroyTextures()
    {
        if (Texture1 != null)
            Destroy(Texture1);
        if (Texture1Second != null)
            Destroy(Texture1Second);
        if (Texture2 != null && texture2Owned)
            Destroy(Texture2);
        Texture1 = null;
        Texture1Second = null;
        Texture2 = null;
        texture2Owned = false;
    }

    /// <summary>
    /// Stops any turn (its callback does not run), destroys the textures and hides the page.
    /// </summary>
    public void HideAndDestroy()
    {
        animating = false;
        followFinger = false;
        onTurnEnd = null;
        DestroyTextures();
        gameObject.SetActive(false);
    }

    private void Finish(Action onEnd)
    {
        followFinger = false;
        AnimateTo(progress > 0.5f ? 1f : 0f, onEnd);
    }

    private void AnimateTo(float target, Action onEnd)
    {
        targetProgress = target;
        onTurnEnd = onEnd;
        animating = true;
    }

    private void Update()
    {
        if (followFinger)
        {
            float halfScreen = Mathf.Max(1f, Screen.width * 0.5f);
            float moved = (fingerStart.x - Input.mousePosition.x) * (pageSize.x < 0f ? -1f : 1f);
            SetProgress(moved / halfScreen);
            return;
        }

        if (!animating)
            return;

        float step = turnTime > 0f ? Time.deltaTime / turnTime : 1f;
        if (Mathf.Abs(targetProgress - progress) <= step)
            SetProgress(targetProgress);
        else
            SetProgress(progress + (targetProgress < progress ? -1f : 1f) * step);

        if (progress == targetProgress)
        {
            animating = false;
            Action callback = onTurnEnd;
            onTurnEnd = null;
            if (callback != null)
                callback();
        }
    }

    private void SetProgress(float value)
    {
        progress = Mathf.Clamp01(value);
        transform.localEulerAngles = Vector3.Lerp(startRot, endRot, progress);
    }
}
