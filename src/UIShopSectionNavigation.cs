/*
 * Adds gamepad control to the shop menu. Initialize casts the owning Menu to UIShopMenu and
 * subscribes OnShopOpen to its category change. On the first open under pad input, OnShopOpen
 * attaches a UISectionControl to every champion button in ChampionScrollPanel and links them into
 * an up/down ring that wraps at both ends. Later opens only press the selected entry again. While
 * the shop is visible, Update reads the pad each frame and routes the shoulder buttons and right
 * stick to skin ribbon selection, and Y/X to the two purchase calls on whichever panel is active.
 */
using _GUI._Daikon.Menu.Champion;
using UnityEngine;

public class UIShopSectionNavigation : UISectionNavigation
{
    /// <summary>
    /// Assigned from Menu in Initialize; Update dereferences it, so Initialize must run before the
    /// first Update.
    /// </summary>
    public UIShopMenu shopMenu;

    /// <summary>
    /// Set once the first pad-driven OnShopOpen has built the ring; it keeps later opens from
    /// adding a second UISectionControl to the same buttons.
    /// </summary>
    bool _isInited = false;
    UISection _mainSection;
    dfList<dfControl> _controls;

    protected override void Initialize()
    {
        base.Initialize();

        // OnShopOpen runs on every category change, and SelectHeroButton runs whenever the base
        // navigation raises onMoveToPreviousSection; Deinitialize removes both.
        shopMenu = (UIShopMenu)Menu;
        shopMenu.OnCategoryChanged += OnShopOpen;
        onMoveToPreviousSection += SelectHeroButton;
    }

    protected override void Deinitialize()
    {
        base.Deinitialize();

        // Menu is read again here and null-checked, so teardown can unsubscribe without relying on
        // the field's earlier value.
        shopMenu = (UIShopMenu)Menu;

        if (shopMenu != null)
            shopMenu.OnCategoryChanged -= OnShopOpen;

        onMoveToPreviousSection -= SelectHeroButton;
    }

    private void SelectHeroButton(dfControl obj)
    {
        // The exact-type comparison means only a plain dfButton gets the Pressed state; any other
        // control, including a subclass of dfButton, is ignored.
        if (obj.GetType() != typeof(dfButton))
            return;

        dfButton newControl = (dfButton)obj;
            
        newControl.State = dfButton.ButtonState.Pressed;
    }

    public override void Update()
    {
        base.Update();

        // Nothing is handled while the shop is hidden, and the rest applies only to pad input.
        if(shopMenu.IsVisible == false)
            return;

        if (InputManager.InputType == InputType.Pad)
        {
            //Skins
            if (shopMenu.CurrentSkinPanel != null)
            {
                //Change skin/champ
                if(InputManager.instance.padController.isPressed(PadController.ControllerButtons.LB))
                {
                    shopMenu.CurrentSkinPanel.SelectPreviousRibbon();
                }
                else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RB))
                {
                    shopMenu.CurrentSkinPanel.SelectNextRibbon();
                }
                else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_UP))
                {
                    shopMenu.CurrentSkinPanel.SelectPreviousRibbon();
                }
                else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_DOWN))
                {
                    shopMenu.CurrentSkinPanel.SelectNextRibbon();
                }

                // This check is separate from the ribbon chain, so a ribbon change and a purchase
                // can happen in the same frame; Y buys with in-game cash, X with money.
                if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.BUTY))
                {
                    shopMenu.CurrentSkinPanel.BuyForInGameCash();
                }
                else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.BUTX))
                {
                    shopMenu.CurrentSkinPanel.BuyForMoney();
                }
            }
            else if (shopMenu.ShopPageInventoryExpander.Control.IsVisible)
            {
                if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.BUTY))
                {
                    shopMenu.ShopPageInventoryExpander.BuyForInGameCash();
                }
                else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.BUTX))
                {
                    shopMenu.ShopPageInventoryExpander.BuyForMoney();
                }
            }
        }
    }

    private void OnShopOpen()
    {
        // Opens under keyboard and mouse do nothing, so the ring is built on the first open that
        // happens under pad input.
        if (InputManager.InputType != InputType.Pad)
            return;

        if (_isInited)
        {
            FocusSelectedChild();
        }
        else
        {
            _controls = shopMenu.ChampionScrollPanel.Controls;
            _mainSection = shopMenu.ChampionScrollPanel.GetComponent<UISection>();

            // Each button found under a list entry gets a control that clicks on select and
            // focuses on confirm, with neighbours that wrap. With three entries, 0 goes up to 2
            // and down to 1, 1 goes up to 0 and down to 2, and 2 goes up to 1 and down to 0.
            for (int i = 0; i < _controls.Count; i++)
            {
                dfButton button = _controls[i].GetComponentInChildren<dfButton>();
                UISectionControl control = button.gameObject.AddComponent<UISectionControl>();
                control.selectAction = ControlAction.Click;
                control.confirmAction = ControlAction.Focus;

                // The first entry also becomes the section's selected child. With a single entry,
                // both Count-1 and the wrap resolve to index 0, so its up and down targets are the
                // same button.
                if (i == 0)
                {
                    _mainSection.selectedChild = control;
                    control.SelectOnUp = _controls[_controls.Count -1].GetComponentInChildren<dfButton>();
                    
                    if (i + 1 >= _controls.Count)
                        control.SelectOnDown = _controls[0].GetComponentInChildren<dfButton>();
                    else
                        control.SelectOnDown = _controls[i + 1].GetComponentInChildren<dfButton>();
                }
                else if (i == _controls.Count - 1)
                {
                    control.SelectOnDown = _controls[0].GetComponentInChildren<dfButton>();

                    if(i - 1 < 0)
                        control.SelectOnUp = _controls[i].GetComponentInChildren<dfButton>();
                    else
                        control.SelectOnUp = _controls[i - 1].GetComponentInChildren<dfButton>();
                }
                else
                {
                    control.SelectOnDown = _controls[i + 1].GetComponentInChildren<dfButton>();
                    control.SelectOnUp = _controls[i - 1].GetComponentInChildren<dfButton>();
                }
            }

            FocusSelectedChild();

            _isInited = true;
        }
    }

    /// <summary>
    /// Presses the button of the section's selected child. If none is set, it falls back to the
    /// UISectionControl on the first list entry itself and presses that. It does nothing when the
    /// list is empty or no control is found there.
    /// </summary>
    private void FocusSelectedChild()
    {
        if(_mainSection.selectedChild != null)
        {
            SelectHeroButton(_mainSection.selectedChild.Control);
            return;
        }
        
        else if(_controls.Count > 0)
        {
            _mainSection.selectedChild = _controls[0].GetComponent<UISectionControl>();
        }

        if (_mainSection.selectedChild != null)
        {
            SelectHeroButton(_mainSection.selectedChild.Control);
        }
    }
}
