// Stand-in for React.NodeResult (the React behaviour-tree asset): what a tree action reports each time it is stepped.
namespace React
{
    public enum NodeResult
    {
        Success,
        Failure,
        Continue
    }
}
