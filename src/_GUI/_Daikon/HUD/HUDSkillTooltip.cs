/*
 * Displays a pop-up tooltip for a skill or inventory item. Each Setup overload fills the name,
 * description, cooldown, mana and icon fields, places the tooltip next to the pressed button,
 * shows it and starts a Scroll coroutine. Two seconds later, that coroutine either hides the
 * tooltip, if nothing is held, or keeps scrolling the description down. Hide stops that coroutine
 * and raises onHide, and Show raises onShow. The static instance lets other HUD code reach the
 * single tooltip without holding a reference.
 */
using UnityEngine;
using System.Collections;
using Assets._Manager;
using System;
using System.Text;

namespace _GUI._Daikon.HUD
{
public class HUDSkillTooltip : HUDElement
{
	/// <summary>
	/// This offset is subtracted, so a skill tooltip sits 0.5 units to the right of the given x.
	/// </summary>
	private const float xSkillOffset = -0.5f;
	private const float xConsumableOffset = 0f;
	public Action<HUDSkillTooltip> onHide;
	public Action<HUDSkillTooltip> onShow;
	public dfRichTextLabel description;
	public dfTextureSprite icon;
	public dfLabel name;
	public dfLabel manaLabel;
	public dfLabel cooldownLabel;
	public dfSprite manaIcon;
	public dfTextureSprite tutorialBcgSupport;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Callers check it for null before use.
	/// </summary>
	public static HUDSkillTooltip instance;

	private float scrollDelay = 2f;
	private Coroutine scrollRoutine;
	public float scrollSpeed = 200f;
	public Color32 defaultColor = Color.white;
	public Color32 whiteColor = Color.white;
	public Color32 redColor = Color.red;
	public Color32 greenColor = Color.green;
	public Color32 yellowColor = Color.yellow;
	public Color32 blueColor = Color.blue;
	public Color32 purpleColor = Color.blue;
	public Color32 blackColor = Color.black;
	public Color32 grayColor = Color.gray;
	public Color32 orangeColor = Color.yellow;

	protected override void Awake ()
	{
		base.Awake ();
		Hide();

		instance = this;
	}

	void OnDestroy ()
	{
		instance = null;
	}

	/// <summary>
	/// The running Scroll coroutine is stopped first, so it cannot keep moving the text of a closed
	/// tooltip. onHide fires after the base hide.
	/// </summary>
	public override void Hide ()
	{
		if (scrollRoutine != null)
		{
			StopCoroutine(scrollRoutine);
			scrollRoutine = null;
		}
		base.Hide ();

		if (onHide != null)
			onHide(this);
	}

	public override void Show ()
	{
		base.Show ();

		if (onShow != null)
			onShow(this);
	}

	public void Setup(Skill skill)
	{
		// The skill's ToString() output is used as the description text.
		Setup(skill.LocalizedSkillName, skill.ToString(), skill.CoolDown, skill.ManaCost, skill.Icon);
	}

	public void SetPosition(float yPos)
	{
		transform.position = new Vector3(transform.position.x, yPos, transform.position.z);
	}

	/// <summary>
	/// A skill tooltip is moved 0.5 units right of the given x. Any other tooltip is moved left by
	/// its own width, converted from pixels to units, so its right edge lines up with x. Only x and
	/// y are taken from the given position; z is kept.
	/// </summary>
	public void SetPosition(Vector3 position, bool isSkillTooltip)
	{
		if(isSkillTooltip)
			transform.position = new Vector3(position.x - xSkillOffset, position.y, transform.position.z);
		else
			transform.position = new Vector3(position.x - Control.PixelsToUnits() * Control.Size.x, position.y, transform.position.z);
	}

