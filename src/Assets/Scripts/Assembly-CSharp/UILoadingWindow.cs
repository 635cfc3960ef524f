/*
 * Shows a loading screen. The background is loaded from resources on Show and released on Close.
 * While the window is shown, the fill bar eases every frame toward the Percent value.
 */
using UnityEngine;

namespace Ui
{
	public class UILoadingWindow : UIBaseWindow
	{
		[SerializeField]
		private UISprite spriteBarFill;

		[SerializeField]
		[Range(0f, 1f)]
		private float percent;

		[SerializeField]
		private UITexture loadingBackground;

		[SerializeField]
		private string backgroundFilename;

		private bool updateOn;

		[SerializeField]
		private int smothFactor = 1;

		private float smoothPercent = 0.5f;

		/// <summary>
		/// The setter clamps values to 0.5–1, so the bar never targets less than half full; setting
		/// 0.2, for example, stores 0.5.
		/// </summary>
		public float Percent
		{
			get
			{
				return percent;
			}
			set
			{
				percent = Mathf.Clamp(value, 0.5f, 1f);
			}
		}

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			Deactivate();
			updateOn = false;
		}

		public override void Show()
		{
			loadingBackground.mainTexture = Resources.Load("HUD/" + backgroundFilename) as Texture;
			Activate();
			Panel.alpha = 1f;
			updateOn = true;
			EnableInteraction();
		}

		public override void Close()
		{
			if (loadingBackground.mainTexture != null)
			{
				Resources.UnloadAsset(loadingBackground.mainTexture);
				loadingBackground.mainTexture = null;
			}
			DisableInteraction();
			Panel.alpha = 0f;
			updateOn = false;
			Deactivate();
			Resources.UnloadUnusedAssets();
		}

		private void Update()
		{
			if (updateOn)
			{
				// Each frame closes a fraction deltaTime × smothFactor of the gap. Going from 0.5
				// toward 1 with deltaTime 0.02 and factor 5, the fill becomes 0.55. The smoothed
				// value is not reset between shows.
				smoothPercent = Mathf.Lerp(smoothPercent, percent, Time.deltaTime * (float)smothFactor);
				spriteBarFill.fillAmount = smoothPercent;
			}
		}
	}
}
