/*
 * Base for shop screens whose buy, sell and repair panels sit inside one horizontally scrolling
 * master view. Subclasses call initialize to reset scroll positions and look up the spring panel,
 * description components, tween and grids from the scene. The scrollTo methods then spring the
 * master view to one panel, and switchVisible plays the shop's alpha tween and toggles the virtual
 * joysticks.
 */
using UnityEngine;

public abstract class ShopAbstractController : MonoBehaviour
{
	//Shop Info
	[SerializeField]
	private ShopItemDescriptionComponent buyItemDescriptionComponent;
	[SerializeField]
	private ShopItemDescriptionComponent sellItemDescriptionComponent;
	[SerializeField]
	protected GameObject buySlotPrefab;
	[SerializeField]
	protected GameObject	buySlotRepairPrefab;
	
	[SerializeField]
	protected UIScrollView masterScrollView;
	[SerializeField]
	protected UIScrollView buyScrollView;
	[SerializeField]
	protected UIScrollView sellScrollView;
	[SerializeField]
	protected UIScrollView repairScrollView;
	[SerializeField]
	private Transform buyScrollTarget;
	[SerializeField]
	private Transform sellScrollTarget;
	[SerializeField]
	private Transform repairScrollTarget;
	
	[SerializeField]
	private GridController buyGrid;
	[SerializeField]
	private GridController sellGrid;
	[SerializeField]
	private GridController	repairGrid;
	
	[SerializeField]
	private SpringPanel springPanel;
	[SerializeField]
	private bool isHide;
	[SerializeField]
	private TweenAlpha tween;
	[SerializeField]
	private float springStrenght = 10f;
	
	
	/// <summary>
	/// Must run before the scroll and visibility methods, which use springPanel, the description
	/// components and tween set here; it replaces any values assigned in the inspector.
	/// </summary>
	protected void initialize(){
		resetScrollViewsPositions();
		
		//Components
		springPanel = masterScrollView.GetComponent<SpringPanel>();
		// Found by child name under the master view, so renaming these children breaks the lookup.
		buyItemDescriptionComponent = masterScrollView.transform.FindChild("ItemToBuyDescription").GetComponent<ShopItemDescriptionComponent>();
		sellItemDescriptionComponent = masterScrollView.transform.FindChild("ItemToSellDescription").GetComponent<ShopItemDescriptionComponent>();
		tween = GetComponent<TweenAlpha>();
		
		buyGrid = buyScrollView.GetComponentInChildren<GridController>();
		sellGrid = sellScrollView.GetComponentInChildren<GridController>();
		repairGrid = repairScrollView.GetComponentInChildren<GridController>();
	}
	
	public virtual void startInteract(){}
	private void resetScrollViewsPositions(){
		masterScrollView.ResetPosition();
		buyScrollView.ResetPosition();
		sellScrollView.ResetPosition();
		repairScrollView.ResetPosition();
	}
	
	public void scrollToBuy(){
		// Target x is the negated local x of the buy description minus half the screen width.
		SpringPanel.Begin(springPanel.gameObject, new Vector3(-buyItemDescriptionComponent.transform.localPosition.x - Screen.width/2, 0, 0), springStrenght);
	}
	
	public void scrollToSell(){
		SpringPanel.Begin(springPanel.gameObject, new Vector3(-sellItemDescriptionComponent.transform.localPosition.x-Screen.width/2, 0, 0), springStrenght);
	}
	
	public void scrollToRepair(){
		// Repair sits at the right end, so the target comes from the right bound: with
		// bounds.max.x 2000 on a 1280-wide screen, x is -(2000 - 640) = -1360.
		Vector3 repairPosition = new Vector3(-(masterScrollView.bounds.max.x - Screen.width / 2) , 0, 0);
		SpringPanel.Begin(springPanel.gameObject, repairPosition , springStrenght);
	}
	//Getters
	
	public UIScrollView getMasterScrollView(){ return masterScrollView; }
	public GridController getBuyGrid(){ return buyGrid;}
	public GridController getSellGrid(){ return sellGrid;}
	public GridController getRepairGrid() { return repairGrid; }
	
	//On Buy & Sell
	
	public void onBuyItem(){
	}
	
	public void onSellItem(){
	}
	
	public ShopItemDescriptionComponent getBuyItemDescription(){ return buyItemDescriptionComponent; }
	public ShopItemDescriptionComponent getSellItemDescription(){ return sellItemDescriptionComponent; }

	/// <summary>
	/// switchVisible sets isHide to its argument and this line inverts it, so from true the tween
	/// plays forward and leaves false, and the next call plays reverse and leaves true.
	/// </summary>
	public void switchCurrentVisible(){
		switchVisible(isHide);
		isHide = !isHide;
	}
	
	public void switchVisible(bool stateVisible){
		resetScrollViewsPositions();
		
		tween.enabled = true;
		if(stateVisible){
			tween.PlayForward();
			if (InputManager.Instance.VirtualJoysticksOn) InputManager.Instance.TurnVirtualJoysticksOn(false);
		}
		else
		{
			tween.PlayReverse();
			if (InputManager.Instance.VirtualJoysticksOn) InputManager.Instance.TurnVirtualJoysticksOn(true);
		}
		
		isHide = stateVisible;
	}
}
