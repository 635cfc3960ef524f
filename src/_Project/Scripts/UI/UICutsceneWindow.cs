/*
 * Plays authored cutscenes, each a list of image frames with timed text lines, and shows a loading
 * status with a skip button while a scene loads behind it. Awake builds a lookup from the
 * serialized cutscenes. StartCutscene picks one, loads its audio and background from Resources,
 * chooses the general or Asano container and calls SetCurrentFrame. Update then runs a state
 * machine that polls the image tween and the text tween, moving from text to text and frame to
 * frame until OnCutsceneFinished raises OnCutsceneEnd and unloads the textures loaded along the
 * way.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ui{
	public class UICutsceneWindow : UIBaseWindow {
		[System.Serializable]
		private struct Cutscene {
			public CutsceneManager.CutsceneEnum id;
			public bool isNightmareCutscene;
			public string audioFilename;
			public string backgroundFilename;

			[Header("Frames: ")]
			public Frame[] frames;
		}

		/// <summary>
		/// Playback order for each frame is BLACK_FADE_OUT (image revealed), TEXT_FADE_IN (text
		/// shown while its timer runs), TEXT_FADE_OUT, and after the last text BLACK_FADE_IN. That
		/// leads to the next frame or to DONE. NONE is held until the first StartCutscene.
		/// </summary>
		private enum CutsceneState {
			NONE,
			BLACK_FADE_IN,
			TEXT_FADE_IN,
			TEXT_FADE_OUT,
			BLACK_FADE_OUT,
			DONE,
		}

		[System.Serializable]
		private struct Frame {
			public string imageFilename;
			
			[Header("Parallax: ")]
			public float startPosition;
			public float endPosition;
			public bool parallaxY;

			[Header("Texts: ")]
			[Multiline(5)]
			public string[] texts;
		}

		/// <summary>
		/// Text stays up 0.07 s per character, at least 1 s. FADE_TIME only feeds the parallax
		/// duration estimate. SKIP_ALL_TIME is the wait, in unscaled seconds, before the
		/// five-finger skip fires.
		/// </summary>
		private const float TIME_PER_CHARS = 0.07f;
		private const float MIN_TIME_TEXT = 1f;
		private const float FADE_TIME = 1f;
		private const float SKIP_ALL_TIME = 1f;

		public enum GameStatusLabels { NONE, LOADING, GAME_READY };

		[SerializeField]
		private Cutscene[] allCutscene;
		[SerializeField]
		[Header ("References Setup: ")]
		private GameObject containerGeneralCutscene;
		[SerializeField]
		private UITexture currentGeneralImage;
		[SerializeField]
		private UITexture backgroundImage;
		[SerializeField]
		private  UILabel currentGeneralText;
		[SerializeField]
		private TweenAlpha cutsceneFadeTweenAlpha;
		[SerializeField]
		private TweenPosition parallaxTweenPositon;

		[SerializeField]
		[Header ("Asano")]
		private GameObject containerAsanoCutscene;
		[SerializeField]
		private UITexture currentAsanoImage;
		[SerializeField]
		private  UILabel currentAsanoText;
		[SerializeField]
		private TweenPosition wallTweenPosition;
		[SerializeField]
		private UITexture wallTexture;

		[SerializeField]
		[Header ("LoadingScreen")]
		private GameObject loadingScreen;
		[SerializeField]
		private string messageForLoading = "Now Loading...";
		[SerializeField]
		private string messageForGameReady = "Game Ready!";
		[SerializeField]
		private GameObject statusGameObject;
		[SerializeField]
		private UILabel gameStatusLabel;
		[SerializeField]
		private Collider skipButton;

		private GameStatusLabels gameStatus;
		/// <summary>
		/// Cleared once GAME_READY is reached or the skip button is shown from the start, so Update
		/// stops overwriting the status.
		/// </summary>
		private bool updateGameStatusDuringLoad;
		/// <summary>
		/// Progress seen on the previous polling frame, compared to detect a stalled load.
		/// </summary>
		private float lastProgress;

		private UILabel currentText;
		private TweenAlpha textTweenAlpha;

		private bool onSkipAllDelay;
		private float skipAllStartTime;

		private AudioSource currentAudio;

		private Cutscene currentCutscene;

		private Frame currentFrame;

		private int currentFrameIndex;
		private int currentFrameTextIndex;

		private float currentTime;

		/// <summary>
		/// Captured once in Awake so each frame's parallax starts from the authored position on the
		/// axis it does not move.
		/// </summary>
		private Vector3 parallaxStartPosition;

		private bool isGeneralCutscene;

		private Dictionary<CutsceneManager.CutsceneEnum, Cutscene> cutsceneDictionary;

		private CutsceneState cutsceneState;

		private bool isLoadCutscene;

		public System.Action OnCutsceneEnd;

		public override void Initialize(){
			DisableInteraction ();
			Panel.alpha = 0f;
			Deactivate ();
		}
		
		public override void Show(){
			Activate ();
			Panel.alpha = 1f;
			EnableInteraction ();
		}
		
		public override void Close(){
			DisableInteraction ();
			Panel.alpha = 0f;
			Deactivate ();
		}

		/// <summary>
		/// Needs an AudioSource on the same GameObject. When two cutscenes share an id,
		/// RegisterCutscene keeps the first.
		/// </summary>
		private void Awake() 
		{
			currentAudio = gameObject.GetComponent<AudioSource>();
			cutsceneDictionary = new Dictionary<CutsceneManager.CutsceneEnum, Cutscene>();

			for(int i = 0; i < allCutscene.Length; i++)
			{
				RegisterCutscene(allCutscene[i]);
			}

			parallaxStartPosition = parallaxTweenPositon.from;

			onSkipAllDelay = false;

			cutsceneState = CutsceneState.NONE;

			SetGameStatus (GameStatusLabels.NONE, true);

			if (statusGameObject != null) {
				statusGameObject.SetActive (false);
			}

			if (skipButton != null) {
				skipButton.enabled = false;
			}

			isLoadCutscene = false;
			updateGameStatusDuringLoad = true;
		}

		/// <summary>
		/// forceUpdate rewrites the label even when the status is unchanged. Awake needs this
		/// because gameStatus already defaults to NONE. The skip collider is enabled only in
		/// GAME_READY.
		/// </summary>
		public void SetGameStatus (GameStatusLabels newStatus, bool forceUpdate = false)
		{
			if (gameStatus != newStatus || forceUpdate) {
				gameStatus = newStatus;

				if (gameStatusLabel != null) {
					if (newStatus == GameStatusLabels.NONE) {
						gameStatusLabel.text = string.Empty;
					} else if (newStatus == GameStatusLabels.LOADING) {
						gameStatusLabel.text = messageForLoading;
					} else if (newStatus == GameStatusLabels.GAME_READY) {
						gameStatusLabel.text = messageForGameReady;
					}
				}

				if (skipButton != null) {
					if (newStatus == GameStatusLabels.GAME_READY) {
						skipButton.enabled = true;
					} else {
						skipButton.enabled = false;
					}
				}

				if (statusGameObject != null) {
					statusGameObject.SetActive (newStatus != GameStatusLabels.NONE);
				}
			}
		}

		public void ShowLoadingScreen()
		{
			loadingScreen.gameObject.SetActive (true);
		}

		/// <summary>
		/// An unknown id is only logged, and the current state, frame and containers are left as
		/// they were.
		/// </summary>
		public void StartCutscene(CutsceneManager.CutsceneEnum id, bool showSkipButtonFromBeginning, bool isLoadCutsceneParam)
		{
			AnalyticsManager.Instance.TrackInitialCodeFlow(12, "12) On Start of Cutscene.");

			isLoadCutscene = isLoadCutsceneParam;

			if (cutsceneDictionary.ContainsKey(id)) {
				currentCutscene = cutsceneDictionary[id];
				currentFrameIndex = 0;

				// Unloads the previous cutscene's clip before loading the new one.
				if(currentAudio.clip != null)
				{
					Resources.UnloadAsset(currentAudio.clip);
					currentAudio.clip = null;
				}

				if (!string.IsNullOrEmpty(currentCutscene.audioFilename)) {
					currentAudio.clip = Resources.Load("Music/"+currentCutscene.audioFilename) as AudioClip;
					if (currentAudio.clip != null) {
						currentAudio.Play ();
					} else {
						Debug.LogError("[UICutsceneWindow] Could not load audio clip: " + currentCutscene.audioFilename, this);
					}
				}

				if (!string.IsNullOrEmpty (currentCutscene.backgroundFilename)) {
					backgroundImage.mainTexture = Resources.Load ("HUD/Cutscenes/" + currentCutscene.backgroundFilename) as Texture;
					if(backgroundImage.mainTexture == null)
					{
						Debug.LogError ("[UICutsceneWindow] Could not load background image for " + currentCutscene.backgroundFilename);
					}
				}

				isGeneralCutscene = currentCutscene.isNightmareCutscene;

				if (isGeneralCutscene)
				{
					containerGeneralCutscene.SetActive (true);

					currentText = currentGeneralText;
				}
				else
				{
					containerAsanoCutscene.SetActive (true);

					currentText = currentAsanoText;
				}

				// Starts the text hidden so it only appears through its TweenAlpha.
				currentText.alpha = 0f;

				textTweenAlpha = currentText.GetComponent<TweenAlpha>();
				
				if(textTweenAlpha == null)
				{
					Debug.LogError("[UICutsceneWindow] Could not get TweenAlpha on Cutscene!", this);
				}
				SetCurrentFrame(currentFrameIndex);

				// Forces the skip button on at once and stops the load polling in Update from
				// switching it off again.
				if (showSkipButtonFromBeginning) {
					SetGameStatus (GameStatusLabels.GAME_READY, true);
					updateGameStatusDuringLoad = false;
				}


			} else {
				Debug.Log("[UICutsceneWindow] Not exist cutscene with this id " + id);
			}
		}

		/// <summary>
		/// Loads frame i's image into the active container and starts the reveal tween. Update then
		/// waits in BLACK_FADE_OUT until that tween stops. The previous frame's texture is unloaded
		/// before it is replaced.
		/// </summary>
		private void SetCurrentFrame(int i)
		{
			currentFrame = currentCutscene.frames[i];
			currentFrameTextIndex = 0;

			UITexture current = currentGeneralImage;

			if(!isGeneralCutscene)
			{
				// The wall texture is loaded once and kept across frames until OnCutsceneFinished
				// unloads it.
				if(wallTexture.mainTexture == null)
				{
					wallTexture.mainTexture = Resources.Load ("HUD/Cutscenes/wall") as Texture;
					if (wallTexture.mainTexture == null) {
						Debug.LogError ("[UICutsceneWindow] Could not load wall texture for Cutscene.", this);
					}
				}

				current = currentAsanoImage;
			}

			if (current.mainTexture != null) {
				Resources.UnloadAsset(current.mainTexture);
			}

			current.mainTexture = Resources.Load ("HUD/Cutscenes/" + currentFrame.imageFilename) as Texture;
			
			if(current.mainTexture == null)
				Debug.LogError("[UICutsceneWindow] Could not load texture for cutscene: " + currentFrame.imageFilename, this);
			
			if(isGeneralCutscene)
			{
				cutsceneFadeTweenAlpha.enabled = true;
				cutsceneFadeTweenAlpha.PlayForward();

				// The parallax is timed to span the whole frame, covering every text plus its
				// fades.
				StartParallax(CalculateParallaxDuration(currentFrame), currentFrame);
			}
			else
			{
				wallTweenPosition.enabled = true;
				wallTweenPosition.PlayForward();
			}
			
			SetCutsceneState(CutsceneState.BLACK_FADE_OUT);
		}

		private void SetCutsceneState(CutsceneState newState)
		{
			cutsceneState = newState;
		}

		private void Update() 
		{	
			if(cutsceneState == CutsceneState.BLACK_FADE_OUT)
			{
				// A tween counts as finished once its component is no longer active and enabled.
				if((isGeneralCutscene && !cutsceneFadeTweenAlpha.isActiveAndEnabled) || (!isGeneralCutscene && !wallTweenPosition.isActiveAndEnabled))
				{
					SetCurrentFrameText(currentFrameTextIndex);
				}
			}
			else if(cutsceneState == CutsceneState.TEXT_FADE_IN)
			{
				// currentTime is the text's display time. It also runs down during the fade-in,
				// and at zero the fade-out starts.
				if(currentTime > 0)
				{
					currentTime -= Time.deltaTime;
				}
				else
				{
					GoToNextText();
				}
			}
			else  if(cutsceneState == CutsceneState.TEXT_FADE_OUT)
			{
				if(!textTweenAlpha.isActiveAndEnabled)
				{
					if(!IsLastText())
					{
						currentFrameTextIndex++;
						SetCurrentFrameText(currentFrameTextIndex);
					}
					else
					{
						// Reversing the fade or wall tween hides the image. BLACK_FADE_IN then
						// waits for it to stop.
						if(isGeneralCutscene)
							cutsceneFadeTweenAlpha.PlayReverse();
						else
							wallTweenPosition.PlayReverse();

						SetCutsceneState(CutsceneState.BLACK_FADE_IN);
					}
				}
			}
			else  if(cutsceneState == CutsceneState.BLACK_FADE_IN)
			{
				if((isGeneralCutscene && !cutsceneFadeTweenAlpha.isActiveAndEnabled) || (!isGeneralCutscene && !wallTweenPosition.isActiveAndEnabled))

				{
					if(!IsLastFrame())
					{				
						currentFrameIndex++;
						SetCurrentFrame(currentFrameIndex);
					}
					else
					{
						OnCutsceneFinished();
						AnalyticsManager.Instance.TrackInitialCodeFlow(13, "13) Cutscene is over!");
					}
				}
			}

			// The first frame with five touches records the start time. Any later frame with five
			// touches that comes more than SKIP_ALL_TIME after it finishes the cutscene.
			if (Input.touchCount == 5) {
				if (onSkipAllDelay) {
					if (Time.unscaledTime > skipAllStartTime + SKIP_ALL_TIME) {
						OnCutsceneFinished();
						onSkipAllDelay = false;
					}
				} else {
					skipAllStartTime = Time.unscaledTime;
					onSkipAllDelay = true;
				}
			}

			if (isLoadCutscene && updateGameStatusDuringLoad) {
				float loadingProgress = LoadingSceneManager.Instance.GetLoadingProgress ();

				// The game counts as ready when loading is still reported, the progress is
				// unchanged since the last frame and is above 0.89. For example, 0.9 on two frames
				// in a row switches to GAME_READY and ends polling.
				if (LoadingSceneManager.Instance.IsLoading () && lastProgress == loadingProgress && loadingProgress > 0.89f) {
					SetGameStatus (GameStatusLabels.GAME_READY);
					updateGameStatusDuringLoad = false;
				} else if (LoadingSceneManager.Instance.IsLoading ()) {
					SetGameStatus (GameStatusLabels.LOADING);
					lastProgress = loadingProgress;
				} else {
					SetGameStatus (GameStatusLabels.NONE);
				}
			}
		}

		/// <summary>
		/// Ends the cutscene at once from any state, with the same cleanup and callback as a
		/// natural ending.
		/// </summary>
		public void SkipCutscene()
		{
			OnCutsceneFinished();
			AnalyticsManager.Instance.TrackInitialCodeFlow(13, "13_1) Cutscene Skipped");
		}

		//registrar
		private void RegisterCutscene(Cutscene registerCutscene)
		{
			// A duplicate id is logged and dropped.
			if(!cutsceneDictionary.ContainsKey(registerCutscene.id))
				cutsceneDictionary.Add(registerCutscene.id, registerCutscene);
			else
				Debug.Log("[UICutsceneWindow] Has two cutscenes with same id.");
		}
		
		/// <summary>
		/// Taps count only when the text is more than half visible. This ignores taps early in a
		/// fade-in and taps after the fade-out has started.
		/// </summary>
		public void OnTextSkiped()
		{
			if(currentText.alpha > 0.5f)
			{
				GoToNextText();
			}
		}
		
		/// <summary>
		/// Sets text i and its display time. For example, "Hello" gives 5 × 0.07 = 0.35 s, raised
		/// to 1 s, and a 40-character line gives 2.8 s.
		/// </summary>
		private void SetCurrentFrameText(int i)
		{
			currentText.text = currentFrame.texts[i];
			currentText.alpha = 0f;
			
			currentTime = CalculateTextTime(currentText.text);
			textTweenAlpha.enabled = true;
			textTweenAlpha.PlayForward();
			
			SetCutsceneState(CutsceneState.TEXT_FADE_IN);
		}
		
		
		private void GoToNextText()
		{	
			textTweenAlpha.PlayReverse();
			
			SetCutsceneState(CutsceneState.TEXT_FADE_OUT);
		}
		
		/// <summary>
		/// Setting DONE stops Update from advancing. OnCutsceneEnd runs before the textures are
		/// unloaded. Both a natural ending and a skip can call this, so each texture is checked for
		/// null before it is unloaded.
		/// </summary>
		private void OnCutsceneFinished()
		{			
			SetCutsceneState(CutsceneState.DONE);
			currentAudio.Stop();

			containerAsanoCutscene.SetActive(false);
			containerGeneralCutscene.SetActive (false); 

			if(OnCutsceneEnd != null)
				OnCutsceneEnd();

			if (currentGeneralImage.mainTexture != null) {
				Resources.UnloadAsset (currentGeneralImage.mainTexture);
				currentGeneralImage.mainTexture = null;
			}

			if (currentAsanoImage.mainTexture != null) {
				Resources.UnloadAsset (currentAsanoImage.mainTexture);
				currentAsanoImage.mainTexture = null;
			}

			if(backgroundImage.mainTexture != null)
			{
				Resources.UnloadAsset (backgroundImage.mainTexture);
				backgroundImage.mainTexture = null;
			}

			if(wallTexture.mainTexture != null)
			{
				Resources.UnloadAsset (wallTexture.mainTexture);
				wallTexture.mainTexture = null;
			}

			Resources.UnloadUnusedAssets ();
		}

		/// <summary>
		/// Resets from and to to the captured start position and rewinds the tween. Only then does
		/// it set the moving axis, so only that axis changes between startPosition and endPosition
		/// over the given duration.
		/// </summary>
		private void StartParallax(float duration, Frame frame)
		{
			if(frame.parallaxY)
			{
				parallaxTweenPositon.from = parallaxStartPosition;
				parallaxTweenPositon.to = parallaxStartPosition;

				parallaxTweenPositon.ResetToBeginning();
				
				parallaxTweenPositon.from.y = frame.startPosition;
				parallaxTweenPositon.to.y = frame.endPosition;
				parallaxTweenPositon.duration = duration;
				parallaxTweenPositon.PlayForward();
			}
			else
			{
				parallaxTweenPositon.from = parallaxStartPosition;
				parallaxTweenPositon.to = parallaxStartPosition;
				
				parallaxTweenPositon.ResetToBeginning();
				
				parallaxTweenPositon.from.x = frame.startPosition;
				parallaxTweenPositon.to.x= frame.endPosition;
				parallaxTweenPositon.duration = duration;
				parallaxTweenPositon.PlayForward();
			}
		}
		
		/// <summary>
		/// Adds each text's display time to two fades per text and two more for the frame's own
		/// fade in and out. For example, texts of 10 and 30 characters give 1 + 2.1 = 3.1 s, plus
		/// 2×1×2 + 2 = 6 s, for 9.1 s.
		/// </summary>
		private float CalculateParallaxDuration(Frame frame)
		{
			int i;
			float time = 0;
			
			for(i=0; i<frame.texts.Length; i++)
			{
				time += CalculateTextTime(frame.texts[i]);
			}
			
			float fadeTime = frame.texts.Length * FADE_TIME * 2f + (FADE_TIME * 2f);
			
			return time + fadeTime;
		}
		
		/// <summary>
		/// Counts UTF-16 characters, since the char array has the same length as the string.
		/// </summary>
		private float CalculateTextTime(string text)	
		{
			float time = text.ToCharArray().Length * TIME_PER_CHARS;
			
			if(time < MIN_TIME_TEXT)
				time = MIN_TIME_TEXT;	
			
			return time;			
		}
		
		/// <summary>
		/// Compares against the last index. With a texts array of length 3, this returns true at
		/// index 2.
		/// </summary>
		private bool IsLastText()
		{
			bool isLastText = (currentFrameTextIndex == (currentFrame.texts.Length - 1));
			return isLastText;
		}
		
		/// <summary>
		/// Compares against the last index, so the final frame leads to OnCutsceneFinished instead
		/// of another SetCurrentFrame.
		/// </summary>
		private bool IsLastFrame()
		{
			bool isLastFrame = (currentFrameIndex == (currentCutscene.frames.Length - 1));
			return isLastFrame;
		}
	}
}
