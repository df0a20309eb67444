/*
 * Shows one news tab with an image, a title and a description. Clicking it opens a go-to-webpage
 * popup: its Go handler closes the popup and opens the stored URL, and its Cancel handler only
 * closes the popup.
 */
using System.Collections;
using Assets._Manager;
using _GUI._Daikon.Popup;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.News
{
	public class NewsTab : MonoBehaviour
	{
		public dfTextureSprite Sprite;
		public dfLabel NewsTitle;
		public dfLabel NewsDescription;
		private string URL;
		/// <summary>
		/// Static, so every NewsTab shares it. Closing the popup sets it, and Delay clears it one
		/// frame later, so OnNewsClick ignores clicks handled in that frame.
		/// </summary>
		static bool hidedPopup;

		public void Setup(Texture texture, string newsTitle, string newsDescription, string URL)
		{
			Sprite.Texture = texture;
			NewsTitle.Text = newsTitle;
			NewsDescription.Text = newsDescription;
			gameObject.transform.localScale = new Vector3(1, 1, 1);
			this.URL = URL;
		}

		public void OnNewsClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (hidedPopup)
			{
				return;
			}
			UIDialog.OnButtonClick[] handlers = new UIDialog.OnButtonClick[]{OnGo, OnCancel};
			UIPopup.instance.Show(UIPopup.PopupType.GO_TO_WEBPAGE, handlers);
		}

		void OnGo()
		{
			UIPopup.instance.Hide();
			Application.OpenURL(URL);
			hidedPopup = true;
			StartCoroutine(Delay());
		}

		void OnCancel()
		{
			UIPopup.instance.Hide();
			hidedPopup = true;
			StartCoroutine(Delay());
		}

		IEnumerator Delay()
		{
			yield return null;
			hidedPopup = false;
		}
	}
}
