// Stand-in for the audio system's AudioEmissionCategory.
namespace AudioSystem
{
	/// <summary>
	/// Kinds of pooled emissions; each kind has its own limit of emitters playing at once.
	/// </summary>
	public enum AudioEmissionCategory
	{
		Special,
		VoiceOver
	}
}
