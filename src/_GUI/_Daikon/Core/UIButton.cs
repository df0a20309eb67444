namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A UIElement on a dfButton that can be marked as selected.
    /// </summary>
    public class UIButton : UIElement
    {
        protected dfButton button;

        public bool IsSelected { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            button = GetComponent<dfButton>();
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Takes the input focus away from this button's control (or from a control inside it).
        /// </summary>
        public void Unfocus()
        {
            if (Control != null && Control.ContainsFocus)
                Control.Unfocus();
        }
    }
}
