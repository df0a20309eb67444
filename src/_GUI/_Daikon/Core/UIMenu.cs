using UnityEngine;

namespace _GUI._Daikon.Core
{
    /// <summary>
    /// A menu in the menu tree. Its Parent is the nearest UIMenu above it in the hierarchy; a
    /// parent shows one child menu at a time (CurrentChild) and raises onChildMenuChange when that
    /// child changes. BringIn shows this menu, makes it the current child of its parents and, when
    /// it has no current child yet, brings in its InitialChild.
    /// </summary>
    public class UIMenu : UIElement
    {
        public delegate void OnChildMenuChange(UIMenu currentMenu, UIMenu nextMenu);
        public event OnChildMenuChange onChildMenuChange;

        public UIMenu InitialChild;

        public UIMenu CurrentChild { get; private set; }

        /// <summary>
        /// The game state this menu belongs to (None for most menus), set on the menu.
        /// </summary>
        public GameStateType StateType;

        public GameState GameState
        {
            get
            {
                GameStateItem item = GameStates.instance != null ? GameStates.instance.GetGameStateItem(StateType) : null;
                return item != null ? item.State : null;
            }
        }

        public UIMenu Parent
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    UIMenu menu = t.GetComponent<UIMenu>();
                    if (menu != null)
                        return menu;
                }
                return null;
            }
        }

        public virtual void BringIn()
        {
            UIMenu parent = Parent;
            if (parent != null)
                parent.SetCurrentChild(this);

            Show();

            if (CurrentChild == null && InitialChild != null)
                InitialChild.BringIn();
        }

        /// <summary>
        /// Hides this menu and dismisses its current child, so the next BringIn starts again from
        /// the initial child.
        /// </summary>
        public virtual void Dismiss()
        {
            if (CurrentChild != null)
            {
                UIMenu child = CurrentChild;
                CurrentChild = null;
                child.Dismiss();
            }

            Hide();
        }

        /// <summary>
        /// Brings this menu's parents in without resetting them, dismisses the previous child and
        /// raises onChildMenuChange with the previous and the new child.
        /// </summary>
        void SetCurrentChild(UIMenu child)
        {
            UIMenu parent = Parent;
            if (parent != null)
                parent.SetCurrentChild(this);

            if (!IsVisible)
                Show();

            if (CurrentChild == child)
                return;

            UIMenu previous = CurrentChild;
            CurrentChild = child;

            if (previous != null)
                previous.Dismiss();

            if (onChildMenuChange != null)
                onChildMenuChange(previous, child);
        }
    }
}
