using Assets._Controllable.BasicEntity;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The selected target: shown with its name while there is one.
    /// </summary>
    public class HUDTarget : HUDElement
    {
        public dfLabel TargetName;

        private IEntityControllable target;
        public IEntityControllable Target
        {
            get { return target; }
            set
            {
                target = value;
                if (target == null)
                {
                    Hide();
                    return;
                }

                if (TargetName != null)
                    TargetName.Text = target.EntityName;
                Show();
            }
        }
    }
}
