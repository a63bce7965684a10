/*
 * Drives the shop with scripted taps and waits, then checks the player's money, item counts and
 * wall levels, and what the shop panel says. Each test seeds an island with Island, opens the shop
 * through OpenShop and reads the panel's text with Said.
 */
using UnityEngine;
using Xunit;

/// <summary>The shop's rules: rising prices, money short, the limit, wall prices, the store's answer.</summary>
public class ShopRuleTests : Play
{
	void OpenShop() { Do("tap DarkCastle", "wait 1", "tap UIShopButton", "wait 1"); }

	static GUIShopPanel Shop { get { return (GUIShopPanel)Panel("ShopPanel"); } }

	/// <summary>
	/// Reads the exSpriteFont text on the speech object's GameObject.
	/// </summary>
	static string Said(SpeechText speech) { return speech.GetComponent<exSpriteFont>().text; }

	[Fact]
	public void APriceRisesWithEachOneHeldAndShortMoneyBuysNothing()
	{
		Island("Waru", 100);
		OpenShop();
		// With 100 Waru, the first buy costs 60 and leaves 40. The next price of 90 is above 40,
		// so the second tap only shows the short-money message.
		Assert.Equal("60", Text("Item_000/Price"));
		Do("tap Item_000", "tap ItemYes");
		Assert.Equal(40, Player.Waru);
		Assert.Equal("90", Text("Item_000/Price"));
		Do("tap Item_000", "tap ItemYes", "wait 2");
		Assert.Equal(Str("SHOP_SHORT_MONEY"), Said(Shop.textMessage));
		Assert.Equal(1, Player.ItemCount[0]);
		Assert.Equal(40, Player.Waru);
	}

	[Fact]
	public void AnItemAtItsLimitIsNotSold()
	{
		// Item 2 already holds 3, so its price shows "-" and tapping it leaves the detail closed
		// and the money unspent.
		Island("Waru", 1000, "Items", "0,0,3,0,0,0");
		OpenShop();
		Assert.Equal("-", Text("Item_002/Price"));
		Do("tap Item_002", "wait 2");
		Assert.Equal(Str("SHOP_FULL"), Said(Shop.textMessage));
		Assert.False(Shop.ItemDetail.active);
		Assert.Equal(1000, Player.Waru);
	}

	[Fact]
	public void AWallUpgradeCostsMoreForEachWallAlreadyAtThatLevelUpToTheMax()
	{
		Island("Waru", 1000);
		OpenShop();
		Do("tap SelectWall", "tap UIWall_1", "wait 2");
		Assert.Equal(string.Format(Str("SHOP_WALL_UPGRADE"), 200), Said(Shop.WallDetailText));
		// Wall 0 to level 1 costs 200, wall 1 to level 1 costs 250, and wall 0 to level 2 costs
		// 500. At level 2, wall 0 then reports the max.
		Do("tap WallYes", "tap UIWall_2", "tap WallYes");
		Assert.Equal(1000 - 200 - 250, Player.Waru);
		Do("tap UIWall_1", "tap WallYes", "tap UIWall_1", "wait 2");
		Assert.Equal(1000 - 200 - 250 - 500, Player.Waru);
		Assert.Equal(new[] { 2, 1, 0 }, new[] { Player.GetWallLevel(0), Player.GetWallLevel(1), Player.GetWallLevel(2) });
		Assert.Equal(Str("SHOP_WALL_MAX"), Said(Shop.WallDetailText));
	}

	[Fact]
	public void TheStoresAnswerCreditsWaruCrystalsUpToTwoAndAdRemoval()
	{
		Island();
		OpenShop();
		GameObject receiver = GameObject.Find("ShopReceiver");
		receiver.SendMessage("buyItem", Property.BundleIdentifier + ".waru1000");
		// Three crystal messages are sent, but the count stops at 2 and the experience coefficient
		// reads 2.
		for (int i = 0; i < 3; i++) receiver.SendMessage("buyItem", Property.BundleIdentifier + ".cristal");
		receiver.SendMessage("buyItem", Property.BundleIdentifier + ".adsremover");
		Do("wait 2");
		Assert.Equal(1000, Player.Waru);
		Assert.Equal("1000", Text("ShopPanel/Waru"));
		Assert.Equal(2, Player.ItemCount[(int)ItemType.CRISTAL]);
		Assert.Equal(2f, Player.ExpCoefficient);
		Assert.Equal(1, Player.ItemCount[(int)ItemType.REMOVE_AD]);
		Assert.Equal(Str("SHOP_ITEM_THANKS"), Said(Shop.textMessage));
	}
}
