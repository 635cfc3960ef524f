/*
 * Shows the configured side tutorial the first time a Player-tagged object enters this trigger;
 * later entries are ignored.
 */
using UnityEngine;

public class TutorialTriggerComponent : MonoBehaviour
{
	[SerializeField]
	private TutorialManager.TutorialID tutorialId;
	private bool firstActive = true;

	public void OnTriggerEnter(Collider outher)
    {
		if(outher.gameObject.tag == "Player" && firstActive)
        {
			TutorialManager.Instance.ShowSideTutorial(tutorialId);
			firstActive = false;
		}
	}
}
