namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A button that brings in its menu when clicked; it counts as selected while that menu is
    /// visible.
    /// </summary>
    public class UIMenuButton : UIButton
    {
        public UIMenu Menu;

        public override void Initialize()
        {
            base.Initialize();
            if (Control != null)
                Control.Click += OnMenuButtonClick;
        }

        protected virtual void OnDestroy()
        {
            if (Control != null)
                Control.Click -= OnMenuButtonClick;
        }

        protected override void Update()
        {
            base.Update();
            IsSelected = Menu != null && Menu.IsVisible;
        }

        void OnMenuButtonClick(dfControl control, dfMouseEventArgs args)
        {
            if (Menu != null)
                Menu.BringIn();
        }
    }
}
