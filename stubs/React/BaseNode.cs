// Stand-in for React's (the React behaviour-tree asset) tree nodes: a node runs as an enumerator that yields Continue while it works and ends with Success or Failure.
using System.Collections.Generic;

namespace React
{
    public abstract class BaseNode
    {
        public abstract IEnumerator<NodeResult> NodeTask(Reactor reactor);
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
}
