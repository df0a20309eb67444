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
    }
}
