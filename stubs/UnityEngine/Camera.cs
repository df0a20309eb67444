// Stand-in for UnityEngine.Camera (Unity engine): draws nothing; keeps its settings and does the
// real projection math (perspective or orthographic) with its transform for the screen or its
// target texture.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        float explicitAspect = -1f;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;

        internal Shader replacementShader;
        internal string replacementTag;

        public static Camera main
        {
            get { return AllEnabled().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); }
        }

        static System.Collections.Generic.IEnumerable<Camera> AllEnabled()
        {
            return Engine.SceneObjects()
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Camera>())
                .Where(c => c.enabled);
        }

        /// <summary>
        /// Whether an enabled camera that draws the layer has the point inside its view, between
        /// its clip planes: what a renderer's isVisible tells.
        /// </summary>
        internal static bool AnySees(Vector3 point, int layer)
        {
            foreach (Camera c in AllEnabled())
            {
                Vector3 v = c.WorldToViewportPoint(point);
                if ((c.cullingMask & (1 << layer)) != 0 && v.z >= c.nearClipPlane && v.z <= c.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
                    return true;
            }
            return false;
        }

        public bool isOrthoGraphic
        {
            get { return orthographic; }
            set { orthographic = value; }
        }

        public float aspect
        {
            get { return explicitAspect > 0f ? explicitAspect : (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); }
            set { explicitAspect = value; }
        }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
            set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            rect = other.rect;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            depthTextureMode = other.depthTextureMode;
            targetTexture = other.targetTexture;
            explicitAspect = other.explicitAspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void Render()
        {
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            // Only stored, and nothing renders here, so the shader never takes effect; Unity draws
            // the camera's view with it from then on.
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }

        static Quaternion Conjugate(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Conjugate(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            float halfW = halfH * aspect;
            float vx = halfW == 0f ? 0.5f : 0.5f + p.x / halfW * 0.5f;
            float vy = halfH == 0f ? 0.5f : 0.5f + p.y / halfH * 0.5f;
            return new Vector3(vx, vy, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            float halfW = halfH * aspect;
            var p = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var near = new Vector3(position.x, position.y, nearClipPlane);
            Vector3 origin = ViewportToWorldPoint(near);
            Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2
    }
}
