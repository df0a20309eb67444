/*
 * A base class for GUI layouts. It tracks its own visibility by activating or deactivating its
 * game object, fetches input, GUI and audio components lazily on first use, and passes input-type
 * changes on to its pad-dependent children. Awake records whether the object started active,
 * removes its collider and collects those children, and OnDestroy unsubscribes from the input-type
 * event.
 */
using _GUI._Daikon.Core;
using UnityEngine;

namespace _GUI._Daikon.Layout
{
    public class UILayout : MonoBehaviour
    {
        public bool IsVisible { get; private set; }

        private dfInputManager inputManager;
        public dfInputManager dfInputManager {
            get {
                // Each of these three getters caches the component after the first lookup that
                // finds one. While the component is missing, every access looks it up again.
                if (inputManager == null)
                    inputManager = GetComponent<dfInputManager>();

                return inputManager;
            }
        }

        private dfGUIManager guiManager;
        public dfGUIManager dfGUIManager {
            get {
                if (guiManager == null)
                    guiManager = GetComponent<dfGUIManager>();

                return guiManager;
            }
        }

        private AudioEvents audioEvents;
        public AudioEvents AudioEvents
        {
        	get 
        	{ 
        		if(audioEvents == null)
        		audioEvents = this.gameObject.GetComponentInChildren<AudioEvents>();
        		return audioEvents;
        	}
        }

        protected virtual void Awake()
        {
            IsVisible = gameObject.activeSelf;
            // IsVisible copies the active flag first, so this Show call changes nothing on an
            // object that is already active.
            Show();

            Destroy(this.collider);

            // Passing true includes inactive children, so controls that are hidden now still
            // receive input-type updates.
            padDependantsControls = gameObject.GetComponentsInChildren<UIPadDependant>(true);

            InputManager.onInputTypeChanged += OnInputTypeChanged;
        }

        protected virtual void OnDestroy()
        {
            InputManager.onInputTypeChanged -= OnInputTypeChanged;
        }

        private UIPadDependant[] padDependantsControls;
        private void OnInputTypeChanged(InputType type)
        {
            foreach (var c in padDependantsControls)
            {
                c.AdjustToInputType(type);
            }
        }

        public virtual void Show()
        {
            // Show and Hide compare against IsVisible rather than the object's actual active
            // state, and return early when it already matches.
            if (IsVisible)
                return;

            IsVisible = true;

            gameObject.SetActive(IsVisible);
        }

        public virtual void Hide()
        {
            if (!IsVisible)
            {
                return;
            }
            

            IsVisible = false;

            gameObject.SetActive(IsVisible);
        }
        public void DisableInput()
        {
            // Stops mouse and touch input; other input settings on the manager are left unchanged.
            this.dfInputManager.UseMouse = false;
            this.dfInputManager.UseTouch = false;
        }

        public void EnableInput()
        {
            this.dfInputManager.UseMouse = true;
            this.dfInputManager.UseTouch = true;
        }

    }
}
