using UnityEngine;

/// <summary>
/// Attached to UIButton - Controls what cutscene will be displayed when it is selected.
/// </summary>
public class UICutsceneButtonComponent : MonoBehaviour {

	/// <summary>
	/// Set per button in the inspector.
	/// </summary>
	public CutsceneManager.CutsceneEnum cutscene;
}
