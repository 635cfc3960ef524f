/*
 * Marks a scene object that an interactor walks up to and then uses. SmartObjectsInteractor claims
 * it with SetInteractor, polls IsApproachingRuleSatisfied, and then calls PlayInteraction, which
 * raises OnPlayInteraction for components such as Shopkeeper. Those components later call
 * FreeInteraction and EndInteraction, which clear the interactor and can disable the object. An
 * optional HUD icon follows iconPivot and is shown only during gameplay, near the player, while
 * the object can be interacted with.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SmartObjects
{
    public class SmartObject : MonoBehaviour
    {
        [Tooltip("The approaching transform is what the interactor will use to approach before try to interact with this smart object.")]
        [SerializeField]
        private Transform approachingTransform;

		[SerializeField]
		private TapReceiver tapReceiver;

        [SerializeField]
        [Tooltip("Indicates if the interactor need to match rotation with this smart object before interact.")]
        private bool needOrientationOnApproaching;

        /// <summary>
        /// While an interactor is set, Update moves the approach transform onto the interactor's
        /// side of the object, at its original distance, facing the object.
        /// </summary>
        [SerializeField]
        private bool orientateApproachTransfTowardsInteractor;

		/// <summary>
		/// Measured in degrees against Vector3.Angle between the interactor's forward and the
		/// approach transform's forward.
		/// </summary>
		[Range(0.1f, 360f)]
		[SerializeField]
		[Tooltip("This field is used when testing if the approach rule is satisfied. 0.1 means that the interactor needs to match exactly the approachingTransform angle.")]
		private float directionAngleThreshold;
		
		/// <summary>
		/// Compared with a squared distance, so a value of 4 requires the interactor to be within 2
		/// units of the approach point.
		/// </summary>
		[Range(0.1f, 10f)]
		[SerializeField]
		[Tooltip("This field is used when testing if the approach rule is satisfied. 0.1 means that the interactor needs to match exactly the approachingTransform position.")]
		private float sqrDistanceThreshold;

		[Tooltip("This field is used to specify for the camera when looking at the interaction how much offset up it must be done when looking at this smart object.")]
		[SerializeField]
		private float cameraLookAtHeightOffset = 1.3f;

		[Header("Extra")]

		[SerializeField]
		private bool disableAfterOneInteraction;

		[Header("InteractionIcon")]
		
		[SerializeField] 
		private bool useInteractionIcon;
		
		[SerializeField] 
		private string spriteName;
		
		[SerializeField] 
		private Transform iconPivot;
		
		/// <summary>
		/// Given in world units and squared once in Awake, so 12 becomes 144 for the per-frame
		/// comparison.
		/// </summary>
		[SerializeField] 
		private int distanceToAllowIconShow = 12;

		public bool UseInteractionIcon => useInteractionIcon;

		public System.Action OnPlayInteraction;

        public System.Action OnFreeInteraction;

        public System.Action OnEndInteraction;

        public System.Action OnInteractorSet;

        public System.Action OnInteractorCleaned;

        /// <summary>
        /// An extra condition that is ANDed into IsInteractionEnabled. When it is null, only the
        /// active and enabled state counts.
        /// </summary>
        public System.Func<bool> IsInteractionEnabledTest;

        private SmartObjectsInteractor interactor;

        private bool isInteracting;

        /// <summary>
        /// Set to false when an interaction starts and to true by FreeInteraction, and otherwise
        /// only reported through IsInteractionFree.
        /// </summary>
        private bool isInteractionFree;

        private UISmartObjectIcon uiSmartObjectIcon;
        
        private bool reachedSqrDistanceToShowIcon;

        /// <summary>
        /// Captured in Awake from the editor layout and used as the radius when Update repositions
        /// the approach transform.
        /// </summary>
        private float distFromApproachTransform;

        private PlayerController playerController;

        private int sqrDistanceToAllowIconShow;

        private void Awake()
        {
            // Falls back to the object's own transform, which gives a distance of 0 on the next
            // line.
            approachingTransform = approachingTransform ?? transform;
			tapReceiver = tapReceiver ?? GetComponentInChildren<TapReceiver>();

            distFromApproachTransform = Vector3.Distance(transform.position, approachingTransform.position);

            if (useInteractionIcon)
            {
                uiSmartObjectIcon = HudManager.Instance.CreateUiSmartObjectIcon();
                SetInteractionIconSprite(spriteName);
                uiSmartObjectIcon.SetTargetToFollow(iconPivot);
                uiSmartObjectIcon.ChangeToNormal();
                uiSmartObjectIcon.Hide();
                sqrDistanceToAllowIconShow = distanceToAllowIconShow * distanceToAllowIconShow;
            }
        }

        private void Start()
        {
            playerController = PlayerController.Instance;
        }

        private void Update()
        {
            if (interactor != null && orientateApproachTransfTowardsInteractor)
            {
                Vector3 direction = interactor.transform.position - transform.position;
                // The y component is zeroed so the approach point stays at the object's height and
                // the interactor is only asked to turn horizontally.
                direction.y = 0;
                direction.Normalize();

                approachingTransform.position = transform.position + (direction * distFromApproachTransform);
                approachingTransform.forward = -direction;
            }

            if (useInteractionIcon)
            {
                // Compares squared distances to avoid a square root every frame.
                reachedSqrDistanceToShowIcon = Vector3.SqrMagnitude(transform.position - playerController.transform.position) < sqrDistanceToAllowIconShow;
                RefreshInteractionIcon();
            }
        }
        
        /// <summary>
        /// Refreshes the icon once more so that it hides when the component becomes disabled.
        /// </summary>
        private void OnDisable()
        {
            if (uiSmartObjectIcon != null)
            {
                RefreshInteractionIcon();
            }
        }

        private void OnDestroy()
        {
            if (uiSmartObjectIcon != null)
            {
                Destroy(uiSmartObjectIcon);
            }
        }

        public void SetInteractor(SmartObjectsInteractor interactor)
        {
            this.interactor = interactor;

            if (OnInteractorSet != null)
                OnInteractorSet();
            
            if(useInteractionIcon)
                uiSmartObjectIcon.ChangeToActive();
        }

        /// <summary>
        /// Clears the interactor only when the caller is the interactor currently set, so an
        /// earlier interactor cannot release a later one's claim.
        /// </summary>
        public void CleanInteractor(SmartObjectsInteractor interactorReference)
        {
            if (interactor == interactorReference)
            {
                interactor = null;

                if (OnInteractorCleaned != null)
                    OnInteractorCleaned();
                
                if(useInteractionIcon)
                    uiSmartObjectIcon.ChangeToNormal();
            }
        }

        public SmartObjectsInteractor GetInteractor()
        {
            return interactor;
        }

        public Transform GetApproachTransform()
        {
            return approachingTransform;
        }

        /// <summary>
        /// Both tests must pass: the squared distance to the approach point must be below
        /// sqrDistanceThreshold, and the facing angle below directionAngleThreshold. For example,
        /// with thresholds 1 and 10, an interactor 0.8 units away and turned 15 degrees still
        /// fails.
        /// </summary>
        public bool IsApproachingRuleSatisfied()
        {
            bool satisfied = false;

            if (interactor != null)
            {
                float sqrDist = Vector3.SqrMagnitude(interactor.transform.position - approachingTransform.position);
                if (sqrDist < sqrDistanceThreshold)
                {
                    float angleDiff = Vector3.Angle(interactor.transform.forward, approachingTransform.forward);
                    if (angleDiff < directionAngleThreshold)
                    {
                        satisfied = true;
                    }
                }
            }
            return satisfied;
        }

        public bool NeedOrientationOnApproaching()
        {
            return needOrientationOnApproaching;
        }

        public bool IsInteracting()
        {
            return isInteracting;
        }

        public bool IsInteractionFree()
        {
            return isInteractionFree;
        }
       
        /// <summary>
        /// Ignored while an interaction is already running or interaction is disabled. The flags
        /// are set before the event so that handlers already see the running state.
        /// </summary>
        public void PlayInteraction()
        {
            if (IsInteractionEnabled() && !IsInteracting())
            {
                isInteracting = true;
                isInteractionFree = false;
                CameraController.Instance.OnPlayerInteraction();

                if (OnPlayInteraction != null)
                    OnPlayInteraction();
            }
        }

        public void FreeInteraction()
        {
            isInteractionFree = true;

            if (OnFreeInteraction != null)
                OnFreeInteraction();
        }

        /// <summary>
        /// OnEndInteraction is raised before CleanInteractor, so its handlers can still read
        /// GetInteractor.
        /// </summary>
        public void EndInteraction()
        {
            isInteracting = false;

            if(useInteractionIcon)
                uiSmartObjectIcon.ChangeToNormal();

            if (OnEndInteraction != null)
                OnEndInteraction();

            CleanInteractor(interactor);

            if (disableAfterOneInteraction)
            {
                enabled = false;
            }
        }

        public bool IsInteractionEnabled()
        {
            bool enabled = gameObject.activeInHierarchy && this.enabled;

            if (IsInteractionEnabledTest != null)
            {
                enabled &= IsInteractionEnabledTest();
            }

            return enabled;
        }

        public void SetInteractionIconSprite(string spriteName)
        {
            if (useInteractionIcon)
            {
                if (uiSmartObjectIcon != null)
                {
                    uiSmartObjectIcon.SetSprite(spriteName);
                }
                else
                {
                    Debug.LogError("[SmartObject] uiSmartObjectIcon is null when it's needed to be used.", this);
                }
            }
            else
            {
                Debug.LogWarning("[SmartObject] Can't set icon sprite because it's not used on this smart object.", this);
            }
        }

        public Vector3 GetCameraLookAtPoint()
        {
            return transform.position + (Vector3.up * cameraLookAtHeightOffset);
        }

        /// <summary>
        /// While the icon is shown, any failing condition hides it. While hidden, it is shown only
        /// when every condition holds, including the TapReceiver having a SmartObject.
        /// </summary>
        private void RefreshInteractionIcon()
        {
            if (uiSmartObjectIcon.IsShowing)
            {
                if (GameManager.GetGameplayState() != GameManager.GameplayState.GAMEPLAY || !reachedSqrDistanceToShowIcon || IsInteracting() || !IsInteractionEnabled() || !gameObject.activeInHierarchy || !enabled || tapReceiver.SmartObject == null)
                {
                    uiSmartObjectIcon.Hide();
                }
            }
            else if(GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY && reachedSqrDistanceToShowIcon && gameObject.activeInHierarchy && enabled && !IsInteracting() && IsInteractionEnabled() && tapReceiver.SmartObject != null)
            {
                uiSmartObjectIcon.Show();
            }
        }
    }
}
