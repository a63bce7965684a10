/*
 * Scene singleton holding the shop data: GetItem returns the first entry of the given ItemType, or
 * null if there is none. WallItems is copied from walls in Start, so it stays null until then.
 */
using UnityEngine;

public class ShopItems : MonoBehaviour
{
    public ShopItem[] items;
    public ShopItem[] walls;

    public static ShopItem[] WallItems;
    public static ShopItems sInstance;

    void Awake()
    {
        sInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        WallItems = sInstance.walls;
    }

    public static ShopItem GetItem(ItemType iItemType)
    {
        foreach (ShopItem Item in sInstance.items)
        {
            if (Item.SlotIndex == iItemType)
            {
                return Item;
            }
        }
        return null;
    }


}
