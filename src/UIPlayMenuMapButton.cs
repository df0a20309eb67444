/*
 * A map tile in the play menu. Initialize fills it from a map, or from a built "Random" map when
 * given null, plus a texture, and subscribes to its section control so that selecting the section
 * hands this tile's button to the map roller. Select and Deselect set the selected flag and
 * disable or enable the linked Buttons. CompareTo orders tiles by render order.
 */
using System;
using System.Collections.Generic;
using Assets.maps;
using _GUI._Daikon.Core;
using UnityEngine;

[Serializable]
public class UIPlayMenuMapButton : UIButton, IComparable<UIPlayMenuMapButton>
{
	#region Class properties

	public Map MapObject;

	public dfLabel Label;
    
	public List<dfButton> Buttons;

    public dfTextureSprite mapSprite;

    public dfButton Button;

	public Material grayscaleMaterial;
    private bool particlesAreActive;

    private UISectionControl sectionControl;

	#endregion

	public void Initialize(Map map, Texture2D texture)
	{
        // A null map becomes a placeholder named "Random" in Capture the Flag mode, with its scene
        // name taken from the full matchmaking map list, so the label still has a localization
        // key.
        if (map == null)
        {
            map = new Map();
            map.mapName = "Random";
            map.gameMode = GameMode.CaptureTheFlag;
            map.mapSceneName = Assets.maps.MapManager.instance.GetAllMatchMakingMaps();
            map.localizationKey = "randomMap";
        }

		MapObject = map;
		mapSprite.Texture = texture;

        Label.Text = Assets._Manager.LanguageManager.GetLocalizedString(map.localizationKey);

		Button = GetComponent<dfButton>();
	    sectionControl = GetComponent<UISectionControl>();
        // Each Initialize call adds this handler again, so calling it twice makes one select fire
        // twice; OnDestroy removes it only once.
        if (sectionControl != null)
	    {
	        sectionControl.onSelect += SectionControlOnOnSelect;
	    }
	}

    private void OnDestroy()
    {
        if (sectionControl != null)
        {
            sectionControl.onSelect -= SectionControlOnOnSelect;
        }
    }

    #region Gamepad controller

	private void SectionControlOnOnSelect(dfControl sectionControl)
	{
		Singleton<UIMapManager>.instance.mapRoller.SelectNewMap(Button);
	}

    #endregion

    #region Class lifecycle function

    protected override void Start()
	{
		base.Start();
        // The flag is set first so that DisableSparks gets past its guard; tiles therefore start
        // with the flag false.
        particlesAreActive = true;
		DisableSparks();
	}

	public override void Hide()
	{
	    base.Hide();
	}

	protected override void Update()
	{
		// Hidden tiles skip the base update entirely.
		if (!Control.IsVisible) return;

		base.Update();
	}

	private void OnEnable()
	{
    }

	private void OnDisable()
	{
    }

	#endregion


	// Buttons selection and marking
	public void Select()
	{
		IsSelected = true;
		foreach (var button in Buttons)
		{
            button.Disable();
		}
	}

	public void Deselect()
	{
		IsSelected = false;
		foreach (var button in Buttons)
		{
            button.Enable();
        }
	}

	public void ShowCircle()
	{
	}

	public void HideCircle()
	{
	    DisableSparks();
    }

	public int CompareTo(UIPlayMenuMapButton other)
	{
		return Control.RenderOrder.CompareTo(other.Control.RenderOrder);
	}

	
    private void DisableSparks()
    {
	    if (!particlesAreActive) return;
        particlesAreActive = false;
    }

	private void EnableSparks()
	{
	    if (particlesAreActive) return;
        particlesAreActive = true;
    }

	
	public void OnButtonStateChanged()
	{
		foreach (var button in Buttons)
		{
			// Copies the inherited button's state onto each linked button, so they all share one
			// state.
			button.State = this.button.State;
		}
	}
}
