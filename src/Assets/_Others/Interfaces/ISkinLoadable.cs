/*
 * Exposes the name of the skin that an object uses.
 */
namespace Assets._Others.Interfaces
{
    public interface ISkinLoadable
    {
        string SkinName { get; }
    }
}
