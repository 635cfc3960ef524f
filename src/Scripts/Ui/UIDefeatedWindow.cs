/*
 * Defeat screen with a countdown, a charm count, a character shown through its own camera, and
 * restart and continue buttons. Show resets the countdown, turns on the character objects and
 * resets both buttons. It also loads the character texture from Resources when none is set. Update
 * counts down while updateOn is true, and Close clears the texture and turns everything off. Each
 * button click stops the countdown and calls the matching outside delegate.
 */
using System;
using UnityEngine;

namespace Ui
{
    public class UIDefeatedWindow : UIBaseWindow
    {
        [Header("References Setup:")]
        [SerializeField]
        private UILabel labelCharm = null;
        [SerializeField]
        private UILabel labelCounter = null;
        [SerializeField]
        private Animator fakeCharacterAnimator = null;
        [SerializeField]
        private GameObject fakeCharacterCamera = null;
        [SerializeField]
        private UIButton buttonRestart = null;
        [SerializeField]
        private UIButton buttonContinue = null;
        [SerializeField]
        private UILabel buttonContinueText = null;
        [SerializeField]
        private UILabel buttonContinueText2 = null;
        [SerializeField]
        private string textureCharacterFilename = null;
        [SerializeField]
        private UITexture characterUITexture = null;

        [Header("Main Setup:")]
        [SerializeField]
        private int counterTarget;

        // Counter
        private float currentTimeCounter;
        /// <summary>
        /// Gates the countdown in Update; cleared when time runs out, on Close and on either button
        /// click.
        /// </summary>
        private bool updateOn = false;

        // To Outside Delegate
        public Action OnOutsideButtonRestartClick;
        public Action OnOutsideButtonContinueClick;

        public override void Initialize()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();
            fakeCharacterAnimator.gameObject.SetActive(false);
            fakeCharacterCamera.SetActive(false);
        }

        public override void Show()
        {
            Activate();
            Panel.alpha = 1f;
            EnableInteraction();

            // The whole-second target becomes the countdown start, so 10 begins the label at "10".
            currentTimeCounter = counterTarget;
            fakeCharacterAnimator.gameObject.SetActive(true);
            fakeCharacterCamera.SetActive(true);

            buttonContinue.isEnabled = true;
            buttonRestart.isEnabled = true;
            buttonContinue.SetState(UIButtonColor.State.Normal, true);
            // Text colours follow the button's normal colour, just as DisableButtonContinue sets
            // them to its disabled colour.
            buttonContinueText.color = buttonContinue.normal;
            buttonContinueText2.color = buttonContinue.normal;
            buttonRestart.SetState(UIButtonColor.State.Normal, true);

            // Close sets the texture to null, so each Show loads "HUD/" plus the filename from
            // Resources again.
            if (characterUITexture.mainTexture == null)
            {
                characterUITexture.mainTexture = Resources.Load("HUD/" + textureCharacterFilename) as Texture;
            }

            updateOn = true;
        }

        public override void Close()
        {
            if (characterUITexture.mainTexture != null)
            {
                characterUITexture.mainTexture = null;
            }

            DisableInteraction();
            fakeCharacterAnimator.gameObject.SetActive(false);
            fakeCharacterCamera.SetActive(false);
            Panel.alpha = 0f;
            updateOn = false;

            Deactivate();
        }

        private void Update()
        {
            if (updateOn)
            {
                // Once the counter reaches zero the else branch runs a single time, because it
                // clears updateOn.
                if (currentTimeCounter > 0)
                {
                    currentTimeCounter -= Time.deltaTime;
                    // Rounding up shows whole seconds remaining; 2.3 s displays "3", and a final
                    // value of −0.01 displays "0".
                    labelCounter.text = Mathf.CeilToInt(currentTimeCounter).ToString();
                }
                else
                {
                    // Timeout sets the same animator flag as restart but calls neither outside
                    // delegate.
                    fakeCharacterAnimator.SetBool("RestartFromBeginning", true);
                    Debug.Log("[UIDefeatedWindow] Do something when the time is over.");
                    updateOn = false;
                }
            }
        }

        public void DisableButtonContinue()
        {
            buttonContinue.SetState(UIButtonColor.State.Disabled, true);
            buttonContinueText.color = buttonContinue.disabledColor;
            buttonContinueText2.color = buttonContinue.disabledColor;
            buttonContinue.isEnabled = false;
        }

        public void SetCharmQuantity(int quantity)
        {
            labelCharm.text = quantity.ToString();
        }

        public void ButtonRestartOnClick()
        {
            // Clicks are ignored while interaction is disabled, as it is after Initialize and
            // Close.
            if (InteractionEnabled)
            {
                fakeCharacterAnimator.SetBool("RestartFromBeginning", true);
                updateOn = false;

                if (OnOutsideButtonRestartClick != null)
                {
                    OnOutsideButtonRestartClick();
                }
            }
        }

        public void ButtonContinueOnClick()
        {
            if (InteractionEnabled)
            {
                // Continue stops the countdown without setting the restart animator flag.
                updateOn = false;

                if (OnOutsideButtonContinueClick != null)
                {
                    OnOutsideButtonContinueClick();
                }
            }
        }
    }
}
