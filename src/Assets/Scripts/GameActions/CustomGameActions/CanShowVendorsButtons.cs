/*
 * On activation, it pushes the vendor-button visibility flags to HudManager and completes. Unlike
 * the other actions here, it subscribes in Awake, so the handler is attached before any Start
 * runs.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CanShowVendorsButtons")]
public class CanShowVendorsButtonsGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canShowVendorsButtons;
    /// <summary>
    /// Each individual button defaults to visible, while canShowVendorsButtons defaults to false.
    /// </summary>
    [SerializeField]
    private bool canShowSmithButton = true;
    [SerializeField]
    private bool canShowMerchantButton = true;
    [SerializeField]
    private bool canShowCookButton = true;
    [SerializeField]
    private bool canShowPriestButton = true;
    [SerializeField]
    private bool canShowWorldMapButton = true;
    [SerializeField]
    private bool canShowIAPVendorMapButton = true;

    private GameAction gameAction;
    private void Awake()
    {
        gameAction = GetComponent<GameAction>();

        gameAction.OnActivate += ObjectOnActivated;
    }

    private void Start()
    {
        
    }

    private void ObjectOnActivated(GameAction obj)
    {
        HudManager.Instance.CanShowVendorsButtons = canShowVendorsButtons;
        HudManager.Instance.CanShowSmithButton = canShowSmithButton;
        HudManager.Instance.CanShowMerchantButton = canShowMerchantButton;
        HudManager.Instance.CanShowCookButton = canShowCookButton;
        HudManager.Instance.CanShowPriestButton = canShowPriestButton;
        HudManager.Instance.CanShowWorldMapButton = canShowWorldMapButton;
        HudManager.Instance.CanShowIAPVendorButton = canShowIAPVendorMapButton;
        gameAction.Done();
    }
}
