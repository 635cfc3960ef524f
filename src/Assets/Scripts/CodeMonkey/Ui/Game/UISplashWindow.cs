/*
 * Shows a logo and, once it has been on screen for timeOnLogo seconds or the player taps, invokes
 * OnAnimationDone. Show starts the sequence and Update runs it frame by frame. Update does nothing
 * until Start has set sceneFullyLoaded, and taps before that are ignored too. FadeTo only records
 * a target alpha, which the next Update applies at once; the timer counts from the frame after
 * that.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UISplashWindow : UIBaseWindow
	{	
		[SerializeField]
		private UITexture textureLogo;

		[SerializeField]
		private float timeOnLogo = 1.25f;
		
		private bool splashActive;
		private float timer;
		private bool fadeActive;
		private float alphaTarget;
		private bool sceneFullyLoaded; 
	
		public Action OnAnimationDone;
	
		private void Awake()
		{
			sceneFullyLoaded = false;
		}

		private void Start()
		{
			sceneFullyLoaded = true;
		}
		
		public override void Initialize()
		{
			splashActive = false;
			timer = 0;
		}
		
		public override void Show()
		{
			Activate();
			Panel.alpha = 1;
			EnableInteraction();
			
			AnalyticsManager.Instance.TrackInitialCodeFlow(1, "1) Start Fade In of Splash Logo.");
			this.splashActive = true;
			this.textureLogo.alpha = 1;
			this.FadeTo(1);
		}
		
		public override void Close()
		{
		}
		
		public void OnTap() {
			// A tap ends the splash early, but only after Start has run and while the logo is
			// still being timed.
			if (sceneFullyLoaded && this.splashActive) {
				splashActive = false;
			}
		}
		
		private void Update() {
			if (sceneFullyLoaded){
				if (this.fadeActive || this.splashActive) {
					if (this.fadeActive) {
						// The fade finishes in a single frame, and the timer starts counting on
						// the following frame.
						this.textureLogo.alpha = this.alphaTarget;
						this.fadeActive = false;
					} else if (this.splashActive) {
						// With the default 1.25 s at 60 frames per second, roughly 75 frames pass
						// before splashActive clears.
						this.timer += Time.deltaTime;
						if (this.timer > this.timeOnLogo) {
							this.splashActive = false;
						}
					}

					// Once both flags are false the outer check skips all later frames, so
					// OnAnimationDone can fire at most once.
					if (!this.fadeActive && !this.splashActive) {
						if(OnAnimationDone != null){
							OnAnimationDone();
							AnalyticsManager.Instance.TrackInitialCodeFlow(3, "3) Animation of Splash Screen done and call to Load Menu made.");
						}
					}
				}
			}
		}

		private void FadeTo(float to) {
			this.fadeActive = true;
			this.alphaTarget = to;
		}
	}
}
