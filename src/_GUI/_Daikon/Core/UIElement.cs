/*
 * Show and Hide act on the dfControl when there is one and otherwise switch the GameObject on or
 * off; IsVisible reads the same source, so they agree. Subclasses that override Initialize call
 * the base so that IsInitialized becomes true.
 */
using UnityEngine;

namespace _GUI._Daikon.Core
{
    /// <summary>
    /// Base of the GUI scripts: wraps the dfControl on the same GameObject. Initialize runs once,
    /// from Start.
    /// </summary>
    public class UIElement : MonoBehaviour
    {
        private dfControl control;
        public dfControl Control
        {
            get
            {
                // Looked up on first use and cached; while no control is found, each access tries
                // again.
                if (control == null)
                    control = GetComponent<dfControl>();
                return control;
            }
        }

        public bool IsInitialized { get; private set; }

        public bool IsVisible
        {
            get
            {
                if (Control != null)
                    return Control.IsVisible;
                return gameObject.activeInHierarchy;
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // Other code may call Initialize before Start; the flag keeps it from running twice.
            if (!IsInitialized)
                Initialize();
        }

        public virtual void Initialize()
        {
            IsInitialized = true;
        }

        public virtual void Show()
        {
            if (Control != null)
                Control.Show();
            else
                gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            if (Control != null)
                Control.Hide();
            else
                gameObject.SetActive(false);
        }
    }
}
