/*
 * Forwards a click on this shop slot to the UIShopUpgradeWindow on its parent, passing the
 * inspector-set slot index.
 */
using UnityEngine;
using Ui;
public class UIShopUpgradeItem : MonoBehaviour
{
	[SerializeField]
	private int itemIndex;

	private UIShopUpgradeWindow uiWindowReference;
	void Awake ()
	{
		uiWindowReference = transform.parent.GetComponent<UIShopUpgradeWindow>();
	}
	
	public void OnItemClick ()
	{
		uiWindowReference.OnItemClick(itemIndex);
	}
}
