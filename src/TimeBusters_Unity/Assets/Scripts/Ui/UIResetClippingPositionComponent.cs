/*
 * Calls ResetPosition on the required UIScrollView during Awake, Start or both. The reset happens
 * at once, or after delay seconds through Invoke. If both flags are on, it resets twice.
 */
namespace Ui {
	using UnityEngine;

	[RequireComponent(typeof(UIScrollView))]
	public class UIResetClippingPositionComponent : MonoBehaviour {

		[SerializeField]
		private bool onAwake;
		[SerializeField]
		private bool onStart;

		[SerializeField]
		private float delay;

		private UIScrollView scrollView;

		void Awake () {
			if (onAwake) {
				if (delay > 0) {
					// Invoke looks the method up by name, so renaming InvokeDelayedResetPosition
					// silently stops the delayed reset.
					Invoke("InvokeDelayedResetPosition", delay);
				}
				else {
					GetComponent<UIScrollView>().ResetPosition();
				}
			}
		}

		void Start() {
			if (onStart) {
				if (delay > 0) {
					Invoke("InvokeDelayedResetPosition", delay);
				}
				else {
					GetComponent<UIScrollView>().ResetPosition();
				}
			}
		}

		private void InvokeDelayedResetPosition() {
			GetComponent<UIScrollView>().ResetPosition();
		}
	}
}
