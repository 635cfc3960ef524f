/*
 * Popup for unlocking a level, with an unlock, a cancel and an insufficient-keys confirm action.
 * Each handler is raised only when assigned and without checking the interaction state. Initialize
 * and Close hide the popup with interaction off, and Show makes it visible and interactive.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UIWorldMapUnlockLevel : UIBaseWindow
	{

		public Action onUnlockButtonClick;
		public Action onCancelButtonClick;
		public Action onConfirmButtonClick;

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
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}

		//For unlock or there is enough keys window
		public void OnUnlockButtonClick()
		{
			if (onUnlockButtonClick != null)
            {
				onUnlockButtonClick();
			}
		}

		public void OnCancelButtonClick()
		{
			if (onCancelButtonClick != null)
            {
				onCancelButtonClick();
			}
		}

		/// <summary>
		/// The confirm in the insufficient-keys case raises onConfirmButtonClick.
		/// </summary>
		public void OnConfirmInsufficientKeysWindow()
		{
			if (onConfirmButtonClick != null)
            {
				onConfirmButtonClick();
			}
		}
	}
}
