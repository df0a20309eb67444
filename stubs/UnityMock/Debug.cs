// Stand-in for UnityMock.Debug (a logging wrapper over Unity's Debug): passes each message on to UnityEngine.Debug.
namespace UnityMock
{
    public static class Debug
    {
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }
}
