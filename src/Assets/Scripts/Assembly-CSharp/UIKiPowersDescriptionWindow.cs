/*
 * Shows the detail pop-up for a ki power: name, description, current and next level text, an icon
 * loaded from resources, and filled level pips. The assign-points button's label depends on the
 * level, and its position depends on whether a select button is offered. The three buttons forward
 * clicks to owner-assigned handlers, but only while interaction is enabled. Close releases the
 * loaded icon.
 */
using System;
using KiPowers;
using UnityEngine;

namespace Ui
{
	public class UIKiPowersDescriptionWindow : UIBaseWindow
	{
		[SerializeField, Header("References Setup:")]
		private UIButton buttonAssignPoints;

		[SerializeField]
		private UIButton buttonSelectKiPower;

		[SerializeField]
		private UILabel kiPowerName;

		[SerializeField]
		private UILabel kiPowerDescription;

		[SerializeField]
		private GameObject kipowerCurrentLevelLabel;

		[SerializeField]
		private UILabel kipowerCurrentLevelDescription;

		[SerializeField]
		private GameObject kipowerNextLevelLabel;

		[SerializeField]
		private UILabel kipowerNextLevelDescription;

		[SerializeField]
		private UILabel kipowerAssignPointsLabel;

		[SerializeField]
		private UITexture kiPowerTexture;

		[SerializeField]
		private GameObject[] kiPowerLevelSpriteFull;

		public Action OnOutsideAssignPointsClick;

		public Action OnOutsideSelectKiPowerClick;

		public Action OnOutsideCloseButtonClick;

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			Deactivate();
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1f;
			EnableInteraction();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			if (kiPowerTexture.mainTexture != null)
			{
				Resources.UnloadAsset(kiPowerTexture.mainTexture);
				kiPowerTexture.mainTexture = null;
			}
			Resources.UnloadUnusedAssets();
			Deactivate();
		}

		/// <summary>
		/// A click is ignored while interaction is disabled or while no handler is set.
		/// </summary>
		public void ButtonAssignPointsOnClick()
		{
			if (InteractionEnabled && OnOutsideAssignPointsClick != null)
			{
				OnOutsideAssignPointsClick();
			}
		}

		public void ButtonSelectKiPowerOnClick()
		{
			if (InteractionEnabled && OnOutsideSelectKiPowerClick != null)
			{
				OnOutsideSelectKiPowerClick();
			}
		}

		public void CloseButtonOnClick()
		{
			if (InteractionEnabled && OnOutsideCloseButtonClick != null)
			{
				OnOutsideCloseButtonClick();
			}
		}

		public void SetKiPowerInfo(KiPowerBase kiPower, int level, bool showSelectButton)
		{
			kiPowerName.text = kiPower.Name;
			kiPowerDescription.text = kiPower.Description;
			kipowerCurrentLevelLabel.SetActive(true);
			// LevelDescription is indexed by level. With three entries, level 1 shows entry 1 with
			// entry 2 as next, and level 2 shows entry 2 with no next. Level 3, or a missing
			// array, hides both level labels.
			if (kiPower.LevelDescription != null && level < kiPower.LevelDescription.Length)
			{
				kipowerCurrentLevelDescription.text = kiPower.LevelDescription[level];
				if (level < kiPower.LevelDescription.Length - 1)
				{
					kipowerNextLevelLabel.SetActive(true);
					kipowerNextLevelDescription.text = kiPower.LevelDescription[level + 1];
				}
				else
				{
					kipowerNextLevelLabel.SetActive(false);
					kipowerNextLevelDescription.text = " ";
				}
			}
			else
			{
				kipowerCurrentLevelLabel.SetActive(false);
				kipowerCurrentLevelDescription.text = " ";
				kipowerNextLevelLabel.SetActive(false);
				kipowerNextLevelDescription.text = " ";
			}
			// At level 0 the button offers to learn the power. Any higher level offers an
			// improvement.
			if (level > 0)
			{
				kipowerAssignPointsLabel.text = "Improve Power";
			}
			else
			{
				kipowerAssignPointsLabel.text = "Learn Power";
			}
			// Resources.Load returns null when nothing is found at the path, and the cast gives
			// null for a non-texture, so in either case the icon is left empty.
			kiPowerTexture.mainTexture = Resources.Load("Ki Powers/" + kiPower.GetActiveSpriteName()) as Texture;
			if (showSelectButton)
			{
				buttonSelectKiPower.gameObject.SetActive(true);
				// With the select button shown, the assign button moves left to x = −220 so the
				// two share the row. Without it, the assign button returns to the centre at x = 0.
				// Only x changes.
				Vector3 localPosition = buttonAssignPoints.transform.localPosition;
				localPosition.x = -220f;
				buttonAssignPoints.gameObject.transform.localPosition = localPosition;
			}
			else
			{
				buttonSelectKiPower.gameObject.SetActive(false);
				Vector3 localPosition2 = buttonAssignPoints.transform.localPosition;
				localPosition2.x = 0f;
				buttonAssignPoints.gameObject.transform.localPosition = localPosition2;
			}
			// The first `level` pips are lit. Level 2 with five pips lights pips 0 and 1. A level
			// above the pip count lights all of them.
			for (int i = 0; i < kiPowerLevelSpriteFull.Length; i++)
			{
				if (i < level)
				{
					kiPowerLevelSpriteFull[i].SetActive(true);
				}
				else
				{
					kiPowerLevelSpriteFull[i].SetActive(false);
				}
			}
		}
	}
}
