namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A UIElement on a dfPanel.
    /// </summary>
    public class UIPanel : UIElement
    {
    }
}
