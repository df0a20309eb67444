// Stand-in for React's (the React behaviour-tree asset) tree nodes: a node runs as an enumerator that yields Continue while it works and ends with Success or Failure.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace React
{
    public abstract class BaseNode
    {
        public abstract IEnumerator<NodeResult> NodeTask(Reactor reactor);
    }

    /// <summary>Runs its children in order until one ends with stopOn, and ends with that; else with the other result.</summary>
    public abstract class Composite : BaseNode
    {
        public List<BaseNode> children = new List<BaseNode>();

        protected abstract NodeResult StopOn { get; }

        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            foreach (BaseNode child in children)
            {
                NodeResult result = NodeResult.Failure;
                IEnumerator<NodeResult> task = child.NodeTask(reactor);
                while (task.MoveNext())
                {
                    result = task.Current;
                    if (result != NodeResult.Continue)
                        break;
                    yield return NodeResult.Continue;
                }
                if (result == StopOn)
                {
                    yield return StopOn;
                    yield break;
                }
            }
            yield return StopOn == NodeResult.Success ? NodeResult.Failure : NodeResult.Success;
        }
    }

    /// <summary>Runs its children in order; succeeds at the first child that succeeds.</summary>
    public class Selector : Composite
    {
        protected override NodeResult StopOn { get { return NodeResult.Success; } }
    }

    /// <summary>Runs its children in order; fails at the first child that fails.</summary>
    public class Sequence : Composite
    {
        protected override NodeResult StopOn { get { return NodeResult.Failure; } }
    }

    /// <summary>Calls the method functionName, without arguments, of a script on the reactor's object.</summary>
    public abstract class FunctionNode : BaseNode
    {
        public string functionName;

        protected object Call(Reactor reactor)
        {
            foreach (MonoBehaviour script in reactor.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public, null, new System.Type[0], null);
                if (method != null)
                    return method.Invoke(script, null);
            }
            Debug.LogError("[React] No function " + functionName + " on " + reactor.name);
            return null;
        }
    }

    /// <summary>Succeeds when its function (a bool) is true.</summary>
    public class Condition : FunctionNode
    {
        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            yield return true.Equals(Call(reactor)) ? NodeResult.Success : NodeResult.Failure;
        }
    }

    /// <summary>Runs its function (an enumerator of results) and reports what it reports.</summary>
    public class Action : FunctionNode
    {
        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            IEnumerator<NodeResult> task = Call(reactor) as IEnumerator<NodeResult>;
            if (task == null)
            {
                yield return NodeResult.Failure;
                yield break;
            }
            while (task.MoveNext())
                yield return task.Current;
        }
    }
}
