using UnityEngine;

/// <summary>
/// The text colours of the out-of-game screens, by the kind of value they mark.
/// </summary>
public static class OutGameColor
{
	public static Color32 blueColor = new Color32(0, 0, 255, 255);
	public static Color32 grayColor = new Color32(128, 128, 128, 255);
	public static Color32 redColor = new Color32(255, 0, 0, 255);
	public static Color32 purpleColor = new Color32(128, 0, 128, 255);
	public static Color32 greenColor = new Color32(0, 255, 0, 255);
}
