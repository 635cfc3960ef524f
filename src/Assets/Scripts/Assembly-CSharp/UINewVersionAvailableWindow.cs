/*
 * Shows a notice that a newer version exists. The owner sets the version text and change log, and
 * the OK press is forwarded to OnOutsideOkClicked when a handler is set.
 */
using System;
using UnityEngine;

namespace Ui
{
	public class UINewVersionAvailableWindow : UIBaseWindow
	{
		[SerializeField]
		private UILabel labelBundleVersion;

		[SerializeField]
		private UILabel labelChangeLog;

		public Action OnOutsideOkClicked;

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
			Deactivate();
		}

		public void SetNewBundleVersion(string bundleVersion)
		{
			labelBundleVersion.text = bundleVersion;
		}

		public void SetNewVersionChangeLog(string changeLog)
		{
			labelChangeLog.text = changeLog;
		}

		public void OnOkClicked()
		{
			// OK does not close the window itself; that is left to the handler.
			if (OnOutsideOkClicked != null)
			{
				OnOutsideOkClicked();
			}
		}
	}
}
