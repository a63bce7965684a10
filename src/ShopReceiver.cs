/*
 * Applies a finished purchase named by a product id: the bundle-identifier prefix is stripped, and
 * what remains selects ad removal, a crystal or a Waru pack. Each branch updates PlayerController
 * and, when the shop panel is active, refreshes its items and shows the thanks message. Nothing
 * here calls SaveGame.
 */
using System;
using UnityEngine;

public class ShopReceiver : MonoBehaviour
{
    public void buyItem(string itemId)
    {
        string productStr = itemId.Replace(Property.BundleIdentifier + ".", string.Empty);

        if (productStr == "adsremover")
        {
            PlayerController.sInstance.Advertisement = false;
            PlayerController.sInstance.DisableAdvertisement();
            // Records the removal in the REMOVE_AD slot.
            PlayerController.sInstance.ItemCount[(int) ItemType.REMOVE_AD] = 1;

            if (GUIPanelManager.GetPanel("ShopPanel").gameObject.active)
            {
                GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().UpdatePurchaseItems();
                GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().ShowThanks();
            }
        }
        else if (productStr == "cristal")
        {
            PlayerController.sInstance.AddItem(ItemType.CRISTAL, 1);
            // Crystals stop at two, since two already gives the top coefficient of 2; AddItem has
            // already set the coefficient.
            if (PlayerController.sInstance.ItemCount[3] > 2)
            {
                PlayerController.sInstance.ItemCount[3] = 2;
            }

            if (GUIPanelManager.GetPanel("ShopPanel").gameObject.active)
            {
                GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().UpdatePurchaseItems();
                GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().ShowThanks();
            }
        }
        else
        {
            // Ids that match no branch are ignored.
            if (productStr.StartsWith("waru"))
            {
                // The amount is the text left after removing "waru", e.g. "waru500" adds 500;
                // anything non-numeric throws FormatException.
                int warus = int.Parse(productStr.Replace("waru", string.Empty));
                PlayerController.AddWaru(warus);
                if (GUIPanelManager.GetPanel("ShopPanel").gameObject.active)
                {
                    GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().UpdatePurchaseItems();
                    GUIPanelManager.GetPanel("ShopPanel").gameObject.GetComponent<GUIShopPanel>().ShowThanks();
                }
            }

        }
       
    }
}
