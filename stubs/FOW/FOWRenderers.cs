// Stand-in for the Fog of War asset's FOWRenderers (Tasharen Fog of War): shows the renderers under its object only while a revealer sees it, checked about every 0.1 s.
using UnityEngine;

public class FOWRenderers : MonoBehaviour
{
    public bool mIsVisible = true;

    float mNextUpdate;

    public bool isVisible
    {
        get { return mIsVisible; }
    }

    void Update()
    {
        if (mNextUpdate > Time.time)
            return;
        mNextUpdate = Time.time + 0.075f + Random.value * 0.05f;
        UpdateNow();
    }

    public void UpdateNow()
    {
        mIsVisible = FOWSystem.IsVisible(transform.position);
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            renderer.enabled = mIsVisible;
    }
}
