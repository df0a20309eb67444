// Stand-in for React's (the React behaviour-tree asset) tree nodes: a node runs as an enumerator that yields Continue while it works and ends with Success or Failure.
using System.Collections.Generic;

namespace React
{
    public abstract class BaseNode
    {
        public abstract IEnumerator<NodeResult> NodeTask(Reactor reactor);
    }

    /// <summary>Runs its children in order; fails at the first child that fails.</summary>
    public class Sequence : BaseNode
    {
        public List<BaseNode> children = new List<BaseNode>();

        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            foreach (BaseNode child in children)
            {
                NodeResult result = NodeResult.Continue;
                IEnumerator<NodeResult> task = child.NodeTask(reactor);
                while (task.MoveNext())
                {
                    result = task.Current;
                    if (result != NodeResult.Continue)
                        break;
                    yield return NodeResult.Continue;
                }
                if (result == NodeResult.Failure)
                {
                    yield return NodeResult.Failure;
                    yield break;
                }
            }
            yield return NodeResult.Success;
        }
    }

    /// <summary>Runs its children in order; succeeds at the first child that succeeds.</summary>
    public class Selector : BaseNode
    {
        public List<BaseNode> children = new List<BaseNode>();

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
                if (result == NodeResult.Success)
                {
                    yield return NodeResult.Success;
                    yield break;
                }
            }
            yield return NodeResult.Failure;
        }
    }

    /// <summary>Calls a bool method of a component on the reactor's GameObject.</summary>
    public class Condition : BaseNode
    {
        public string methodName;

        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            object value = reactor.CallMethod(methodName);
            yield return value is bool && (bool)value ? NodeResult.Success : NodeResult.Failure;
        }
    }

    /// <summary>
    /// Runs a method of a component on the reactor's GameObject that returns
    /// IEnumerator&lt;NodeResult&gt;, until it yields Success or Failure. Ending without a result
    /// counts as Success.
    /// </summary>
    public class ActionNode : BaseNode
    {
        public string methodName;

        public override IEnumerator<NodeResult> NodeTask(Reactor reactor)
        {
            IEnumerator<NodeResult> task = reactor.CallMethod(methodName) as IEnumerator<NodeResult>;
            if (task == null)
            {
                yield return NodeResult.Failure;
                yield break;
            }
            while (task.MoveNext())
            {
                if (task.Current != NodeResult.Continue)
                {
                    yield return task.Current;
                    yield break;
                }
                yield return NodeResult.Continue;
            }
            yield return NodeResult.Success;
        }
    }
}
