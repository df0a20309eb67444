// Stand-in for React's Reactable (the React behaviour-tree asset; the game names it without the React namespace): a behaviour-tree asset holding its root node.
using React;

public class Reactable : UnityEngine.Object
{
    public BaseNode root;
}
