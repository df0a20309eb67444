// Stand-in for the Unity engine's UnityEngine.Assertions namespace: the game imports it and calls
// none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