	/// <summary>
	/// This overload clears the mana label. The five-argument overload therefore calls it first and
	/// fills in the mana label afterwards. The scroll position is reset to the top and any previous
	/// Scroll coroutine is replaced, so each new Setup restarts the two-second timer.
	/// </summary>
	public void Setup(string skillName, string skillDescription, float cooldown, Texture2D skillIcon)
	{
		manaLabel.Text = String.Empty;
		name.Text = skillName;
		description.Text = skillDescription;
		description.ScrollPosition = Vector2.zero;
		icon.Texture = skillIcon;
		cooldownLabel.Text = cooldown.ToString();
		Show();
		if (scrollRoutine != null)
			StopCoroutine(scrollRoutine);
		scrollRoutine = StartCoroutine(Scroll());
	}

	public void Setup(string skillName, string skillDescription, float cooldown, float manaCost, Texture2D skillIcon)
	{
		Setup(skillName, skillDescription, cooldown, skillIcon);
		manaLabel.Text = manaCost.ToString();
	}

	/// <summary>
	/// This writes only an opening span tag, with the colour as six hex digits and alpha dropped.
	/// For example, (255,0,0) gives color:#FF0000.
	/// </summary>
	private void AppendColorStyleToStringBulderFromColor(Color32 color, StringBuilder sb)
	{
		sb.Append("<span style=\"color:#");
		sb.Append(color.r.ToString("X2"));
		sb.Append(color.g.ToString("X2"));
		sb.Append(color.b.ToString("X2"));
		sb.Append("\">");
	}

	/// <summary>
	/// This maps a "#name" keyword to one of the inspector-set colours. Any unmatched string falls
	/// back to defaultColor.
	/// </summary>
	private Color32 ReturnColorFromString(string colorString)
	{
		if(colorString == "#default")
			return defaultColor;
		if(colorString == "#red")
			return redColor;
		if(colorString == "#green")
			return greenColor;
		if(colorString == "#blue")
			return blueColor;
		if(colorString == "#yellow")
			return yellowColor;
		if(colorString == "#white")
			return whiteColor;
		if(colorString == "#purple")
			return purpleColor;
		if(colorString == "#black")
			return blackColor;
		if(colorString == "#gray")
			return grayColor;
		if(colorString == "#orange")
			return orangeColor;

		return defaultColor;
	}

	/// <summary>
	/// After scrollDelay, the tooltip hides if there is no touch and the left mouse button is not
	/// held. Otherwise the text scrolls down 0.5 per step, with steps 1/scrollSpeed seconds apart
	/// (0.005 s at 200), until Hide or a new Setup stops it.
	/// </summary>
	private IEnumerator Scroll()
	{
		//scroll desc after delay
		yield return new WaitForSeconds(scrollDelay);

		if(Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			Hide();
			yield break;
		}

		while(true)
		{
			yield return new WaitForSeconds(1.0f/scrollSpeed);
			description.ScrollPosition = new Vector2(description.ScrollPosition.x, description.ScrollPosition.y + 0.5f);
		}
	}

	/// <summary>
	/// A null skill is ignored and leaves the tooltip unchanged. The mana icon tint comes from the
	/// energy type of the HUD player's selected hero.
	/// </summary>
	public void Setup(Skill skill, Vector3 position, bool skillTooltip = true)
	{
		if(skill == null)
			return;

		SetPosition(position, skillTooltip);
		Setup(skill.LocalizedSkillName, skill.ToString(), skill.CoolDown, skill.ManaCost, skill.Icon);

		manaIcon.Color = EnergyColors.GetColor32(GUIManager.instance.GameLayout.HudPlayer.SelectedHero.SkillEnergyType);
	}

	/// <summary>
	/// Items carry no mana cost, so the mana label stays empty after the inner Setup.
	/// </summary>
	public void Setup(Assets._Inventory.New.Item item, Vector3 position, bool skillTooltip = true)
	{
		if(item == null)
			return;

		SetPosition(position, skillTooltip);
		Setup(item.Name, item.Description, item.Cooldown, item.Icon);

		manaIcon.Color = EnergyColors.GetColor32(GUIManager.instance.GameLayout.HudPlayer.SelectedHero.SkillEnergyType);
	}
}
}
