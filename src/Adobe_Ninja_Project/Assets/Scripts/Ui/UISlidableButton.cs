/*
 * Lets the player pick one of several options by pressing a drag handle and sliding onto an
 * option. Pressing shows all options and tints the big button. While dragging, the option that is
 * the UI camera's hovered object gets selected if it is on and not cooling down. Releasing
 * confirms the selection, starts cooldowns, raises OnOptionConfirmed and hides the options. After
 * a confirmation, Update polls until no option is in cooldown and then raises
 * OnCooldownOverForAllOptions once.
 */
using UnityEngine;
using System;

namespace Ui
{
	public class UISlidableButton : MonoBehaviour 
	{
		#region SERIALIZE_VARIABLES
        [SerializeField]
        private UISociableDragAndDrop dragAndDropInput;
        [SerializeField]
        private UISlidableButtonOption[] options;
        public int OptionsQuantity
        {
            get { return options.Length; }
        }
        [SerializeField]
        private UISprite bigButtonSprite;
        [SerializeField]
        private float cooldownTime;
        [SerializeField]
        private bool forceCooldownToAllOptions;
        private TweenColor bigButtonTweenColor;
        private bool checkCooldownDoneForAllOptions;
		#endregion

        /// <summary>
        /// Index of the highlighted option, or -1 when none is highlighted. UnSelect always resets
        /// it to -1.
        /// </summary>
        private int selectedOptionIndex = -1;

        public Action<int> OnOptionConfirmed;
        public Action OnCooldownOverForAllOptions;

		void Awake() 
		{		
            selectedOptionIndex = -1;
            if(bigButtonSprite != null)
            {
                // Optional. Without a TweenColor on the big sprite, Open and Close only animate
                // the options.
                bigButtonTweenColor = bigButtonSprite.GetComponent<TweenColor>();
            }
            if(dragAndDropInput != null)
            {
                dragAndDropInput.OnOutsidePress += OnDragDropInputPress;
                dragAndDropInput.OnOutsideDragDropMove += OnDragDropMove;
            }
		}

        void OnDestroy()
        {
            if (dragAndDropInput != null)
            {
                dragAndDropInput.OnOutsidePress -= OnDragDropInputPress;
                dragAndDropInput.OnOutsideDragDropMove -= OnDragDropMove;
            }
        }

        void Update()
        {
            if(checkCooldownDoneForAllOptions)
            {
                // Array.TrueForAll returns true for an empty array, so with no options the event
                // fires on the first frame after a confirmation.
                if(Array.TrueForAll(options, element => element.IsInCooldown == false))
                {
                    if(OnCooldownOverForAllOptions != null)
                    {
                        OnCooldownOverForAllOptions();
                    }
                    // Cleared after firing, so the event is raised once per confirmation instead
                    // of every frame.
                    checkCooldownDoneForAllOptions = false;
                }
            }
        }

        public void SetupOption(int optionIndex, string spriteName)
        {
            // A null atlas leaves the option's current atlas in place, and quantity 0 hides its
            // quantity label.
            SetupOption(optionIndex, null, spriteName, 0);
        }

        public void SetupOption(int optionIndex, UIAtlas atlas, string spriteName, int quantity)
        {
            // Option indexes are not range-checked here or in the other per-index methods. An
            // out-of-range index throws IndexOutOfRangeException.
            options[optionIndex].Setup(atlas, spriteName, quantity);
        }

        public void TurnOnOption(int optionIndex)
        {
            options[optionIndex].TurnOn();
        }

        public void TurnOffOption(int optionIndex)
        {
            options[optionIndex].TurnOff();
        }

        public void EnableInput()
        {
            if (dragAndDropInput != null)
            {
                dragAndDropInput.interactable = true;
            }
        }


        public void DisableInput()
        {
            if (dragAndDropInput != null)
            {
                dragAndDropInput.interactable = false;
            }
        }

        public void Open()
        {
            for (int i = 0; i < options.Length; i++)
            {
                options[i].PlayShow();
            }
            if(bigButtonTweenColor != null)
            {
                bigButtonTweenColor.PlayForward();
            }
        }
        
        public void Close()
        {
            for (int i = 0; i < options.Length; i++)
            {
                options[i].PlayHide();
            }
            if (bigButtonTweenColor != null)
            {
                bigButtonTweenColor.PlayReverse();
            }
        }

        public void Select(int index)
        {
            options[index].Select();
            selectedOptionIndex = index;
        }

        public void UnSelect(int index)
        {
            options[index].UnSelect();
            selectedOptionIndex = -1;
        }

        public bool IsOptionInCooldown(int optionIndex)
        {
            return options[optionIndex].IsInCooldown;
        }

        private void OnDragDropInputPress(bool isPressed)
        {
            if(isPressed)
            {
                Open();
            }
            else
            {
                // A release with nothing highlighted just closes the options, with no cooldown and
                // no event.
                if(selectedOptionIndex != -1)
                {
                    if(forceCooldownToAllOptions)
                    {
                        // The same cooldown length goes to every option, including options that
                        // are turned off.
                        Array.ForEach(options, element => { element.ApplyCooldown(cooldownTime); });
                    }
                    else
                    {
                        options[selectedOptionIndex].ApplyCooldown(cooldownTime);
                    }

                    if(OnOptionConfirmed != null)
                    {
                        // Raised before UnSelect, so handlers still see selectedOptionIndex set to
                        // the confirmed option.
                        OnOptionConfirmed(selectedOptionIndex);
                    }
                    UnSelect(selectedOptionIndex);
                    checkCooldownDoneForAllOptions = true;
                }
                Close();
            }
        }

        private void OnDragDropMove(Vector2 delta)
        {
            // The first option in array order that is on, not cooling down and hovered wins. Later
            // matches are ignored.
            int allreadySelectedOption = -1;
            for (int i = 0; i < options.Length; i++)
            {
                if(    options[i].IsOn 
                    && IsOptionInCooldown(i) == false 
                    && UICamera.hoveredObject == options[i].gameObject)
                {
                    allreadySelectedOption = i;
                    break;
                }
            }
            // When the pick moves to a different option, the old one is unhighlighted first so its
            // border returns to the resting color.
            if(allreadySelectedOption != -1 && allreadySelectedOption != selectedOptionIndex)
            {
                if(selectedOptionIndex != -1)
                {
                    UnSelect(selectedOptionIndex);
                }
                Select(allreadySelectedOption);
            }

            // Dragging off every eligible option drops the highlight, so releasing there confirms
            // nothing.
            if(allreadySelectedOption == -1 && selectedOptionIndex != -1)
            {
                UnSelect(selectedOptionIndex);
            }
        }
	}
}
