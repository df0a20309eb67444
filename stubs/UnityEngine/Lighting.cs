// Stand-in for the Unity engine's Light, LightmapSettings, LightProbes and RenderSettings: plain
// values, nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows;
        public int cullingMask = -1;
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public sealed class LightProbes : Object
    {
        float[] coefficientValues = new float[0];
        Vector3[] positionValues = new Vector3[0];

        // As in Unity, the arrays are handed out and taken in as copies.
        public float[] coefficients
        {
            get { return (float[])coefficientValues.Clone(); }
            set { coefficientValues = value == null ? new float[0] : (float[])value.Clone(); }
        }

        public int count { get { return positionValues.Length; } }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
