using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using _GUI._Daikon.Core;
using UnityEngine;

/// <summary>
/// The views' parts of the program's start: controls made for a component's fields, as the
/// editor's prefabs hold them, and the event bindings the editor made between a control's event
/// and a script's handler.
/// </summary>
public static partial class ProgramStart
{
    const int MaxFillDepth = 3;

    /// <summary>
    /// Fields of a view that hold what the code picks at run time, empty in the editor's prefab.
    /// </summary>
    static readonly string[] LeftEmpty =
    {
        "UIShopMenu.CurrentChampionButton",
        "UIShopMenu.CurrentSkinPanel",
        "UISection.selectedChild",
        "UIPlayMenu.selectedMapButton",
    };

    /// <summary>
    /// A child GameObject named name under parent, holding the control T.
    /// </summary>
    static T Control<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// A view script T on its own child GameObject, on the control it wraps: a dfButton for
    /// buttons, a dfPanel for the others.
    /// </summary>
    static T View<T>(GameObject parent, string name) where T : Component
    {
        return (T)View(parent, name, typeof(T));
    }

    static Component View(GameObject parent, string name, Type type)
    {
        GameObject go = parent != null ? Child(parent, name) : new GameObject(name);
        go.AddComponent(typeof(UIButton).IsAssignableFrom(type) ? typeof(dfButton) : typeof(dfPanel));
        return go.AddComponent(type);
    }

    /// <summary>
    /// A prefab that the code copies (Instantiate/AddPrefab): a root object, an asset while a
    /// layout is built, holding the control TControl and the scripts, their fields filled.
    /// </summary>
    static GameObject Prefab<TControl>(string name, params Type[] scripts) where TControl : dfControl
    {
        var go = new GameObject(name);
        go.AddComponent<TControl>();
        foreach (Type script in scripts)
            go.AddComponent(script);
        FillControls(go);
        return go;
    }

    /// <summary>
    /// A button that brings in menu (a UIMenuButton kind on a dfButton), with its pad navigation.
    /// </summary>
    static dfButton MenuButton<T>(GameObject parent, string name, UIMenu menu) where T : UIMenuButton
    {
        var button = View<T>(parent, name);
        button.Menu = menu;
        button.gameObject.AddComponent<ControlNavigation>();
        return button.GetComponent<dfButton>();
    }

    /// <summary>
    /// The views hidden in the editor's prefab until the code shows them: their controls start
    /// invisible.
    /// </summary>
    static void StartHidden(params Component[] views)
    {
        foreach (Component view in views)
            view.GetComponent<dfControl>().IsVisible = false;
    }

    /// <summary>
    /// The dialog UIPopup shows, with its three buttons, its text and its preloader.
    /// </summary>
    static _GUI._Daikon.Popup.UIDialog Dialog(GameObject parent)
    {
        var dialog = View<_GUI._Daikon.Popup.UIDialog>(parent, "Dialog");
        dialog.buttonLeft = Control<dfButton>(dialog.gameObject, "ButtonLeft");
        dialog.buttonCenter = Control<dfButton>(dialog.gameObject, "ButtonCenter");
        dialog.buttonRight = Control<dfButton>(dialog.gameObject, "ButtonRight");
        dialog.buttonLeft.gameObject.AddComponent<ControlNavigation>();
        dialog.buttonCenter.gameObject.AddComponent<ControlNavigation>();
        dialog.buttonRight.gameObject.AddComponent<ControlNavigation>();
        // The code turns the right button's sprites between red and green by name.
        dialog.buttonRight.BackgroundSprite = "button-red";
        dialog.buttonRight.FocusSprite = "button-red-focus";
        dialog.textMessage = Control<dfLabel>(dialog.gameObject, "TextMessage");
        dialog.preloader = Control<dfPanel>(dialog.gameObject, "Preloader").gameObject;
        dialog.FullScreenBackground = Control<dfPanel>(parent, "FullScreenBackground");
        return dialog;
    }

    // ---- the controls for a component's fields ----

