/*
 * Displays one hero in the profile character list. Init fills in the avatar, name, level and an XP
 * ring from a Hero, and records whether that hero is in rotation. UpdateAvailbility then decides
 * availability and greys out the entry when it is unavailable. ResetGlow, run by Show, plays the
 * glow only for available or rotation heroes. Init must run first, because the other methods read
 * the hero it stores.
 */
using _GUI._Daikon.Core;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using JetBrains.Annotations;
using Valteren;
using UnityEngine;

public class ProfileCharacterListItem : UIElement {
    public dfTextureSprite AvatarIcon;
    public dfSprite Blood;
    public dfLabel CharacterName;
    public dfLabel Label;
    public dfSprite SilverBackground;
    public dfRadialSprite XPRadial;
    public dfButton characterButton;
    public dfSprite rotationBadge;
    public Material grayMaterial;
    public dfTextureSprite GoldenBackground;
    public ParticleSystem glowParticles;
    [NotNull]
    private HeroInitValues hero;
    private Hero outGameHero;
    private bool _isAvailable;
    private bool _isInRotation;

    public bool IsAvailable
    {
        get { return _isAvailable; }
    }

    public Hero OutGameHero
    {
        get { return outGameHero; }
    }

    public void Init(Hero hero)
    {
        outGameHero = hero;
        AvatarIcon.Texture = TextureManager.instance.GetIconForEntity(hero.HeroInitDataValues.codeName);
        // The blood sprite is rotated by a random whole angle from 0 to 359 degrees.
        var rand = Random.Range(0, 360);
        Blood.transform.Rotate(0f,0f,rand);
        // Only the first space-separated word of the localized name is shown, and Show repeats
        // this.
        CharacterName.Text = hero.HeroInitDataValues.LocalizedEntityName.Split(' ')[0];
        this.hero = hero.HeroInitDataValues;
        if (hero.HeroDataBaseValues == null)
        {
            Debug.LogError("Null heroDatabaseValues");
        }
        else
        {
            Label.Text = hero.HeroDataBaseValues.Level.ToString();
        }
        if (hero.HeroDataBaseValues != null)
        {
            // The ring fills from 0.67 to 0.92 as progress goes from 0 to 100; 40 percent gives
            // 0.67 + 0.4 / 4 = 0.77.
            XPRadial.FillAmount = 0.67f + (hero.HeroDataBaseValues.NextLevelProgressPercentage/100f)/4f;
        }
        else
        {
            Debug.LogWarning("No HeroDataBaseValues - next level progress precentage!");
            XPRadial.FillAmount = 0f;
        }
        
        _isInRotation = Galmetec.ServerEngine.Client.Service.CharacterRotationService.IsHeroInRotation(hero);
        rotationBadge.IsVisible = _isInRotation;
        if (InputManager.InputType == InputType.Pad)
        {
            // With pad input each entry gets a section control that focuses on mouse enter and
            // clicks on confirm, and Update then shows the golden background while the entry holds
            // focus.
            var control = gameObject.AddComponent<UISectionControl>();
            control.FocusOnMouseEnter = true;
            control.selectAction = ControlAction.Focus;
            control.confirmAction = ControlAction.Click;
        }
    }

    public void ResetGlow()
    {
        if (_isAvailable || _isInRotation)
        {
            glowParticles.gameObject.SetActive(true);
            glowParticles.Stop();
            glowParticles.time = 0f;
            glowParticles.Play();
        }
        else
        {
            glowParticles.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (InputManager.InputType == InputType.Pad)
        {
            GoldenBackground.IsVisible = Control.ContainsFocus;
        }
    }

    public void UpdateAvailbility()
    {
        // Rotation heroes count as available, and once the flag is true this method never sets it
        // back to false.
        _isAvailable |= _isInRotation;

        if (!_isAvailable)
        {
            // Otherwise availability comes from the unlocked state of the user's character whose
            // DefId equals the hero's entityName; with no match it stays false.
            HeroUserData data =
                ServiceManager.OutGameUserProfile.Characters.Find(p => p.DefId == hero.entityName);
            if (data != null)
            {
                _isAvailable = data.IsUnlocked;
            }
        }

        if (_isAvailable)
        {
            AvatarIcon.Color = Color.white;
            SilverBackground.Color = Color.white;
            AvatarIcon.Material = null;
        }
        else
        {
            SilverBackground.Color = new Color32(128, 128, 128, 255);
            AvatarIcon.Color = new Color32(128, 128, 128, 255);
            AvatarIcon.Material = grayMaterial;
        }
    }

    public bool IsHeroUsingPower()
    {
        return hero.style == HeroStyle.Caster;
    }

    public bool IsHeroMelee()
    {
        // Melee is the fallback for any style other than caster or ranger.
        return !(IsHeroUsingPower() || IsHeroRange());
    }

    public bool IsHeroRange()
    {
        return hero.style == HeroStyle.Ranger;
    }

    public override void Show()
    {
        CharacterName.Text = outGameHero.HeroInitDataValues.LocalizedEntityName.Split(' ')[0];
		base.Show();
        ResetGlow();
    }

    public override void Hide()
    {
        base.Hide();
        glowParticles.gameObject.SetActive(false);
    }
}
