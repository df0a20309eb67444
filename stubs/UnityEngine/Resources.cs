// Stand-in for UnityEngine.Resources (Unity engine): hands out what the program registered under
// the name (Engine.RegisterPrefab).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadResource(path);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Engine.LoadResource(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// Empty in this stub, so nothing is freed; Unity unloads the asset from memory here.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { done = true };
        }
    }
}
