/*
 * One option of a UISlidableButton. It shows its sprite and an optional quantity, animates in and
 * out with optional alpha and position tweens, highlights its border when selected, and runs its
 * own cooldown. A cooldown greys the sprite and drains the cooldown sprite's fill from 1 to 0 in
 * Update. When it ends, the sprite turns white again and IsInCooldown becomes false, which the
 * parent button polls.
 */
using UnityEngine;

namespace Ui
{
	public class UISlidableButtonOption : MonoBehaviour 
	{
        #region SERIALIZE_VARIABLES
        [Header("Basic")]
        [SerializeField]
        private UISprite sprite;
        [SerializeField]
        private UISprite borderSprite;
        [SerializeField]
        private UISprite cooldownSprite;
        [Header("Specific for Items")]
        [SerializeField]
        private UISprite backgroundSprite;
        [SerializeField]
        private UILabel quantityLabel;
		#endregion


        private bool isOn;
        public bool IsOn
        {
            get { return isOn; }
        }

        private UIWidget widget;
        private TweenAlpha tweenAlpha;
        private TweenPosition tweenPosition;
        private Color unselectedColor;

        private bool isInCooldown;
        public bool IsInCooldown
        {
            get { return isInCooldown; }
        }
        private float cooldownTimer;
        private float cooldownTargetTime;

		void Awake() 
		{		
            isInCooldown = false;
            // Starts with no cooldown fill, fully transparent and at its parent's origin.
            cooldownSprite.fillAmount = 0;
            widget = GetComponent<UIWidget>();
            widget.alpha = 0;
            transform.localPosition = Vector3.zero;
            tweenAlpha = GetComponent<TweenAlpha>();
            tweenPosition = GetComponent<TweenPosition>();
            // Whatever border color is set in the scene becomes the resting color that UnSelect
            // restores.
            unselectedColor = borderSprite.color;
		}

        public void Setup(UIAtlas atlas, string spriteName, int quantity)
        {
            if(atlas != null)
            {
                sprite.atlas = atlas;
            }
            sprite.spriteName = spriteName;

            if (quantityLabel != null)
            {
                // The label shows only for a positive quantity, but its text is updated even when
                // hidden. quantity + string.Empty turns the number into its text.
                quantityLabel.gameObject.SetActive(quantity > 0);
                quantityLabel.text = quantity + string.Empty;
            }
        }

        public void TurnOn()
        {
            isOn = true;
            sprite.gameObject.SetActive(true);
            borderSprite.gameObject.SetActive(true);
            cooldownSprite.gameObject.SetActive(true);
            if (backgroundSprite != null)
            {
                backgroundSprite.gameObject.SetActive(true);
            }
        }

        public void TurnOff()
        {
            isOn = false;
            sprite.gameObject.SetActive(false);
            borderSprite.gameObject.SetActive(false);
            cooldownSprite.gameObject.SetActive(false);
            if (backgroundSprite != null)
            {
                backgroundSprite.gameObject.SetActive(false);
            }

            // TurnOn does not show the quantity label again. Only Setup with a positive quantity
            // does.
            if (quantityLabel != null)
            {
                quantityLabel.gameObject.SetActive(false);
            }
        }

        public void PlayShow()
        {
            if (tweenAlpha != null)
            {
                tweenAlpha.PlayForward();
            }
            if (tweenPosition != null)
            {
                tweenPosition.PlayForward();
            }
        }

        public void PlayHide()
        {
            if (tweenAlpha != null)
            {
                tweenAlpha.PlayReverse();
            }
            if (tweenPosition != null)
            {
                tweenPosition.PlayReverse();
            }
        }

        /// <summary>
        /// Calling this during a running cooldown resets the timer, so the full length runs again
        /// from now.
        /// </summary>
        public void ApplyCooldown(float cooldownTargetTime)
        {
            this.cooldownTargetTime = cooldownTargetTime;
            isInCooldown = true;
            sprite.color = Color.gray;
            cooldownTimer = 0;
        }

        void Update()
        {
            if(isInCooldown)
            {
                cooldownTimer += Time.deltaTime;
                // The fill falls linearly from 1 toward 0: with a 2-second cooldown it is 0.75
                // after 0.5 seconds. A zero length ends the cooldown on the first Update, since
                // any positive timer exceeds it.
                cooldownSprite.fillAmount = 1 - (cooldownTimer / cooldownTargetTime);
                if(cooldownTimer > cooldownTargetTime)
                {
                    // Ending the cooldown sets the sprite to white whatever color it had before.
                    sprite.color = Color.white;
                    cooldownSprite.fillAmount = 0;
                    isInCooldown = false;
                }
            }
        }

        public void Select()
        {
            borderSprite.color = Color.white;
        }

        public void UnSelect()
        {
            borderSprite.color = unselectedColor;
        }
	}
}
