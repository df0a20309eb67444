using Assets._GUI._Daikon.Menu.News;
using _GUI._Daikon.Core;
using UnityEngine;

namespace _GUI._Daikon.Menu
{
	/// <summary>
	/// News overlay is the visual representation of current game updates. 
	/// This overlay has two news items. 
	/// </summary>
	public class NewsOverlay : UIMenu
	{
		public NewsItem news1;
		public NewsItem news2;

		/// <summary>
		/// All four arguments are localization keys, passed unchanged to the two items.
		/// </summary>
		public void Setup(string news1TopLabel, string news1BottomLabel, string news2TopLabel, string news2BottomLabel)
		{
			news1.Setup(news1TopLabel, news1BottomLabel);
			news2.Setup(news2TopLabel, news2BottomLabel);
		}
	}
}
