/*
 * Setting Target writes the name once and shows the panel, or hides the panel for null. Update
 * rewrites the life every frame with both values rounded up, so 12.3 of 50 reads 13/50.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The selected target: shown with its name and its life while there is one.
    /// </summary>
    public class HUDTarget : HUDElement
    {
        public dfLabel TargetName;
        public dfLabel TargetLife;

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

        private void Update()
        {
            // The name is set only when the target changes, while the life is read again each
            // frame.
            if (target != null && TargetLife != null)
                TargetLife.Text = Mathf.CeilToInt(target.Life) + "/" + Mathf.CeilToInt(target.MaxLife);
        }
    }
}
