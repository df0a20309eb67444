using UnityEngine;

namespace Assets._Others.Names
{
	/// <summary>
	/// A fixed list of names to draw from.
	/// </summary>
	public class NameList
	{
		private readonly string[] names;

		public NameList(params string[] names)
		{
			this.names = names;
		}

		/// <summary>
		/// A different draw on each read.
		/// </summary>
		public string RandomName
		{
			get { return names[Random.Range(0, names.Length)]; }
		}

		/// <summary>
		/// The same seed gives the same name on every client; consecutive seeds give different
		/// names while they are fewer than the list.
		/// </summary>
		public string GetRandomName(int seed)
		{
			int index = seed % names.Length;
			if (index < 0)
				index += names.Length;
			return names[index];
		}
	}
}
