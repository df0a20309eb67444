// Stand-in for the audio system's AudioCategory: a named volume group; nothing is heard.
namespace AudioSystem
{
	/// <summary>
	/// A volume group (music, sounds, GUI, ...); events name the category they play in.
	/// </summary>
	[System.Serializable]
	public class AudioCategory
	{
		public string m_Name;
		public float m_Volume = 1f;

		public AudioCategory(string name)
		{
			m_Name = name;
		}
	}
}
