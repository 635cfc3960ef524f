/*
 * Quantity picker for a shop trade. SetShopQuantitySetup stores the available quantity, the unit
 * price and the buyer's money, labels the button Buy or Sell, and computes the first quantity.
 * UpdateCurrentQuantity maps the slider to a whole quantity, shows the total price, and disables
 * the buy button whenever that total exceeds the buyer's money. The two buttons pass the chosen
 * quantity, or a cancel, to the shop window.
 */
using Ui;
using UnityEngine;

public class UIShopQuantityPopUp : MonoBehaviour
{
    private const int MIN_QUANTITY = 1;
    private const int KOBAN_PRICE = 1000;

    [SerializeField] private UIShopWindow uiShopWindow;
    [SerializeField] private UISlider quantitySlider;
    [SerializeField] private UIButton buyButton;
    [SerializeField] private UILabel buyButtonLabel;
    [SerializeField] private UILabel currentQuantityLabel;
    [SerializeField] private UILabel totalQuantityLabel;
    [SerializeField] private UILabel totalPriceMonLabel;
    [SerializeField] private Color buyButtonStartColor;

    private int currentQuantity;
    private int maxQuantity;
    private int pricePerUnits;
    private int buyerTotalMoney;

    /// <summary>
    /// Maps slider values 0 to 1 onto 1..quantity. Example: quantity 10 gives maxQuantity 9; a
    /// value of 0 gives 1, 0.5 gives floor(5.5) = 5, and 1 gives 10. A total exactly equal to the
    /// buyer's money still leaves the button enabled.
    /// </summary>
    public void UpdateCurrentQuantity()
    {
        currentQuantity = Mathf.FloorToInt(quantitySlider.value * maxQuantity + MIN_QUANTITY);
        currentQuantityLabel.text = currentQuantity.ToString();
        totalPriceMonLabel.text = (currentQuantity * pricePerUnits).ToString();
        if (currentQuantity * pricePerUnits > buyerTotalMoney)
        {
            totalPriceMonLabel.color = Color.red;
            buyButton.isEnabled = false;
            buyButtonLabel.color = buyButton.disabledColor;
        }
        else
        {
            totalPriceMonLabel.color = Color.black;
            buyButton.isEnabled = true;
            buyButtonLabel.color = buyButtonStartColor;
        }
    }

    public void SetShopQuantitySetup(int quantity, int price, int buyerMoney, bool isPlayer)
    {
        if (isPlayer)
        {
            buyButtonLabel.text = "Buy";
        }
        else
        {
            buyButtonLabel.text = "Sell";
        }
        quantitySlider.value = 1 / quantity;
        // Set to one less than quantity because UpdateCurrentQuantity adds MIN_QUANTITY back.
        maxQuantity = quantity - MIN_QUANTITY;
        totalQuantityLabel.text = quantity.ToString();
        pricePerUnits = price;
        buyerTotalMoney = buyerMoney;
        // Runs at once so the labels and the button state match the new setup before the slider is
        // ever moved.
        UpdateCurrentQuantity();
    }

    public void OnBuyButtonClick()
    {
        uiShopWindow.OnQuantityPopUpBuyButtonClicked(currentQuantity);
    }

    public void OnCancelButtonClick()
    {
        uiShopWindow.OnQuantityPopUpCancelClicked();
    }
}
