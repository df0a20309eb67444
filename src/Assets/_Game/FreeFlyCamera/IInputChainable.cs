/*
 * Input source that wraps another IInput, and SetSource returns the chainable itself, so sources
 * can be linked in one expression.
 */
namespace Assets._Game.FreeFlyCamera
{
    internal interface IInputChainable : IInput
    {
        IInputChainable SetSource(IInput input);
    }
}
