/*
 * Sets a news button's label text and texture, and resets its local scale to one so it shows at
 * normal size.
 */
using Assets._Manager;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.News
{
	public class NewsButton : MonoBehaviour
	{
		public dfLabel NewsButtonName;
		public dfTextureSprite ButtonSprite;

		public void Setup(Texture btnTexture, string buttonText)
		{
			NewsButtonName.Text = buttonText;
			ButtonSprite.Texture = btnTexture;
			gameObject.transform.localScale = new Vector3(1, 1, 1);
		}
	}
}
