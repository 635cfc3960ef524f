/*
 * Routes named on-screen button events to the player's controller. The controller instance is read
 * once in Start, so events must arrive after Start. Button-down events are ignored while the
 * character is dead, and both attack buttons trigger the same random-direction attack.
 */
using UnityEngine;

public class ActionButtonListener : CoreBehaviour
{
    private PlayerController playerController;

    //--------------------------------------------------------------
    void Start()
    {
		playerController = PlayerController.Instance;
	}

	public void On_ButtonDown(string buttonName)
    {
        if (!playerController.GetCharacterComponent().IsDead())
        {
            switch (buttonName)
            {
                case "AttackBButton":
                    playerController.AttackAnimationRandomDirection();
                    break;
                case "AttackButton":
                    playerController.AttackAnimationRandomDirection();
                    break;
                case "JumpButton":
                    break;
                case "BlockButton":
                    playerController.SetDefense(true);
                    break;
                case "SkillButton":
                    Debug.LogWarning("[ActionButtonListener] SkillButton not implemented.", this);
                    break;
            }
        }
    }

    public void On_ButtonPress(string buttonName)
    {
        switch (buttonName)
        {
            default:
                break;
        }
    }

    /// <summary>
    /// Button-up is not gated by death, so releasing Block always turns defense off, even if the
    /// character died while blocking.
    /// </summary>
    public void On_ButtonUp(string buttonName)
    {
        switch (buttonName)
        {
            case "BlockButton":
                playerController.SetDefense(false);
                break;

            default:
                break;
        }
    }
}
