/*
 * A modal tooltip that moves itself under the scene's InventoryCommonDrag control when shown and
 * shows a full-screen shadow behind itself. It hides on a click on itself or the shadow, or on
 * Escape.
 */
using UnityEngine;

public class ProficiencyTooltip : MonoBehaviour
{
	public Transform targetPosition;
    public dfLabel labelName;
    public dfRichTextLabel description;

	private dfControl control;
	public dfSprite fullScreenShadow;
    private InventoryCommonDrag dragParentControl;

    private void Awake()
    {
        if (control == null)
        {
            control = GetComponent<dfControl>();
        }
        control.Click += OnClick;
    }

	private void OnDestroy()
	{
		control.Click -= OnClick;
        fullScreenShadow.Click -= OnClick;
	}

	public void Show()
	{
	    // The drag control is looked up once, on the first Show.
	    if (dragParentControl == null)
	        dragParentControl = FindObjectOfType<InventoryCommonDrag>();

        if (control.Parent != dragParentControl)
        {
            control.Parent.RemoveControl(control, false);
	        dragParentControl.Control.AddControl(control);
        }

        fullScreenShadow.Show();
        control.Show();
		// The shadow handler is added on each Show and removed in Hide, so it is active only while
		// the tooltip is open.
		fullScreenShadow.Click += OnClick;
	}

    private void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Hide();
    }

    public void Hide()
    {
        control.Hide();
        fullScreenShadow.Hide();
        fullScreenShadow.Click -= OnClick;
    }

	private void Update()
	{
		if (control.IsVisible)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Hide();
			}
		}
	}
}
