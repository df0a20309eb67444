/*
 * Shows a splice button as enabled or disabled and, on mouse down, marks it enabled and passes its
 * SplicePosition to SkillsMenu.SetSkill.
 */
using UnityEngine;

namespace Assets._OutGame
{
    public class SkillSplice : MonoBehaviour
    {
        public dfSprite EnabledTexture;
        public dfSprite DisabledTexture;
        public dfTextureSprite Icon;

        public AudioEvent AudioEvent;

        [HideInInspector]
        public SkillsMenu SkillsMenu;
        [HideInInspector]
        public int SplicePosition;

        private void Awake()
        {
            var button = GetComponent<dfButton>();
            // Selection is triggered by mouse down, not by click; OnDestroy removes the same
            // handler.
            button.MouseDown += OnMouseDown;
        }
     

        private void OnDestroy()
        {
            var button = GetComponent<dfButton>();
            button.MouseDown -= OnMouseDown;
        }

        private void Start()
        {
            EnabledTexture.Show();
            DisabledTexture.Hide();
        }

        public void Activate()
        {
            // Activation reuses Start, which shows the enabled sprite and hides the disabled one.
            Start();
        }

        public void Deactivate()
        {
            EnabledTexture.Hide();
            DisabledTexture.Show();
        }

        public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            EnabledTexture.Show();
            DisabledTexture.Hide();

            // SkillsMenu and SplicePosition are hidden from the inspector, so they must be set
            // before the first mouse down.
            SkillsMenu.SetSkill(SplicePosition);

        }

        public void OnMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
        {
            OnClick(control, mouseEvent);
        }
    }
}
