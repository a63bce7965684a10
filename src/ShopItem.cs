/*
 * Serializable price, price step and limit for one shop slot, keyed by item type.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItem
{
    public ItemType SlotIndex;
    public int Price;
    public int PriceDelta;
    public int Limit;
    public bool Purchasable;
}
