namespace Assets._Game.FreeFlyCamera
{
    /// <summary>
    /// A source of camera input values; the concrete inputs give axes or XY pairs.
    /// </summary>
    public interface IInput
    {
    }
}
