/// <summary>
/// Which sound a control plays: the default for the action, a chosen GUI code, or its own file.
/// </summary>
public enum GUIAudioEventType
{
	Default,
	Custom,
	CustomFile
}
