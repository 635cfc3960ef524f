/*
 * Level detail popup with a title, subtitle, description and an optional XP adjustment block, plus
 * fast-travel and cancel buttons. Initialize hides it and fills placeholder texts; the caller then
 * sets the real texts and, if needed, the adjustment. Clicks reach the outside actions only while
 * interaction is enabled and a handler is assigned. DisableButtons switches off both button
 * colliders, so the buttons stop receiving clicks.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UIWorldMapLevelDetailWindow : UIBaseWindow
	{
		[HeaderAttribute("References:")]
		[SerializeField]
		private UILabel labelTitle;
		
		[SerializeField]
		private UILabel labelSubTitle;
		
		[SerializeField]
		private UILabel labelDescription;
		
		[SerializeField]
		private UIButton buttonFastTravel;
		
		[SerializeField]
		private UIButton buttonCancel;

		[SerializeField]
		private GameObject xpAjustmentContainer;
		
		[SerializeField]
		private UILabel xpAjustmentLabel;
		
		[SerializeField]
		private UILabel playerLevelLabel;
		
		[SerializeField]
		private UILabel challengeRatingLabel;

		/// <summary>
		/// Cached in Awake so DisableButtons can switch them off.
		/// </summary>
		private Collider buttonFastTravelCollider;
		private Collider buttonCancelCollider;

		//Actions for ALL WINDOWS
		public Action OnOutsideButtonTravelClick;
		public Action OnOutsideButtonFastTravelClick;
		public Action OnOutsideButtonCancelClick;

		private void Awake()
		{
			buttonFastTravelCollider = buttonFastTravel.GetComponent<Collider>();
			buttonCancelCollider = buttonCancel.GetComponent<Collider>();
		}

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
			// The adjustment block stays hidden until SetXpAjustment runs, and Close hides it
			// again.
			xpAjustmentContainer.SetActive(false);
			SetDetailTexts("Title", "Subtitle", "Description");
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1;
			EnableInteraction();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
			xpAjustmentContainer.SetActive(false);
		}

		public void SetDetailTexts(string title, string subtitle, string description)
		{
			labelTitle.text = title;
			labelSubTitle.text = subtitle;
			labelDescription.text = description;
		}

		public void SetXpAjustment(int challengeRating, int playerLevel, int xpAjustment)
		{
			xpAjustmentContainer.SetActive(true);
			challengeRatingLabel.text = challengeRating.ToString();
			playerLevelLabel.text = playerLevel.ToString();
			// For example, an adjustment of -25 shows "-25%".
			xpAjustmentLabel.text = xpAjustment + "%";
		}
		
		public void DisableButtons()
		{
			// Only the colliders are disabled, and nothing in this class enables them again.
			buttonFastTravelCollider.enabled = false;
			buttonCancelCollider.enabled = false;
		}
		
		//Public Methods
		public void ButtonFastTravelOnClick()
		{
			if (InteractionEnabled && OnOutsideButtonFastTravelClick != null)
            {
				OnOutsideButtonFastTravelClick();
			}
		}
		
		public void ButtonCancelOnClick()
		{
			if (InteractionEnabled && OnOutsideButtonCancelClick != null)
            {
				OnOutsideButtonCancelClick();
			}
		}
	}
}
