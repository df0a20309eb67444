// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout) and Gizmos: nothing is drawn;
// window functions are called as Unity calls them, and controls give back what a frame without
// user interaction gives (buttons not pressed, fields and toggles unchanged).
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static string nextControlName;
        static string focusedControl = "";

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.Scale(Vector3.one);
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void SetNextControlName(string name)
        {
            nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            focusedControl = name ?? "";
        }

        public static void DragWindow()
        {
        }

        internal static void ControlDrawn()
        {
            nextControlName = null;
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The window function runs once per call and the rectangle comes back unchanged; Unity
        /// calls the function for each GUI event and gives back the moved or resized rectangle.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.ControlDrawn();
        }

        /// <summary>
        /// Always false, as no click ever happens here; Unity's Button gives true in the frame the
        /// user clicks it.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.ControlDrawn();
            return false;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            GUI.ControlDrawn();
            return text;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.ControlDrawn();
            return value;
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.Scale(Vector3.one);

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
