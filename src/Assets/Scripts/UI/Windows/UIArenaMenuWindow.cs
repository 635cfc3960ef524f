/*
 * Arena mode menu whose Survival, Duel and Ultimate buttons forward to matching delegates.
 * Initialize and Close disable interaction, zero the panel alpha and deactivate the window, and
 * Show undoes this in reverse order. Each click handler fires only when InteractionEnabled is set
 * and a delegate is assigned, so clicks that arrive while the window is closed, or while nothing
 * is subscribed, are ignored.
 */
using UnityEngine;
using System;

namespace Ui
{
    public class UIArenaMenuWindow : UIBaseWindow
    {
        public Action OnOutsideButtonSurvivalClick;
        public Action OnOutsideButtonDuelClick;
        public Action OnOutsideButtonUltimateClick;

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

        public void ButtonSurvivalOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonSurvivalClick != null)
            {
                OnOutsideButtonSurvivalClick();
            }
        }

        public void ButtonDuelOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonDuelClick != null)
            {
                OnOutsideButtonDuelClick();
            }
        }

        public void ButtonUltimateOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonUltimateClick != null)
            {
                OnOutsideButtonUltimateClick();
            }
        }
    }
}
