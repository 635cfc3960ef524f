/*
 * Popup for a blocked level with only a close action. Initialize and Close hide it with
 * interaction off, and Show reveals it. OnCloseButtonClick calls onCloseButtonClick whenever one
 * is assigned, without checking whether interaction is enabled.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UIWorldMapLevelBlockedWindow : UIBaseWindow
	{

		//Actions for ALL WINDOWS
		public Action onCloseButtonClick;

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

		//Public Methods
		public void OnCloseButtonClick()
        {
			if(onCloseButtonClick != null)
            {
				onCloseButtonClick();
			}
		}
	}
}