    /// <summary>
    /// For every script under root, each of its serialized fields still empty that holds a
    /// control (df*), a view script (see IsViewPart) or a GameObject gets a child named after the
    /// field; a field of a menu type (a UIMenu kind) or of another type marked shared gets the one
    /// under root, when there is one; menus are made by the caller, and a field of the plain
    /// UIMenu type is left to it.
    /// Arrays and lists start empty, as Unity's serializer leaves them.
    /// </summary>
    static void FillControls(GameObject root, params Type[] shared)
    {
        foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
            FillFields(root, script, shared, 0);
    }

    static void FillFields(GameObject root, Component script, Type[] shared, int depth)
    {
        // Pad navigation's fields point at other controls, set by the code or left empty.
        if (script is ControlNavigation)
            return;
        for (Type t = script.GetType(); t != null && t.Assembly == typeof(ProgramStart).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Serialized(field) || LeftEmpty.Contains(t.Name + "." + field.Name))
                    continue;
                Type type = field.FieldType;
                object value = field.GetValue(script);
                if (type.IsArray)
                {
                    if (value == null)
                        field.SetValue(script, Array.CreateInstance(type.GetElementType(), 0));
                    continue;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (value == null)
                        field.SetValue(script, Activator.CreateInstance(type));
                    continue;
                }
                if (!IsViewPart(type) || (value as UnityEngine.Object) != null)
                    continue;
                if (typeof(UIMenu).IsAssignableFrom(type) || shared.Contains(type))
                {
                    Component found = type == typeof(UIMenu) ? null : root.GetComponentsInChildren(type, true).FirstOrDefault();
                    if (found != null)
                        field.SetValue(script, found);
                    if (found != null || typeof(UIMenu).IsAssignableFrom(type))
                        continue;
                }
                if (depth >= MaxFillDepth)
                    continue;

                GameObject parent = IsPrefabField(field) ? null : script.gameObject;
                field.SetValue(script, FieldPart(root, parent, field.Name, type, shared, depth));
            }
        }
    }

    static object FieldPart(GameObject root, GameObject parent, string name, Type type, Type[] shared, int depth)
    {
        if (IsEngineComponent(type))
        {
            GameObject go = parent != null ? Child(parent, name) : new GameObject(name);
            return type == typeof(Transform) ? go.transform : go.AddComponent(type);
        }
        if (type == typeof(GameObject) || typeof(dfControl).IsAssignableFrom(type))
        {
            GameObject go = parent != null ? Child(parent, name) : new GameObject(name);
            Component control = go.AddComponent(type == typeof(GameObject) || type == typeof(dfControl) ? typeof(dfPanel) : type);
            return type == typeof(GameObject) ? (object)go : control;
        }
        Component view = View(parent, name, type);
        FillFields(root, view, shared, depth + 1);
        return view;
    }

    /// <summary>
    /// A GameObject, a control, or a script of the game or of Daikon Forge (a view script, a
    /// tween, a layout); not an engine component (art), a manager (one of a kind) nor an entity
    /// (a prefab that a view only points to).
    /// </summary>
    /// <summary>
    /// A field named ...Prefab points to a prefab of its own, not to a child: made as a root
    /// object (an asset while a prefab is built), copied by the code with Instantiate/AddPrefab.
    /// </summary>
    static bool IsPrefabField(FieldInfo field)
    {
        return field.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
    }

    static bool IsViewPart(Type type)
    {
        if (type == typeof(GameObject) || (typeof(dfControl).IsAssignableFrom(type) && !type.IsAbstract))
            return true;
        if (IsEngineComponent(type))
            return true;
        return typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract
            && (type.Namespace == null || !type.Namespace.StartsWith("UnityEngine"))
            && !IsManager(type) && !typeof(Assets._Controllable.BasicEntity.Entity).IsAssignableFrom(type);
    }

    /// <summary>
    /// An engine component a view points to (a camera, a particle system, a light, a renderer, a
    /// transform marking a place): a plain child holding it.
    /// </summary>
    static bool IsEngineComponent(Type type)
    {
        return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(MonoBehaviour).IsAssignableFrom(type)
            && type.Namespace == "UnityEngine";
    }

    static bool IsManager(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Singleton<>) || t.GetGenericTypeDefinition() == typeof(PersistentSingleton<>)))
                return true;
        }
        return false;
    }

    static bool Serialized(FieldInfo field)
    {
        if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(HideInInspector), false))
            return false;
        return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
    }

    // ---- the event bindings ----

    /// <summary>
    /// Binds the event of the control named control, under the script T in root (made as a child
    /// of the script when there is none), to the script's handler.
    /// </summary>
    static void Bind<T>(GameObject root, string control, string handler, string eventName = "Click") where T : Component
    {
        T target = root.GetComponentsInChildren<T>(true).FirstOrDefault();
        if (target == null)
        {
            Debug.LogError("No " + typeof(T).Name + " to bind " + control + " to");
            return;
        }
        Transform source = FindDeep(target.transform, control);
        dfControl sourceControl = source != null ? source.GetComponent<dfControl>() : (dfControl)Child(target.gameObject, control).AddComponent(ControlFor(eventName));
        Bind(sourceControl, target, handler, eventName);
    }

    /// <summary>
    /// Binds the event of the control source to the handler of the script target.
    /// </summary>
    static void Bind(dfControl source, Component target, string handler, string eventName = "Click")
    {
        EventBinding binding = source.gameObject.AddComponent<EventBinding>();
        binding.DataSource = source;
        binding.EventName = eventName;
        binding.DataTarget = target;
        binding.MethodName = handler;
    }

    /// <summary>
    /// The control that raises the event: a checkbox, a slider or a button.
    /// </summary>
    static Type ControlFor(string eventName)
    {
        if (eventName == "CheckChanged")
            return typeof(dfCheckbox);
        if (eventName == "ValueChanged")
            return typeof(dfSlider);
        return typeof(dfButton);
    }

    static Transform FindDeep(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;
            Transform found = FindDeep(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// An event binding as the editor makes it (Daikon Forge's dfEventBinding): while enabled, the
    /// source control's event calls the target script's method, with the event's arguments or
    /// with none.
    /// </summary>
    public class EventBinding : MonoBehaviour
    {
        public Component DataSource;
        public string EventName;
        public Component DataTarget;
        public string MethodName;

        EventInfo boundEvent;
        Delegate handler;

        void OnEnable()
        {
            if (DataSource == null || DataTarget == null || handler != null)
                return;
            boundEvent = DataSource.GetType().GetEvent(EventName);
            MethodInfo method = boundEvent == null ? null : FindHandler(DataTarget.GetType(), MethodName, boundEvent.EventHandlerType);
            if (boundEvent == null || method == null)
            {
                Debug.LogError("Can't bind " + DataSource.name + "." + EventName + " to " + DataTarget.GetType().Name + "." + MethodName);
                return;
            }
            handler = CreateHandler(boundEvent.EventHandlerType, DataTarget, method);
            boundEvent.AddEventHandler(DataSource, handler);
        }

        void OnDisable()
        {
            if (handler != null && DataSource != null)
                boundEvent.RemoveEventHandler(DataSource, handler);
            handler = null;
        }

        /// <summary>
        /// The target's method of that name: of its overloads, the one taking the event's
        /// arguments, else the one taking none, else the only one.
        /// </summary>
        static MethodInfo FindHandler(Type type, string name, Type handlerType)
        {
            ParameterInfo[] args = handlerType.GetMethod("Invoke").GetParameters();
            MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == name).ToArray();
            return methods.FirstOrDefault(m => Takes(m.GetParameters(), args))
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
                ?? (methods.Length == 1 ? methods[0] : null);
        }

        static bool Takes(ParameterInfo[] wanted, ParameterInfo[] args)
        {
            if (wanted.Length == 0 || wanted.Length > args.Length)
                return false;
            for (int i = 0; i < wanted.Length; i++)
            {
                Type a = args[i].ParameterType, w = wanted[i].ParameterType;
                if (!w.IsAssignableFrom(a) && !a.IsAssignableFrom(w))
                    return false;
            }
            return true;
        }

        static Delegate CreateHandler(Type handlerType, object target, MethodInfo method)
        {
            ParameterExpression[] args = handlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            ParameterInfo[] wanted = method.GetParameters();
            IEnumerable<Expression> passed = wanted.Length == 0
                ? Enumerable.Empty<Expression>()
                : args.Take(wanted.Length).Select((a, i) => (Expression)Expression.Convert(a, wanted[i].ParameterType));
            Expression call = Expression.Call(Expression.Constant(target), method, passed);
            return Expression.Lambda(handlerType, call, args).Compile();
        }
    }
}
