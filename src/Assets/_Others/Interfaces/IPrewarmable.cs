/*
 * Contract for objects that do preparatory work when Prewarm is called.
 */
namespace Assets._Others.Interfaces
{
    internal interface IPrewarmable
    {
        void Prewarm();
    }
}
