/*
 * Window that hosts two tutorial views: a single side panel placed left, right or bottom, and a
 * paged help tutorial that fills a grid with one content item per step. Clicks on buttons are
 * forwarded to public Action fields that an outside controller subscribes to. The window keeps no
 * page state itself and only shows the labels and button states it is given. Show loads the side
 * background texture from Resources and Close unloads it.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Ui
{
	public class UITutorialWindow : UIBaseWindow 
	{
		/// <summary>
		/// Inspector references for the side tutorial: its container, page label, navigation
		/// buttons, three anchor transforms and the background texture.
		/// </summary>
		[Header("SideTutorial:")]
		[SerializeField] GameObject sideTutorialContainer;
		[SerializeField] UILabel sideTutorialCurrentPage;
		
		[SerializeField] GameObject sideTutorialNextButton;
		[SerializeField] GameObject sideTutorialPreviousButton;
		
		[SerializeField] Transform sideTutorialLeftPosition;
		[SerializeField] Transform sideTutorialRightPosition;
		[SerializeField] Transform sideTutorialBottomPosition;
		
		[SerializeField] UITutorialContent sideTutorialContentContainer;
		[SerializeField] UITexture sideTutorialBackgroundTexture;
		[SerializeField] string sideTutorialBackgroundTextureFileName;
		
		[Header("Help Tutorial")]
		[SerializeField] GameObject helpTutorialContainer;
		
		[Header("Help Tutorial Page")]
		[SerializeField] GameObject helpTutorialPageContainer;
		[SerializeField] UITutorialContent helpTutorialPageContentPrefab;
		
		[SerializeField] UILabel helpTutorialPageSubtitleLabel;
		
		[SerializeField] UIGrid helpTutorialPageGrig;
		
		[SerializeField] GameObject helpTutorialPageNextButton;
		[SerializeField] GameObject helpTutorialPagePreviousButton;
		[SerializeField] UILabel helpTutorialPageCurrentPageLabel;

		[Header("Gestures")]
		[SerializeField]
		GameObject gesturePanel;

		/// <summary>
		/// Button handlers invoke these only when they are non-null, so a click without a
		/// subscriber is ignored.
		/// </summary>
		public Action OnSideTutorialNextButtonClick;
		public Action OnSideTutorialPreviousButtonClick;
		
		public Action OnHelpTutorialPreviousButtonClick;
		public Action OnHelpTutorialNextButtonClick;
		public Action OnHelpTutorialCloseButtonClick;
		public Action<TutorialManager.TutorialID> OnHelpTutorialButtonClick;
		
		/// <summary>
		/// Content items are cached across calls and resized to match the step count, instead of
		/// being rebuilt each time.
		/// </summary>
		UITutorialContent[] helpTutorialContents;

		/// <summary>
		/// Moves the given transform under the gesture panel and centers it at the panel origin.
		/// </summary>
		public void ParentToGesturesHolder(Transform toParent){
			toParent.parent = gesturePanel.transform;
			toParent.localPosition = Vector3.zero;
		}

		/// <summary>
		/// After initialization the window is hidden, inactive and does not accept input.
		/// </summary>
		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}
		
		public override void Show()
		{
			Activate();
			Panel.alpha = 1;
			EnableInteraction();
			// The background is reloaded on each Show, and Close releases it, so every Show must
			// be paired with a Close.
			sideTutorialBackgroundTexture.mainTexture = LoadTexture(sideTutorialBackgroundTextureFileName);
		}
		
		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
			
			if(sideTutorialBackgroundTexture.mainTexture != null)
			{
				// Clearing mainTexture after unloading keeps a second Close from unloading the
				// asset again.
				Resources.UnloadAsset(sideTutorialBackgroundTexture.mainTexture);
				sideTutorialBackgroundTexture.mainTexture = null;
			}
		}
		
		Texture LoadTexture(string spriteFileName)
		{
			Texture finalTexture = (Texture)Resources.Load("HUD/Tutorial/"+spriteFileName);
			
			return finalTexture;
		}
		
		#region SideTutorial
		
		public void SideTutorialButtonNextOnClick()
		{
			if(OnSideTutorialNextButtonClick != null)
			{
				OnSideTutorialNextButtonClick();
			}
		}
		
		public void SideTutorialButtonPreviousOnClick()
		{
			if(OnSideTutorialPreviousButtonClick != null)
			{
				OnSideTutorialPreviousButtonClick();
			}
		}
		
		public void StartConfigureSideTutorial(string spriteFileName, string title, string subtitle, string text, string currentPage, bool showPreviousButton,bool showNextButton, TutorialManager.SideTutorialPosition side)
		{
			sideTutorialContainer.SetActive(true);
			// The container is activated at once, but positioning and content are applied in the
			// coroutine.
			StartCoroutine( ConfigureSideTutorialCoroutine( spriteFileName, title, subtitle ,text , currentPage, showPreviousButton, showNextButton, side));
		}
		
		IEnumerator ConfigureSideTutorialCoroutine(string spriteFileName, string title, string subtitle, string text, string currentPage, bool showPreviousButton,bool showNextButton, TutorialManager.SideTutorialPosition side)
		{
			// All layout changes below wait until the end of the current frame.
			yield return new WaitForEndOfFrame();
			
			// A side value other than Left, Right or Bottom leaves the container and background
			// where they were.
			if( side == TutorialManager.SideTutorialPosition.Left)
			{
				sideTutorialContentContainer.transform.position = sideTutorialLeftPosition.position;
				
				// The background is offset 5 units outward from the anchor. The right side mirrors
				// it with a horizontal flip.
				sideTutorialBackgroundTexture.transform.localPosition = sideTutorialLeftPosition.localPosition + (Vector3.right * -5f);
				sideTutorialBackgroundTexture.flip = UITexture.Flip.Nothing;
			}
			else if( side == TutorialManager.SideTutorialPosition.Right)
			{
				sideTutorialContentContainer.transform.position = sideTutorialRightPosition.position;
				
				sideTutorialBackgroundTexture.transform.localPosition = sideTutorialRightPosition.localPosition  + (Vector3.right * 5f);
				sideTutorialBackgroundTexture.flip = UITexture.Flip.Horizontally;
			}
			else if( side == TutorialManager.SideTutorialPosition.Bottom)
			{
				sideTutorialContentContainer.transform.position = sideTutorialBottomPosition.position;
				
   				sideTutorialBackgroundTexture.transform.localPosition = sideTutorialBottomPosition.localPosition + (Vector3.up * -40f);
				sideTutorialBackgroundTexture.flip = UITexture.Flip.Nothing;
			}
			
			if(side == TutorialManager.SideTutorialPosition.Bottom)
			{
				// The bottom layout drops the title, subtitle and page label, and lays the
				// 190x1280 background flat by rotating it 90 degrees. ConfigureBottomLayout runs
				// after populating because populating resets positions and size to their defaults.
				sideTutorialContentContainer.PopulateTutorialContent(spriteFileName, string.Empty, string.Empty , text);
				
				sideTutorialBackgroundTexture.SetDimensions(190, 1280);
				sideTutorialBackgroundTexture.transform.eulerAngles = Vector3.forward * 90f;
				UpdateSideTutorialCurrentPage(string.Empty);
				
				sideTutorialContentContainer.ConfigureBottomLayout();
				
			}
			else
			{
				// The side layouts restore the 426x730 size and zero rotation, undoing any earlier
				// bottom layout.
				sideTutorialContentContainer.PopulateTutorialContent(spriteFileName, title, subtitle, text);
				sideTutorialBackgroundTexture.SetDimensions(426, 730);
				sideTutorialBackgroundTexture.transform.eulerAngles = Vector3.zero;
				UpdateSideTutorialCurrentPage(currentPage);
			}
			
			sideTutorialPreviousButton.SetActive(showPreviousButton);
			sideTutorialNextButton.SetActive(showNextButton);
		}
		
		public void CloseSideTutorial()
		{
			sideTutorialContainer.SetActive(false);
		}
		
		public void UpdateSideTutorialCurrentPage(string currentPage)
		{
			sideTutorialCurrentPage.text = currentPage;
		}
		
		#endregion
		
		#region HelpTutorialButtons
		
		public void HelpTutorialButtonNextOnClick()
		{
			if(OnHelpTutorialNextButtonClick != null)
			{
				OnHelpTutorialNextButtonClick();
			}
		}
		
		public void HelpTutorialButtonPreviousOnClick()
		{
			if(OnHelpTutorialPreviousButtonClick != null)
			{
				OnHelpTutorialPreviousButtonClick();
			}
		}
		
		public void HelpTutorialButtonCloseOnClick()
		{
			if(OnHelpTutorialCloseButtonClick != null)
			{
				OnHelpTutorialCloseButtonClick();
			}
		}
		
		#endregion
		
		#region Help Tutorial
		
		public void ShowHelpTutorial()
		{
			helpTutorialContainer.SetActive(true);
		}
		
		public void CloseHelpTutorial()
		{
			helpTutorialContainer.SetActive(false);
		}
		
		
		#region Help Tutorial Page
		
		/// <summary>
		/// Note the parameter order: activeNextButton comes before activePreviousButton.
		/// </summary>
		public void StartConfigureHelpTutorialPage(string title, string subtitle , TutorialManager.TutorialStep[] tutorialStep, string currentPage, bool activeNextButton, bool activePreviousButton)
		{
			helpTutorialPageContainer.SetActive(true);
			helpTutorialPageSubtitleLabel.text = subtitle;
			helpTutorialPageCurrentPageLabel.text = currentPage;
			helpTutorialPageNextButton.SetActive(activeNextButton);
			helpTutorialPagePreviousButton.SetActive(activePreviousButton);
			
			if(helpTutorialContents != null)
			{

				// Example: with 3 cached items and 5 steps, diff is 2, so items 0–2 are
				// repopulated and items 3–4 are created. With 5 cached and 3 steps, diff is −2, so
				// items 3–4 are destroyed and the array is cut to 3.
				int diff = tutorialStep.Length - helpTutorialContents.Length;
				
				if(diff > 0)
				{

					
					// Array.Resize keeps the existing references, and the new slots stay null
					// until the loop below fills them.
					Array.Resize(ref helpTutorialContents, tutorialStep.Length);

					for(int i = 0; i < helpTutorialContents.Length ; i++)
					{
						// Length minus diff is the old count, so only the indices that already
						// held items are repopulated here.
						if( i < (helpTutorialContents.Length-diff))
						{	

							helpTutorialContents[i].PopulateTutorialContent(tutorialStep[i].SpriteFileName, string.Empty, string.Empty, tutorialStep[i].HelpTutorialText);
						}
						else
						{
							// Clones the prefab and activates the clone explicitly, since a clone
							// takes the prefab's active state.
							helpTutorialContents[i] = Instantiate(helpTutorialPageContentPrefab.gameObject).GetComponent<UITutorialContent>();
							helpTutorialContents[i].gameObject.SetActive(true);
							// Places the new item under the grid so that it takes part in the grid
							// layout.
							helpTutorialPageGrig.AddChild(helpTutorialContents[i].gameObject.transform);
							helpTutorialContents[i].PopulateTutorialContent(tutorialStep[i].SpriteFileName, string.Empty, string.Empty, tutorialStep[i].HelpTutorialText);
						}
					}
				}
				else if(diff < 0)
				{

					// The loop starts at the new length and destroys only the surplus tail items.
					for(int i = helpTutorialContents.Length + diff; i < helpTutorialContents.Length ; i++)
					{
						Destroy(helpTutorialContents[i].gameObject);
					}
					
					Array.Resize(ref helpTutorialContents, tutorialStep.Length);
					
					for(int i = 0 ; i < helpTutorialContents.Length ; i++)
					{
						helpTutorialContents[i].PopulateTutorialContent(tutorialStep[i].SpriteFileName, string.Empty, string.Empty, tutorialStep[i].HelpTutorialText);
					}
					// The grid is enabled and repositioned so that the remaining items are laid
					// out again after the removal.
					helpTutorialPageGrig.enabled = true;
					helpTutorialPageGrig.Reposition();
					
					
				}
				else
				{
					
					for(int i = 0 ; i < helpTutorialContents.Length ; i++)
					{
						helpTutorialContents[i].PopulateTutorialContent(tutorialStep[i].SpriteFileName, string.Empty, string.Empty, tutorialStep[i].HelpTutorialText);
					}
				}
			}
			else
			{
				
				// On the first call, one item is created per step.
				helpTutorialContents = new UITutorialContent[tutorialStep.Length];
				
				for(int i = 0 ; i < helpTutorialContents.Length; i++)
				{
					helpTutorialContents[i] = Instantiate(helpTutorialPageContentPrefab.gameObject).GetComponent<UITutorialContent>();
					helpTutorialContents[i].gameObject.SetActive(true);
					helpTutorialPageGrig.AddChild(helpTutorialContents[i].gameObject.transform);
					helpTutorialContents[i].PopulateTutorialContent(tutorialStep[i].SpriteFileName, string.Empty, string.Empty, tutorialStep[i].HelpTutorialText);
				}
				
			}
			
		}
		#endregion
		
		/// <summary>
		/// Reached from UITutorialButton with its configured tutorial id.
		/// </summary>
		public void HelpTutorialButtonClick(TutorialManager.TutorialID tutorialId)
		{
			OnHelpTutorialButtonClick(tutorialId);
		}
		
		#endregion
		
	}

}
