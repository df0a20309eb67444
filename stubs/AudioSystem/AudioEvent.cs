// Stand-in for the audio system's AudioEvent asset: category, loop and length; nothing is heard.
using AudioSystem;

/// <summary>
/// One sound as set in the editor: the category whose volume it follows, and how long it plays.
/// A looping event plays until stopped; any other stops by itself after m_Length seconds.
/// </summary>
[System.Serializable]
public class AudioEvent
{
	public AudioCategory m_AudioCategory;
	public bool m_Loop = false;
	public float m_Length = 0f;
}
