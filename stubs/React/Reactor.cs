// Stand-in for React's Reactor (the React behaviour-tree asset): the component that steps a Reactable's tree, one step every tickDuration seconds, starting it over when it ends.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace React
{
    public class Reactor : MonoBehaviour
    {
        public Reactable reactable;
        public float tickDuration = 0.1f;

        IEnumerator<NodeResult> task;
        float nextTick;
        readonly Dictionary<string, KeyValuePair<Component, MethodInfo>> methods = new Dictionary<string, KeyValuePair<Component, MethodInfo>>();

        void OnDisable()
        {
            task = null;
        }

        void Update()
        {
            if (reactable == null || reactable.root == null || Time.time < nextTick)
                return;
            nextTick = Time.time + tickDuration;
            Step();
        }

        /// <summary>Advances the tree by one step and returns what the root reported.</summary>
        public NodeResult Step()
        {
            if (reactable == null || reactable.root == null)
                return NodeResult.Failure;
            if (task == null)
                task = reactable.root.NodeTask(this);
            if (!task.MoveNext())
            {
                task = null;
                return NodeResult.Success;
            }
            NodeResult result = task.Current;
            if (result != NodeResult.Continue)
                task = null;
            return result;
        }

        /// <summary>
        /// Calls the parameterless method of that name on the first component of this GameObject
        /// that has it; null when none has.
        /// </summary>
        public object CallMethod(string methodName)
        {
            KeyValuePair<Component, MethodInfo> target;
            if (!methods.TryGetValue(methodName, out target) || target.Key == null)
            {
                target = default(KeyValuePair<Component, MethodInfo>);
                foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                    if (method != null)
                    {
                        target = new KeyValuePair<Component, MethodInfo>(component, method);
                        break;
                    }
                }
                if (target.Key == null)
                {
                    Debug.LogWarning("[Reactor] No method " + methodName + " on " + name);
                    return null;
                }
                methods[methodName] = target;
            }
            return target.Value.Invoke(target.Key, null);
        }
    }
}
