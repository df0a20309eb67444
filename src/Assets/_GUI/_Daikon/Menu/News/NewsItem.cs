/*
 * Fills a two-line news entry from two localization keys. Each label is set only when its key
 * gives a non-empty string; otherwise the label keeps whatever text it already had.
 */
using Assets._Manager;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.News
{
	public class NewsItem : MonoBehaviour
	{
		public dfLabel TopLabel;
		public dfLabel BottomLabel;

		public void Setup(string topTextLocalizationKey, string bottomTextLocalizationKey)
		{
			string topText = LanguageManager.GetLocalizedString(topTextLocalizationKey);
			if(!topText.IsEmptyOrNull())
			{
				TopLabel.Text = topText;
			}

			string bottomText = LanguageManager.GetLocalizedString(bottomTextLocalizationKey);
			if (!bottomText.IsEmptyOrNull())
			{
				BottomLabel.Text = bottomText;
			}
		}
	}
}
