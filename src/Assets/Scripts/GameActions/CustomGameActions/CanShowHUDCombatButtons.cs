/*
 * On activation, it applies four visibility flags for the combat HUD's buttons and items to the
 * HudManager singleton, then completes.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/CanShowHUDCombatButtons")]
[RequireComponent(typeof(GameAction))]
public class CanShowHUDCombatButtonsGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canShowChangeWeaponButton;
    [SerializeField]
    private bool canShowExitCombatButton;
    [SerializeField]
    private bool canShowReadyItems;
    [SerializeField]
    private bool canShowReadyKipower;


    private GameAction gameAction;
    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        HudManager.Instance.CanShowChangeWeaponButton = canShowChangeWeaponButton;
        HudManager.Instance.CanShowExitCombatButton = canShowExitCombatButton;
        HudManager.Instance.CanShowReadyItems = canShowReadyItems;
        HudManager.Instance.CanShowReadyKipower = canShowReadyKipower;
        // The refresh runs after all four flags are written, so the combat HUD is rebuilt once
        // with the full new set.
        HudManager.Instance.RefreshCombatHud();
        gameAction.Done();
    }
}
