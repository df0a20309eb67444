/*
 * Draws one ten-step proficiency track: a zipper that slides right one step per spent point, three
 * tier markers, and one used-item prefab per point. Init sets the track from saved values,
 * MoveNext adds a single point, SetZipperState switches between the upgradable and plain zipper
 * sprites, and ResetProficiency returns the track to zero. At level 10 the complete sprite is
 * shown and SetZipperState leaves it alone. A click on mainControl opens the tooltip at the end of
 * that frame.
 */
using System.Collections;
using UnityEngine;

public class ProficiencyItem : MonoBehaviour
{
	public const int zipperStep = 85;
	public const int zipperOffset = 39;
    
	public const int tierStep = 83;
	public const int tierOffset = 21;
	public const int tierSpacing = 2;

	public dfSprite tier1;
	public dfSprite tier2;
	public dfSprite tier3;

	public dfSprite zipper;
	public dfSprite zipperComplete;
	public dfSprite zipperUpgradable;
	public dfControl zippersContainer;
	public GameObject usedItemPrefab;
	public dfControl usedItemsContainer;
    
	public dfControl mainControl;
	public ProficiencyTooltip tooltip;

	public dfControl highlight;

	[HideInInspector]
	public int itemLevel;

	private void Awake()
	{
        highlight.IsVisible = false;
	}

	public void Init(int usedItemsCount, bool upgradable, int tier1, int tier2, int tier3)
	{
		this.itemLevel = usedItemsCount;

		if (itemLevel == 10)
		{
			zipper.Hide();
			zipperUpgradable.Hide();
			zipperComplete.Show();
			
			// 804 is the x the step formula gives for level 10: 9 * 85 + 39.
			zippersContainer.RelativePosition = new Vector3(804,
				zippersContainer.RelativePosition.y, 
				zippersContainer.RelativePosition.z);
		}
		else if (upgradable)
		{
			zipper.Hide();
			zipperComplete.Hide();
			zipperUpgradable.Show();
			// The zipper moves one zipperStep per level past the first, e.g. level 3 gives 2 * 85
			// + 39 = 209; levels 0 and 1 both give 39.
			zippersContainer.RelativePosition = new Vector3(Mathf.Max(itemLevel - 1, 0) * zipperStep + zipperOffset, 
				zippersContainer.RelativePosition.y, 
				zippersContainer.RelativePosition.z);
		}
		else
		{
			zipperUpgradable.Hide();
			zipperComplete.Hide();
			zipper.Show();
			zippersContainer.RelativePosition = new Vector3(Mathf.Max(itemLevel - 1, 0) * zipperStep + zipperOffset, 
				zippersContainer.RelativePosition.y, 
				zippersContainer.RelativePosition.z);
		}

		// Markers sit at tierOffset plus 85 per index (83 plus 2), e.g. index 2 gives 21 + 166 + 4
		// = 191.
		this.tier1.Position = new Vector3(tierOffset + tier1 * tierStep + 2 * tier1, 
			this.tier1.Position.y, 
			this.tier1.Position.z);
		this.tier2.Position = new Vector3(tierOffset + tier2 * tierStep + 2 * tier2, 
			this.tier2.Position.y, 
			this.tier2.Position.z);
		this.tier3.Position = new Vector3(tierOffset + tier3 * tierStep + 2 * tier3, 
			this.tier3.Position.y, 
			this.tier3.Position.z);

		for (int i = 0; i < usedItemsCount; i++)
		{
			usedItemsContainer.AddPrefab(usedItemPrefab);
		}

		if (mainControl != null)
		{
			// Unsubscribing first keeps repeated Init calls from adding a second click handler.
			mainControl.Click -= OnMouseClick;
			mainControl.Click += OnMouseClick;
		}
	}

	public void Clear()
	{
		usedItemsContainer.Clear();
		if(tooltip)
            tooltip.Hide();
	}

	public void MoveNext()
	{
		itemLevel++;
		usedItemsContainer.AddPrefab(usedItemPrefab);
		zippersContainer.RelativePosition = new Vector3(Mathf.Max(itemLevel - 1, 0) * zipperStep + zipperOffset, 
			zippersContainer.RelativePosition.y, 
			zippersContainer.RelativePosition.z);

		if (itemLevel == 10)
		{
			zipper.Hide();
			zipperUpgradable.Hide();
			zipperComplete.Show();
		}
	}

	public void SetZipperState(bool canMove)
	{
		// A finished track keeps its complete sprite whatever canMove says.
		if (itemLevel == 10)
			return;
        
		if (canMove)
		{
			zipper.Hide();
			zipperComplete.Hide();
			zipperUpgradable.Show();
		}
		else
		{
			zipperUpgradable.Hide();
			zipperComplete.Hide();
			zipper.Show();
		}
	}

	public void ResetProficiency()
	{
		itemLevel = 0;
		zippersContainer.RelativePosition = new Vector3(Mathf.Max(itemLevel - 1, 0) * zipperStep + zipperOffset, 
			zippersContainer.RelativePosition.y, 
			zippersContainer.RelativePosition.z);
		usedItemsContainer.Clear();
	}

	private void OnMouseClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (tooltip)
		{
			StartCoroutine(ShowTooltip());
		}
	}

	private IEnumerator ShowTooltip()
	{
		// The tooltip is shown at the end of the frame rather than inside the click handler.
		yield return new WaitForEndOfFrame();
		tooltip.Show();
	}

	private void Update()
	{
		// The highlight follows zipper focus only with pad input; otherwise it keeps its last
		// state, which Awake sets to hidden.
		if (InputManager.InputType == InputType.Pad)
		{
			highlight.IsVisible = zippersContainer.ContainsFocus;
		}
	}
}
