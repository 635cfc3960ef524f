/*
 * Forwards a click to the tutorial window, passing the tutorial id set in the inspector.
 */
using UnityEngine;

namespace Ui
{
	public class UITutorialButton : MonoBehaviour {

		[SerializeField]UITutorialWindow window;
		[SerializeField]TutorialManager.TutorialID tutorialId;

		public void OnTutorialButtonClick()
		{
			window.HelpTutorialButtonClick(tutorialId);
		}
	}
}
