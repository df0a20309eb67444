/*
 * Back-button history for a parent menu. Push runs on each onChildMenuChange of Menu and keeps a
 * stack of child menus to return to. GoBack pops that stack and calls BringIn on the result; that
 * triggers Push again, which recognises the return through previousMenu and adds nothing. Back can
 * come from the button, from Escape, or from the pad's BACK or B buttons. The key paths first let
 * section navigation, open dialogs and matchmaking take the input.
 */
using Assets._Debug;
using Assets._GUI;
using Assets._OutGame;
using Assets._GUI._Daikon.Tutorial;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Play;
using Daikon.DaikonUI;
using Daikon.DaikonUnitySystemWrapper;
using Daikon.DaikonUtility;
using Daikon.DaikonUX.Input;

namespace _GUI._Daikon.Menu
{
    public class UIMenuNavigation : _GUI._Daikon.Core.UIElement
    {
        public dfButton BackButton;
        public _GUI._Daikon.Core.UIMenu Menu;

        /// <summary>
        /// The menu GoBack just returned to. The next Push compares against it so a return is not
        /// pushed as a new step.
        /// </summary>
        protected _GUI._Daikon.Core.UIMenu previousMenu;
		protected UISectionNavigation sectionNavigation;
        protected List<_GUI._Daikon.Core.UIMenu> menuStack = new List<_GUI._Daikon.Core.UIMenu>();

        ///-------------------------------------------------------------------------
        public override void Initialize()
        {
            base.Initialize();

            Menu.onChildMenuChange += Push;
            DebugManager.Assert(BackButton != null);
            BackButton.MouseDown += BackButtonOnClick;
        }

        ///-------------------------------------------------------------------------
        void OnDestroy()
        {
            if (Menu != null)
                Menu.onChildMenuChange -= Push;

            if (BackButton != null)
            {
                BackButton.MouseDown -= BackButtonOnClick;
            }
        }

        ///-------------------------------------------------------------------------
        public void BackButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (EquipmentMenu.instance.IsDraggingItem)
                return;

            UITutorialPopup.instance.HideOnBack();
            GoBack();
        }

        ///-------------------------------------------------------------------------
        public virtual void GoBack()
		{
            // The child's section navigation is reset to its first section before leaving. If
            // there is no current child, the previously stored reference is reset instead.
            if (Menu && Menu.CurrentChild)
			    sectionNavigation = Menu.CurrentChild.GetComponent<UISectionNavigation>();
			
			if (sectionNavigation != null)
			{
				sectionNavigation.CurrentSection = 0;
			}
			
			previousMenu = Pop();
			
			// BringIn is expected to raise onChildMenuChange, which reaches Push with nextMenu
			// equal to previousMenu.
			if (previousMenu != null)
				previousMenu.BringIn();
		}

        ///-------------------------------------------------------------------------
        public virtual void GoBackByKey()
		{
			if(InputManager.InputType == InputType.Pad)
			{
				// ControlFocusUsed is set below once a back action is taken. Any other input on
				// the same flag blocks it, so one press is handled only once.
				if(InputController.ControlFocusUsed)
					return;

                if (UITutorialDialog.instance.IsVisible || UIDialog.instance.IsVisible)
                {
                    return;
                }
				
				if (this.Menu){
				   if(this.Menu.CurrentChild)
                        sectionNavigation = this.Menu.CurrentChild.GetComponent<UISectionNavigation>();
                    // On the pad, back first steps sections back to section 0, in the child and
                    // then in the parent menu, before it leaves the menu.
                    if (sectionNavigation != null && sectionNavigation.CurrentSection > 0)
					    return;
					sectionNavigation = this.Menu.GetComponent<UISectionNavigation>();
					if (sectionNavigation != null && sectionNavigation.CurrentSection > 0)
					    return;
				}
				
				InputController.ControlFocusUsed = true;
			}
			else
			{
				if(InputController.ControlFocusUsed)
					return;
				InputController.ControlFocusUsed = true;
			}

            // During matchmaking, back cancels matchmaking instead of changing menus; the header's
            // back button is hidden then.
            if (UIHeader.instance.CurrentType == UIHeaderType.Matchmaking)
            {
                UIPlayMenu.instance.ExitMatchmaking(true);
            }
            else
            {
                GoBack();
            }
		}

        ///-------------------------------------------------------------------------
        public void Update()
        {
			if(!IsVisible)
				return;

            if (InputManager.InputType == InputType.Pad)
            {
                if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BACK)
                    || Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTB))
                {
                    GoBackByKey();
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GoBackByKey();
            }
        }

        ///-------------------------------------------------------------------------
        public virtual void Push(_GUI._Daikon.Core.UIMenu currentMenu, _GUI._Daikon.Core.UIMenu nextMenu)
        {
            // Reaching the initial child empties the history and hides the back button, since
            // there is nothing to go back to.
            if (nextMenu == Menu.InitialChild)
            {
                menuStack.Clear();
                BackButton.Hide();
            }
            else if (nextMenu == previousMenu)
            {
                // We're back to a previous menu. Don't add anything.
                previousMenu = null;
            }
            else if (menuStack.Contains(nextMenu))
            {
                // We revisited a menu and we're not going back.
                // Clear the stack, up to that menu.
                for (int i = 0; i < menuStack.Count; i++)
                {
                    // Truncates from the revisited menu onward, that menu included. Example: stack
                    // [A, B, C] and nextMenu B leaves [A].
                    if (menuStack[i] == nextMenu)
                    {
                        menuStack.RemoveRange(i, menuStack.Count - i);
                        break;
                    }
                }
            }
            else if (currentMenu != null)
            {
                menuStack.Add(currentMenu);
                BackButton.Show();
            }
        }

        ///-------------------------------------------------------------------------
        public virtual _GUI._Daikon.Core.UIMenu Pop()
        {
            // Returns null on an empty stack, so GoBack then calls no BringIn.
            if (menuStack.Count > 0)
            {
                _GUI._Daikon.Core.UIMenu last = menuStack[menuStack.Count - 1];
                menuStack.RemoveAt(menuStack.Count - 1);
                return last;
            }

            return null;
        }

        ///-------------------------------------------------------------------------
        public void Clear()
        {
            // previousMenu is cleared too, so a later Push is not mistaken for a return.
            menuStack.Clear();
            previousMenu = null;
        }

        ///-------------------------------------------------------------------------
        public _GUI._Daikon.Core.UIMenu LastPushed()
        {
            // Same as Pop but leaves the stack unchanged.
            if (menuStack.Count > 0)
            {
                return menuStack[menuStack.Count - 1];
            }
            return null;

        }
    }
}
