// Stand-in for Daikon Forge GUI's dfControl: the base of every control. It keeps visibility,
// enabled state, size, position and colour as plain values, finds its parent and child controls
// through the Transform hierarchy, and raises its events both as C# events and, as Daikon Forge
// does, as messages (OnClick(dfControl, dfMouseEventArgs), ...) to the scripts on its GameObject.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class dfControl : MonoBehaviour
{
    [SerializeField] bool isVisible = true;
    [SerializeField] bool isEnabled = true;
    [SerializeField] Vector2 size = new Vector2(100f, 25f);
    [SerializeField] Vector3 relativePosition;
    [SerializeField] float opacity = 1f;
    [SerializeField] Color32 color = new Color32(255, 255, 255, 255);
    [SerializeField] int zOrder;
    [SerializeField] bool isInteractive = true;
    [SerializeField] protected bool canFocus;
    [SerializeField] Vector2 maxSize;

    // The tap sound this project's controls carry (set in the editor; the defaults play the
    // action's own GUI sound).
    public AudioEvent TapAudioEvent;
    public GUIAudioEventCode TapAudioEventCode;
    public GUIAudioEventType TapAudioEventType;

    public event MouseEventHandler Click;
    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event DragEventHandler DragStart;
    public event DragEventHandler DragEnd;
    public event DragEventHandler DragDrop;
    public event FocusEventHandler GotFocus;
    public event PropertyChangedEventHandler<bool> IsVisibleChanged;
    public event PropertyChangedEventHandler<bool> ControlShown;
    public event PropertyChangedEventHandler<bool> ControlHidden;
    // Raised when the language changes; nothing in the stand-in changes it, so it stays quiet.
    public event PropertyChangedEventHandler<dfLanguageCode> Localized;
    public event PropertyChangedEventHandler<Vector2> SizeChanged;

    /// <summary>
    /// Daikon Forge keeps a box collider on each control for its mouse picking; here it is made
    /// the first time the code asks for it, the control's box, a trigger that the world's
    /// raycasts pass through.
    /// </summary>
    public new Collider collider
    {
        get
        {
            Collider box = GetComponent<Collider>();
            if (box != null)
                return box;
            var made = gameObject.AddComponent<BoxCollider>();
            made.isTrigger = true;
            made.center = new Vector3(size.x / 2f, -size.y / 2f);
            made.size = new Vector3(size.x, size.y);
            return made;
        }
    }

    public dfControl Parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<dfControl>();
                if (c != null)
                    return c;
            }
            return null;
        }
    }

    public dfList<dfControl> Controls
    {
        get
        {
            var list = new List<dfControl>();
            CollectChildren(transform, list);
            var ordered = new dfList<dfControl>();
            ordered.AddRange(list.OrderBy(c => c.ZOrder));
            return ordered;
        }
    }

    static void CollectChildren(Transform t, List<dfControl> list)
    {
        foreach (Transform child in t)
        {
            var c = child.GetComponent<dfControl>();
            if (c != null)
                list.Add(c);
            else
                CollectChildren(child, list);
        }
    }

    public bool IsVisible
    {
        get
        {
            if (!isVisible || gameObject == null || !gameObject.activeInHierarchy || !enabled)
                return false;
            var parent = Parent;
            return parent == null || parent.IsVisible;
        }
        set
        {
            if (isVisible == value)
                return;
            isVisible = value;
            OnIsVisibleChanged();
        }
    }

    public bool IsEnabled
    {
        get
        {
            var parent = Parent;
            return isEnabled && (parent == null || parent.IsEnabled);
        }
        set
        {
            if (isEnabled == value)
                return;
            isEnabled = value;
            Signal("OnIsEnabledChanged", this, value);
        }
    }

    public void Show()
    {
        IsVisible = true;
    }

    public void Hide()
    {
        IsVisible = false;
    }

    public void Enable()
    {
        IsEnabled = true;
    }

    public void Disable()
    {
        IsEnabled = false;
    }

    void OnIsVisibleChanged()
    {
        bool visible = IsVisible;
        if (!visible && HasFocus)
            dfGUIManager.SetFocus(null);
        Signal("OnIsVisibleChanged", this, visible);
        if (IsVisibleChanged != null)
            IsVisibleChanged(this, visible);
        if (visible && ControlShown != null)
            ControlShown(this, true);
        if (!visible && ControlHidden != null)
            ControlHidden(this, false);
        foreach (var child in Controls)
        {
            if (child.isVisible)
                child.OnIsVisibleChanged();
        }
    }

    public Vector2 Size
    {
        get { return size; }
        set
        {
            if (size == value)
                return;
            size = value;
            Signal("OnSizeChanged", this, value);
            if (SizeChanged != null)
                SizeChanged(this, value);
        }
    }

    public float Width
    {
        get { return size.x; }
        set { Size = new Vector2(value, size.y); }
    }

    public float Height
    {
        get { return size.y; }
        set { Size = new Vector2(size.x, value); }
    }

    public Vector3 RelativePosition
    {
        get { return relativePosition; }
        set { relativePosition = value; }
    }

    public Vector3 Position
    {
        get { return new Vector3(relativePosition.x, -relativePosition.y); }
        set { relativePosition = new Vector3(value.x, -value.y); }
    }

    public float Opacity
    {
        get { return opacity; }
        set { opacity = Mathf.Clamp01(value); }
    }

    public Color32 Color
    {
        get { return color; }
        set { color = value; }
    }

    public Vector2 MaximumSize
    {
        get { return maxSize; }
        set { maxSize = value; }
    }

    public int zindex
    {
        get { return ZOrder; }
        set { ZOrder = value; }
    }

    public int RenderOrder
    {
        get { return ZOrder; }
    }

    public int ZOrder
    {
        get { return zOrder; }
        set { zOrder = value; }
    }

    public bool IsInteractive
    {
        get { return isInteractive; }
        set { isInteractive = value; }
    }

    public void BringToFront()
    {
        var parent = Parent;
        ZOrder = parent == null ? 0 : parent.Controls.Max(c => c.ZOrder) + 1;
    }

    public void Invalidate()
    {
    }

    public void Invalidate(bool invalidateChildren)
    {
    }

    public void PerformLayout()
    {
    }

    public void OnResolutionChanged(Vector2 previousResolution, Vector2 currentResolution)
    {
    }

    public float PixelsToUnits()
    {
        var manager = GetManager();
        return manager != null ? manager.PixelsToUnits() : 2f / Screen.height;
    }

    public bool ContainsMouse
    {
        get
        {
            var under = dfInputManager.ControlUnderMouse;
            return under != null && under.transform.IsChildOf(transform);
        }
    }

    public void OnParentChanged()
    {
    }

    public dfGUIManager GUIManager
    {
        get { return GetManager(); }
    }

    public Rect GetScreenRect()
    {
        Vector3 p = GetAbsolutePosition();
        return new Rect(p.x, p.y, size.x, size.y);
    }

    public Vector3 GetCenter()
    {
        return transform.position + new Vector3(size.x, -size.y) * 0.5f * PixelsToUnits();
    }

    Vector3 GetAbsolutePosition()
    {
        var parent = Parent;
        return parent == null ? relativePosition : parent.GetAbsolutePosition() + relativePosition;
    }

    // Removes every child control (Galmetec's addition): detached at once, destroyed at the end
    // of the frame.
    public void Clear()
    {
        foreach (var child in Controls)
        {
            child.transform.parent = null;
            Destroy(child.gameObject);
        }
    }

    bool HasFocus
    {
        get { return dfGUIManager.GetFocusedControl() == this; }
    }

    public bool ContainsFocus
    {
        get
        {
            var focused = dfGUIManager.GetFocusedControl();
            return focused != null && focused.transform.IsChildOf(transform);
        }
    }

    public void Focus()
    {
        dfGUIManager.SetFocus(this);
    }

    public void Unfocus()
    {
        if (ContainsFocus)
            dfGUIManager.SetFocus(null);
    }

    internal void RaiseFocus(dfControl gotFocus, dfControl lostFocus, bool got)
    {
        var args = new dfFocusEventArgs(this, gotFocus, lostFocus);
        Signal(got ? "OnGotFocus" : "OnLostFocus", this, args);
        if (got && GotFocus != null)
            GotFocus(this, args);
    }

    public dfGUIManager GetManager()
    {
        return GetComponentInParent<dfGUIManager>();
    }

    public T AddControl<T>() where T : dfControl
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = transform;
        return go.AddComponent<T>();
    }

    // A control moved to another parent keeps its place on the screen, as a reparented
    // GameObject keeps its place in the world: its relative position is taken anew.
    public void AddControl(dfControl child)
    {
        Vector3 at = child.GetAbsolutePosition();
        child.transform.parent = transform;
        child.relativePosition = at - GetAbsolutePosition();
    }

    public void RemoveControl(dfControl child)
    {
        if (child.transform.parent != transform)
            return;
        child.relativePosition = child.GetAbsolutePosition();
        child.transform.parent = null;
    }

    // Galmetec's addition: with destroy the removed control's GameObject is destroyed as well.
    public void RemoveControl(dfControl child, bool destroy)
    {
        RemoveControl(child);
        if (destroy)
            Destroy(child.gameObject);
    }

    public dfControl AddPrefab(GameObject prefab)
    {
        var go = Instantiate(prefab);
        go.transform.parent = transform;
        return go.GetComponent<dfControl>();
    }

    // Raises a Daikon Forge event as a message: every script on this GameObject with a method of
    // that name taking these arguments (or none) is called.
    protected internal bool Signal(string eventName, params object[] args)
    {
        bool handled = false;
        foreach (var target in GetComponents<MonoBehaviour>())
        {
            if (!target.enabled)
                continue;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(dfControl).Assembly; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == eventName && Matches(m.GetParameters(), args));
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                }
                catch (TargetInvocationException e)
                {
                    // What the handler threw, as Unity reports it.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                handled = true;
                break;
            }
        }
        return handled;
    }

    static bool Matches(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length == 0)
            return true;
        if (parameters.Length != args.Length)
            return false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == null ? parameters[i].ParameterType.IsValueType : !parameters[i].ParameterType.IsInstanceOfType(args[i]))
                return false;
        }
        return true;
    }

    internal bool AcceptsInput
    {
        get
        {
            var allowed = dfInputManager.AllowedForEventControls;
            return IsVisible && IsEnabled && (allowed == null || allowed.Count == 0 || allowed.Contains(this));
        }
    }

    protected virtual void OnClicked(dfMouseEventArgs args)
    {
    }

    protected virtual void OnPressed(bool pressed)
    {
    }

    public void OnDragEnd(dfDragEventArgs args)
    {
        if (!args.Used)
        {
            Signal("OnDragEnd", this, args);
            if (DragEnd != null)
                DragEnd(this, args);
        }
        var parent = Parent;
        if (parent != null)
            parent.OnDragEnd(args);
    }

    // A drag start (or, with drop, a drag drop) raised here and bubbled to the parent controls.
    void OnDragHost(dfDragEventArgs args, bool drop)
    {
        if (!args.Used)
        {
            Signal(drop ? "OnDragDrop" : "OnDragStart", this, args);
            DragEventHandler handler = drop ? DragDrop : DragStart;
            if (handler != null)
                handler(this, args);
        }
        var parent = Parent;
        if (parent != null)
            parent.OnDragHost(args, drop);
    }

    protected virtual void OnMouseDownHost(dfMouseEventArgs args)
    {
        if (!args.Used)
        {
            OnPressed(true);
            Signal("OnMouseDown", this, args);
            if (MouseDown != null)
                MouseDown(this, args);
        }
        var parent = Parent;
        if (parent != null)
            parent.OnMouseDownHost(args);
    }

    protected virtual void OnMouseUpHost(dfMouseEventArgs args)
    {
        if (!args.Used)
        {
            OnPressed(false);
            Signal("OnMouseUp", this, args);
            if (MouseUp != null)
                MouseUp(this, args);
        }
        var parent = Parent;
        if (parent != null)
            parent.OnMouseUpHost(args);
    }

    protected virtual void OnClickHost(dfMouseEventArgs args)
    {
        if (!args.Used)
        {
            Signal("OnClick", this, args);
            if (Click != null)
                Click(this, args);
            OnClicked(args);
        }
        var parent = Parent;
        if (parent != null)
            parent.OnClickHost(args);
    }

    // Host: the text this control shows ("" for controls without text).
    public virtual string HostText
    {
        get { return ""; }
    }

    // Host: a left click as Daikon Forge delivers it: focus, MouseDown, MouseUp, Click, each also
    // sent as a message to the scripts on the GameObject and bubbled to the parent controls.
    public void HostClick()
    {
        if (HostPress())
            HostRelease();
    }

    // Host: the left button goes down over this control: focus and MouseDown (a button takes its
    // pressed state); false when the control takes no input.
    public bool HostPress()
    {
        if (!AcceptsInput)
            return false;
        dfInputManager.ControlUnderMouse = this;
        if (canFocus && IsInteractive)
            Focus();
        OnMouseDownHost(new dfMouseEventArgs(this, dfMouseButtons.Left, 1, default(Ray), Input.mousePosition, 0f));
        return true;
    }

    // Host: the left button pressed over this control comes up there: MouseUp, then Click.
    public void HostRelease()
    {
        var args = new dfMouseEventArgs(this, dfMouseButtons.Left, 1, default(Ray), Input.mousePosition, 0f);
        OnMouseUpHost(args);
        if (this)
            OnClickHost(args);
    }

    // Host: a mouse drag begins on this control: DragStart, also sent as a message and bubbled to
    // the parent controls. A handler that takes the drag sets the state to Dragging.
    public dfDragEventArgs HostDragStart()
    {
        var args = new dfDragEventArgs(this) { Position = Input.mousePosition };
        if (AcceptsInput)
            OnDragHost(args, false);
        return args;
    }

    // Host: the drag begun on this control is dropped on target: DragDrop there (a handler that
    // takes the drop sets the state to Dropped), then DragEnd here.
    public void HostDrop(dfControl target, dfDragEventArgs started)
    {
        if (started.State != dfDragDropState.Dragging)
            return;
        var drop = new dfDragEventArgs(this) { State = dfDragDropState.Dragging, Data = started.Data, Target = target, Position = Input.mousePosition };
        target.OnDragHost(drop, true);
        var end = new dfDragEventArgs(this) { Data = started.Data, Target = target, Position = Input.mousePosition };
        end.State = drop.State == dfDragDropState.Dragging ? dfDragDropState.Cancelled : drop.State;
        if (this)
            OnDragEnd(end);
    }

    // Host: every visible control in the scene.
    public static IEnumerable<dfControl> HostVisibleControls()
    {
        return FindObjectsOfType<dfControl>().Where(c => c.IsVisible && (c.GetManager() == null || !c.GetManager().RenderingSuspended));
    }
}
