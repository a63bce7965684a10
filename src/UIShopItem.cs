/*
 * Shows a shop item's owned count and its next price, which rises by PriceDelta for each unit
 * already owned.
 */
using UnityEngine;

public class UIShopItem : MonoBehaviour
{
	public ItemType ShopItemType;
	public exSpriteFont labelPrice;
	public exSpriteFont labelCount;
	public bool IsDelivery = false;

	public UIShopItem()
	{
	}

	void Start ()
	{
		UpdateStatus();
	}

	public void UpdateStatus()
	{
		ShopItem item = ShopItems.GetItem( ShopItemType );
		int count = PlayerController.sInstance.ItemCount[(int)ShopItemType];
		// Example: Price 100, PriceDelta 50 and count 2 give 200.
		int price = item.Price + item.PriceDelta * count;

		if( labelCount != null ) {
			labelCount.text = count + "";
		}
		if( labelPrice != null ) {
			// Delivery items show the price at Limit units instead; at or past Limit the price
			// shows a dash.
			if( count < item.Limit) {
				if( IsDelivery ) {
					labelPrice.text = (item.Price + item.PriceDelta * item.Limit) + "";
				}else {
					labelPrice.text = price + "";
				}
			}else {
				labelPrice.text = "-";
			}
		}
	}
}
