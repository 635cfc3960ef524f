/*
 * Applies anchor settings stored on this component to the sibling UIRect. It runs once in Awake,
 * Start or OnEnable, as setAnchorsConfig picks. All four anchors target either the UIManager
 * instance or the first UICamera. The context menu copies the rect's current anchor setup into
 * these fields, so a prefab can keep its layout and get its targets bound at runtime.
 */
namespace Ui {
	using UnityEngine;

	[RequireComponent(typeof(UIRect))]
	public class UIPrefabAnchoringComponent : MonoBehaviour {

		private UIRect uiRectComponent;

		[SerializeField]
		private TargetConfigEnum targetsConfig;

		[Header("The component's setup:")]
		[SerializeField]
		private AnchorsConfigOnEnum setAnchorsConfig = AnchorsConfigOnEnum.START;

		[Header("Use the script's context menu: copy uirect's anchor setup.")]
		[SerializeField]
		private UIRect.AnchorUpdate updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		[SerializeField]
		private UIRect.AnchorPoint leftAnchor = new UIRect.AnchorPoint();
		[SerializeField]
		private UIRect.AnchorPoint rightAnchor = new UIRect.AnchorPoint(1f);
		[SerializeField]
		private UIRect.AnchorPoint bottomAnchor = new UIRect.AnchorPoint();
		[SerializeField]
		private UIRect.AnchorPoint topAnchor = new UIRect.AnchorPoint(1f);
	
		private enum AnchorsConfigOnEnum {
			AWAKE,
			START,
			ON_ENABLE
		}

		private enum TargetConfigEnum {
			UIROOT,
			UICAMERA
		}

		void Awake () {
			uiRectComponent = GetComponent<UIRect>();
			// Awake caches the UIRect before SetupAnchors runs; Unity calls OnEnable after Awake,
			// so the ON_ENABLE path also finds it set.
			if (setAnchorsConfig == AnchorsConfigOnEnum.AWAKE) {
				SetupAnchors();
			}
		}

		void Start() {
			if (setAnchorsConfig == AnchorsConfigOnEnum.START) {
				SetupAnchors();
			}
		}

		/// <summary>
		/// With ON_ENABLE the anchors are reapplied on every enable, not just once.
		/// </summary>
		void OnEnable () {
			if (setAnchorsConfig == AnchorsConfigOnEnum.ON_ENABLE) {
				SetupAnchors();
			}
		}

		private void SetupAnchors () {
			uiRectComponent.updateAnchorsType = updateAnchors;

			Transform targetTransform = null;
			switch (targetsConfig) {
				case TargetConfigEnum.UIROOT:
					targetTransform = UIManager.Instance.transform;
				break;

				case TargetConfigEnum.UICAMERA:
					// Needs at least one UICamera in UICamera.list, otherwise the index throws.
					targetTransform = UICamera.list[0].transform;
				break;
			}

			uiRectComponent.leftAnchor = leftAnchor;
			uiRectComponent.rightAnchor = rightAnchor;
			uiRectComponent.bottomAnchor = bottomAnchor;
			uiRectComponent.topAnchor = topAnchor;

			uiRectComponent.leftAnchor.target = targetTransform;
			uiRectComponent.rightAnchor.target = targetTransform;
			uiRectComponent.bottomAnchor.target = targetTransform;
			uiRectComponent.topAnchor.target = targetTransform;

			// ResetAnchors runs before UpdateAnchors so the new targets are in place before the
			// rect is repositioned.
			uiRectComponent.ResetAnchors();
			uiRectComponent.UpdateAnchors();
		}

		[ContextMenu("Copy UIRect's Anchor setup.")]
		private void CopyAnchorSetupFromUIRect () {
			updateAnchors = GetComponent<UIRect>().updateAnchorsType;
			leftAnchor = GetComponent<UIRect>().leftAnchor;
			rightAnchor = GetComponent<UIRect>().rightAnchor;
			bottomAnchor = GetComponent<UIRect>().bottomAnchor;
			topAnchor = GetComponent<UIRect>().topAnchor;
		}

	}
}
