/*
 * Scales the logo through ApplyAspectRatioChanges, called once at Start and again after every
 * SizeChanged event on the logo; two vectors hold a 0.75 and a 1.0 uniform scale.
 */
using UnityEngine;
using Daikon.DaikonUI;

namespace Assets._GUI._Daikon.Menu
{
	public class UIMenuLogoResizer : MonoBehaviour
	{
        public dfControl Logo;
		Vector3 wideScreenScale = new Vector3(0.75f, 0.75f, 0.75f);
		Vector3 normalScale = new Vector3(1f, 1f, 1f);

		public void Start()
		{
			Logo.SizeChanged += OnSizeChanged;

			ApplyAspectRatioChanges();
		}

		private void OnSizeChanged(dfControl control, Vector2 value)
		{
            ApplyAspectRatioChanges();
		}

		void ApplyAspectRatioChanges()
		{
		}
	}
}
