/*
 * Victory screen that shows the character in its victory animation, three stars with labels, a
 * list of statistic rows and the total XP, with replay and continue buttons. Show resets the row
 * counter and enables only the continue button. The caller then fills the screen with SetStars,
 * the row-adding methods, SetTotalXp and, if needed, SetXpAjustment. SetStars stores the three
 * star states and starts a coroutine. The coroutine first places stars earned earlier or not
 * earned, then shows newly reached stars one after another. Clicking either button disables both
 * and forwards to the matching outside action while interaction is enabled.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Ui
{
	public class UIVictoryWindow : UIBaseWindow
	{
		[SerializeField]
		private Animator fakeCharacterAnimator;
		
		[SerializeField]
		private GameObject fakeCharacterCamera;
		
		[SerializeField]
		private UIButton buttonReplay;
		
		[SerializeField]
		private UIButton buttonContinue;
		
		[SerializeField]
		private UILabel totalXpLabel;
		
		[SerializeField]
		private UISprite[] bigStars;

		[SerializeField]
		private GameObject []bigStarsFx;
		
		[SerializeField]
		private GameObject[] smallStars;

		[SerializeField]
		private Color reachedStarLabelColor;
	
		[SerializeField]
		private UILabel []starsLabel;
		
		[SerializeField]
		private UIVictoryLine []line;
		
		[SerializeField]
		private string textureCharacterFilename;
		
		[SerializeField]
		private UITexture characterUITexture;

		[SerializeField]
		private GameObject xpAjustmentContainer;
		
		[SerializeField]
		private UILabel xpAjustmentLabel;

		public Action OnOutsideButtonReplayClick;
		public Action OnOutsideButtonContinueClick;

		/// <summary>
		/// Tween components taken from bigStars in Awake, in the same index order; their end widths
		/// size already-earned stars and their durations pace the coroutine.
		/// </summary>
		private TweenWidth []bigStarsTweenWidth;
		/// <summary>
		/// Star states kept by SetStars for BigStarActivateCoroutine to read.
		/// </summary>
		private VictoryManager.ReachedStarState firstReachedStarState;
		private VictoryManager.ReachedStarState secondReachedStarState;
		private VictoryManager.ReachedStarState thirdReachedStarState;
		/// <summary>
		/// Index of the next free row in line; Show resets it to 0 and each row method advances it,
		/// so rows fill in call order.
		/// </summary>
		private int currentLine;

		private void Awake()
		{
			// Filled in Awake, so the tweens are available before SetStars starts the coroutine.
			bigStarsTweenWidth = new TweenWidth[bigStars.Length];
			for (int i = 0; i < bigStars.Length; i++)
			{
				bigStarsTweenWidth[i] = bigStars[i].GetComponent<TweenWidth>();
			}
		}

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0;
			// Big stars start hidden, and SetBigStar activates them according to their state.
			for (int i = 0; i < bigStars.Length; i++)
			{
				bigStars[i].gameObject.SetActive(false);
			}
			Deactivate();
			this.fakeCharacterAnimator.gameObject.SetActive(false);
			this.fakeCharacterCamera.SetActive(false);
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1;

			currentLine = 0;
			EnableInteraction();
			
			this.buttonContinue.isEnabled = true;
			// Replay stays disabled while continue is enabled.
			this.buttonReplay.isEnabled = false;
			this.fakeCharacterAnimator.gameObject.SetActive(true);
			this.fakeCharacterCamera.SetActive(true);
			this.fakeCharacterAnimator.SetBool("Victory", true);
			
			// The character texture is loaded only when none is set; Close clears it, so the next
			// Show loads it again.
			if (this.characterUITexture.mainTexture == null) {
				this.characterUITexture.mainTexture = (Texture)Resources.Load("HUD/" + this.textureCharacterFilename);
			}
		}

		public override void Close()
		{
			if (this.characterUITexture.mainTexture != null)
			{
				this.characterUITexture.mainTexture = null;
			}
			DisableInteraction();
			this.fakeCharacterAnimator.gameObject.SetActive(false);
			this.fakeCharacterCamera.SetActive(false);
			// Hidden on close, so a later victory that never calls SetXpAjustment shows no
			// adjustment block.
			xpAjustmentContainer.SetActive(false);
			Panel.alpha = 0;
			Deactivate();
		}

		#region Public methods
		public void ButtonReplayOnClick()
		{
			if (this.InteractionEnabled)
			{
				// Both buttons are disabled before the action runs, so the screen accepts a single
				// choice.
				this.buttonContinue.isEnabled = false;
				this.buttonReplay.isEnabled = false;
				
				if(OnOutsideButtonReplayClick != null)
				{
					OnOutsideButtonReplayClick();
				}
			}
		}

		public void ButtonContinueOnClick()
		{
			if (this.InteractionEnabled)
			{
				this.buttonContinue.isEnabled = false;
				this.buttonReplay.isEnabled = false;
				
				if(OnOutsideButtonContinueClick != null)
				{
					OnOutsideButtonContinueClick();
				}
			}
		}

		public void SetXpAjustment(int percent)
		{
			xpAjustmentContainer.SetActive(true);
			xpAjustmentLabel.text = percent + "%";
		}
		
		public void SetStars(VictoryManager.ReachedStarState firstReachedStarState, VictoryManager.ReachedStarState secondReachedStarState, VictoryManager.ReachedStarState thirdReachedStarState, string firstStarText, string secondStarText, string thirdStarText)
		{
			
			this.firstReachedStarState = firstReachedStarState;
			this.secondReachedStarState = secondReachedStarState;
			this.thirdReachedStarState = thirdReachedStarState;
			// The coroutine is started by name and reads the three state fields set just above.
			StartCoroutine("BigStarActivateCoroutine");
			
			// Reached and PreviouslyReached both count as earned for the small star and the label
			// colour; a NotReached label keeps whatever colour it had.
			if(firstReachedStarState == VictoryManager.ReachedStarState.Reached || firstReachedStarState == VictoryManager.ReachedStarState.PreviouslyReached)
            {
				smallStars[0].SetActive(true);
				this.starsLabel[0].color = reachedStarLabelColor;
			}
			else{
				smallStars[0].SetActive(false);
			}

			if (secondReachedStarState == VictoryManager.ReachedStarState.Reached || secondReachedStarState == VictoryManager.ReachedStarState.PreviouslyReached)
            {
				smallStars[1].SetActive(true);
				this.starsLabel[1].color = reachedStarLabelColor;
			}
			else{
				smallStars[1].SetActive(false);
			}

			if (thirdReachedStarState == VictoryManager.ReachedStarState.Reached || thirdReachedStarState == VictoryManager.ReachedStarState.PreviouslyReached)
            {
				smallStars[2].SetActive(true);
				this.starsLabel[2].color = reachedStarLabelColor;
			}
			else{
				smallStars[2].SetActive(false);
			}
			
			this.starsLabel[0].text = firstStarText;
			this.starsLabel[1].text = secondStarText;
			this.starsLabel[2].text = thirdStarText;
			
		}
		
		//Coroutine to Active Big Stars
		IEnumerator BigStarActivateCoroutine()
		{
			// First pass: stars that are PreviouslyReached or NotReached are set at once, with no
			// waiting.
			if(firstReachedStarState != VictoryManager.ReachedStarState.Reached)
            {
				SetBigStar(firstReachedStarState, 0);
			}
			if(secondReachedStarState != VictoryManager.ReachedStarState.Reached)
            {
				SetBigStar(secondReachedStarState, 1);
			}
			if(thirdReachedStarState != VictoryManager.ReachedStarState.Reached)
            {
				SetBigStar(thirdReachedStarState, 2);
			}
			
			// Second pass shows newly reached stars in order. For example, with the first and
			// third Reached and the second not, star 0 shows, the coroutine waits 0.8 of a tween
			// duration, then star 2 shows.
			if(firstReachedStarState == VictoryManager.ReachedStarState.Reached )
            {
				SetBigStar(firstReachedStarState, 0);
				// The wait is in real seconds, measured against 80% of the first big star's tween
				// duration.
				yield return new BushidoWaitForRealTimeSeconds(bigStarsTweenWidth[0].duration * 0.8f);
			}

			if(secondReachedStarState == VictoryManager.ReachedStarState.Reached )
            {
				SetBigStar(secondReachedStarState, 1);
				// This wait also uses the first big star's tween duration.
				yield return new BushidoWaitForRealTimeSeconds(bigStarsTweenWidth[0].duration * 0.8f);
			}
			
			if(thirdReachedStarState == VictoryManager.ReachedStarState.Reached )
            {
				SetBigStar(thirdReachedStarState, 2);
			}
		}
		
		/// <summary>
		/// PreviouslyReached shows the star at its tween's end width with the tween disabled, so it
		/// appears at full size. Reached shows the star and its effect and leaves the tween
		/// enabled. NotReached hides the star.
		/// </summary>
		private void SetBigStar(VictoryManager.ReachedStarState reachedStarState, int starIndex)
		{
			switch(reachedStarState){
				case VictoryManager.ReachedStarState.PreviouslyReached:
					this.bigStars[starIndex].gameObject.SetActive(true);
					this.bigStars[starIndex].width = this.bigStarsTweenWidth[starIndex].to;
					this.bigStarsTweenWidth[starIndex].enabled = false;
					break;
				case VictoryManager.ReachedStarState.Reached:
					this.bigStars[starIndex].gameObject.SetActive(true);
					bigStarsFx[starIndex].gameObject.SetActive(true);
					break;
				case VictoryManager.ReachedStarState.NotReached:
					this.bigStars[starIndex].gameObject.SetActive(false);
					break;
			}
		}
		
		public void AddStaticLineCheckBox(string name, int current, int total, int xp)
		{
			bool checkbox = false;
			
			// A row is checked only when current equals total exactly: 3 of 3 is checked, 2 of 3
			// is not. The counts themselves are not displayed.
			if (current == total)
			{
				checkbox = true;
			}
			
			// Each call uses the next row, so one Show can hold at most line.Length rows across
			// all three row methods.
			line[currentLine].AddStatisticLineCheckBoxOnLine(name, checkbox, xp);
			currentLine++;
		}
		
		public void AddStaticLineProgressBar(string name, int current, int max, int xp)
		{
			line[currentLine].AddStatisticLineProgressBarOnLine(name, current, max, xp);
			currentLine++;
		}
		
		public void AddStatisticLineSimple(string name, int value, int xp)
		{
			line[currentLine].AddStatisticLineSimpleOnLine(name, value, xp);
			currentLine++;
		}
		
		public void SetTotalXp(int totalXp)
		{
			// Uses the same thousands format as the row XP labels.
			this.totalXpLabel.text = totalXp.ToString("#,#0");
		}
		
		#endregion
	}
}
