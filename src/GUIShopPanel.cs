/*
 * Runs the shop, which has an item tab and a wall (safe zone) upgrade tab. OnPreShow picks one of
 * several modes from the public flags IsPresent, IsShowItems and IsDelivery, refreshes prices and
 * wall levels, and shows the money held. Button presses route by transform name to the tab
 * switches, the detail views and the purchases. ShowItemDetail and ShowWallDetail record the
 * selection that BuyItem and UpgradeWall later act on, so a detail view must come before its
 * confirm button. Closing the panel saves the game and resets the prepare and delivery state.
 */
using System;
using UnityEngine;
using FlickRailDefense;

public class GUIShopPanel : GUIPanel {
	/* テキストメッセージ */
	public SpeechText textMessage;
	
	//売り物
	public GameObject ItemsPanel;
	public GameObject WallsPanel;
	
	//タブ
	public exSprite SelectItem;
	public exSprite SelectWall;
	
	//所持ワルマネー
	public exSpriteFont labelWaru;

	//アイテム詳細
	public SpeechText ItemDetailText;
	public exSpriteAnimation ItemImage;
	public GameObject ItemDetail;
	
	//安全地帯詳細
	public GameObject WallDetail;
	public exSpriteAnimation WallImage;
	public GameObject WallDetailWaru;
	public GameObject WallDetailButtonYes, WallDetailButtonNo;
	public SpeechText WallDetailText;
	
	//プレゼント
	public bool IsPresent = false;
	public exSpriteAnimation PresentImage;
	public GameObject PresentDetail;
	public SpeechText textPresent;
	/// <summary>
	/// The pool from which a single gift item is drawn at random when the shop opens with IsPresent
	/// set.
	/// </summary>
	public ItemType[] PresentItems;
	
	//デリバリーイベント
	public bool IsDelivery = false;
	public exSpriteAnimation TenchoImage;
	public GameObject PlayerImage;
	
	//店に行ったフラグ
	public bool IsShowItems = true;
	
	//選択中のアイテム
	private ItemType mSelectedItemId;
	/// <summary>
	/// Set from outside through SetPrepare. When true, leaving the shop reopens the user status
	/// panel in preparation mode; OnPostHide resets it.
	/// </summary>
	private bool mIsPrepare = false;

	public GameObject Price;
	
	//安全地帯
	public UIWall[] Walls;
	public GameObject WallSelected;
	
	/// <summary>
	/// Zero-based index of the wall chosen in ShowWallDetail, read by UpgradeWall.
	/// </summary>
	private int mSelectedWallIndex;
	/// <summary>
	/// The wall's level at the time its detail was shown; UpgradeWall prices level + 1 from it.
	/// </summary>
	private int mSelectedWallLevels;
	
	//ワル恋
	public GameObject GetWaruBlock;
	
	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
		base.Update();
	}

	public void SetPrepare(bool iIsPrepare){
		mIsPrepare = iIsPrepare;
	}
	
	public override void OnPreShow ()
	{
		GetWaruBlock.SetActiveRecursively(false);
		PresentDetail.SetActiveRecursively(false);
		
		UpdateItemPrices();
	
		if(IsPresent) {
			WallDetail.SetActiveRecursively(false);
			ItemDetail.SetActiveRecursively(false);
			PresentDetail.SetActiveRecursively(true);
		
			// Random.Range with integer bounds excludes the upper bound, so any element of
			// PresentItems can be picked. An empty array would throw.
			ItemType item = PresentItems[UnityEngine.Random.Range(0, PresentItems.Length)];
			
			PresentImage.GetComponent<exSpriteAnimation>().Play(string.Format("Item_{0:000}", (int)item));
			
			textPresent.SetText(GameString.GetString("SHOP_PRESENT_001"));
			
			
			ShopItem si = ShopItems.GetItem(item);
			
			PlayerController.sInstance.AddItem(si.SlotIndex, 1);
			
			SoundController.PlaySE(SEClips.PURCHASE);
			
			// Reset straight away so the gift is granted once per setting of the flag, not on
			// every later showing.
			IsPresent = false;
			textMessage.gameObject.active = false;
			ItemsPanel.SetActiveRecursively(true);
			WallsPanel.SetActiveRecursively(false);
			ItemDetail.SetActiveRecursively(false);
			WallDetail.SetActiveRecursively(false);
		}else if(IsShowItems) {
			PresentDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_WELCOME_001"));
			ShowItems();			
		}else {
			PresentDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_WELCOME_002"));

			
			ShowWalls();
		}
		
		if(IsDelivery){
			PlayerImage.active = false;
			TenchoImage.GetComponent<exSpriteAnimation>().Play("shop_deli");
			textMessage.SetText(GameString.GetString("SHOP_WELCOME_003"));
			
			SelectWall.gameObject.SetActiveRecursively(false);
			// Every active shop item is told whether this is a delivery visit, so that it can show
			// the right state.
			foreach(UIShopItem item in this.GetComponentsInChildren<UIShopItem>()){
				item.GetComponent<UIShopItem>().IsDelivery = true;
			}
		}else {
			PlayerImage.active = true;
			TenchoImage.GetComponent<exSpriteAnimation>().Play("shop_title");
			
			foreach(UIShopItem item in this.GetComponentsInChildren<UIShopItem>()){
				item.GetComponent<UIShopItem>().IsDelivery = false;
			}
		}
		
		labelWaru.text = PlayerController.sInstance.Waru.ToString();

		
		UpdateItemPrices();
	
		UIWall[] uiwalls =  this.GetComponentsInChildren<UIWall>();
		
		int cnt = 0;
		foreach(UIWall w in uiwalls) {

			// Child walls are matched to wall indices by their order in GetComponentsInChildren,
			// so the first child shows wall 0's level.
			uiwalls[cnt].SetLevel(PlayerController.sInstance.GetWallLevel(cnt));
						
			cnt++;
		}
	}
	
	/* ウィンドウを閉じた時に呼ばれる */
	public override void OnPostHide()
	{
		mIsPrepare = false;
		PlayerController.sInstance.SaveGame();
		

		if(IsDelivery) {
			GUIFace.SyncItemCount();	
			IsDelivery = false;
		}

		SelectWall.gameObject.SetActiveRecursively(true);
		
		// Paired with OnPostShow, which turns the native shop menu button on.
		Native.SetShopMenuButton(false);
	}
	
	public override void OnPostShow() {
		SoundController.PlaySE (SEClips.SHOP_CAT);
		Native.SetShopMenuButton(true);
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		// Any press first closes an open gift notice and brings back the normal message.
		if(PresentDetail.active){
			textMessage.gameObject.active = true;
			PresentDetail.SetActiveRecursively(false);
			IsPresent = false;
		}
		/* ボタンの基本となるタグな時はボタンの押下時SEを鳴らす */
		if(iTransform.tag == "Button") {
			SoundController.PlaySE (SEClips.CLICK);
		}
		
		//戻る
		if (iTransform.name == "ShopBack") {
			// Saved before toggling, so purchases are kept even if the panel is left without going
			// through OnPostHide.
			PlayerController.sInstance.SaveGame();
			Toggle ();
			if(mIsPrepare) {
				GUIUserStatusPanel us = (GUIUserStatusPanel)GUIPanelManager.GetPanel("UserStatusPanel");
				us.SetPrepare();
				us.Show();
			}
		}
		
		//安全地帯タブ
		if (iTransform.name == "SelectWall")
		{
			ShowWalls();
		}
		
		if (iTransform.name == "BackToShop") {
			GetWaruBlock.SetActiveRecursively(false);
		}

		//アイテムタブ
		if (iTransform.name == "SelectItem")
		{
			ShowItems();
		}

		//アイテムを買う
		if (iTransform.name == "ItemYes") 
		{
			BuyItem();
		}
		
		
	
		//安全地帯を買う
		if (iTransform.name == "WallYes") 
		{
			UpgradeWall();
		}

		//安全地帯をキャンセル
		if (iTransform.name == "WallNo") 
		{
			WallDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_WELCOME_002"));
			
			ShowWalls();
		}

		//アイテムをキャンセル
		if (iTransform.name == "ItemNo") 
		{
			ItemDetail.SetActiveRecursively(false);
			if(IsShowItems) {
				ShowItems();
			}else {
				ShowWalls();
			}
		}
		
		//ワル恋へGO
		if (iTransform.name.StartsWith("WaruGet_")) {
			// Names are one-based. For example, "WaruGet_2" sends purchase ID 1 to the native
			// side.
			int ID = int.Parse(iTransform.name.Replace("WaruGet_",string.Empty))-1;
			Native.RequestPurchase(ID);	
			GetWaruBlock.SetActiveRecursively(false);
		}
		
		
		//アイテムの詳細を開く
		if( iTransform.name.IndexOf("Item_") > -1 ) {
			ShowItemDetail(iTransform);
		}
		
		
		//安全地帯の詳細を開く	
		if( iTransform.name.IndexOf("UIWall_") > -1 ) {
			ShowWallDetail(iTransform);
		}

	}
	
	private void BuyItem() {
		ShopItem item = ShopItems.GetItem(mSelectedItemId);
		// Owned count of the selected item. The price rises by PriceDelta for each copy held: with
		// Price 100, PriceDelta 50 and two owned, it costs 200.
		int i = PlayerController.sInstance.ItemCount[(int)item.SlotIndex];
		
		int price = item.Price + i*item.PriceDelta;
		
		if(IsDelivery) {
			// A delivery always charges the price as if Limit copies were held, whatever is
			// actually owned.
			price  = item.Price + item.PriceDelta*item.Limit;
		}
		
		if(mSelectedItemId == ItemType.WARU_GET) {
			GetWaruBlock.SetActiveRecursively(true);
			return;
		}else if (price <= PlayerController.GetWaru() && i < item.Limit  || Property.AlwaysBuy) {
			
			// These two types go to the native purchase flow and are never paid for in in-game
			// money here.
			if(mSelectedItemId == ItemType.CRISTAL) {
				Native.RequestPurchase(6);
				return;
			}else if(mSelectedItemId == ItemType.REMOVE_AD) {
				Native.RequestPurchase(7);
				return;
			}else {
				PlayerController.sInstance.AddItem(item.SlotIndex, 1);
				PlayerController.sInstance.Waru -= price;
				SoundController.PlaySE (SEClips.PURCHASE);
				UIShopItem[] items = this.GetComponentsInChildren<UIShopItem>();
				// Indexes the child items by the item type's numeric value, so this assumes the
				// children are ordered to match the enum.
				items[(int)mSelectedItemId].UpdateStatus();
			
				//クリスタル
				if(mSelectedItemId == ItemType.CRISTAL) {
					float rate = 1.0F;
	
					if(PlayerController.sInstance.ItemCount[(int)mSelectedItemId] == 0) {
						rate = 1.5F;
					}else if(PlayerController.sInstance.ItemCount[(int)mSelectedItemId] >= 1) {
						rate = 2.0F;
					}
				
					ItemDetailText.SetText(GameString.GetString(string.Format("ITEM_DESC_{0:000}", (int)mSelectedItemId)).Replace("%RATE%", rate.ToString()));
				}
				
				ShowThanks();
			}
		}else if(price > PlayerController.GetWaru() ){
			ItemDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_SHORT_MONEY"));
		}else if(i >= item.Limit){
			ItemDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_FULL"));
		}
		
		labelWaru.text = PlayerController.GetWaru().ToString();
	}

	public void ShowThanks()
	{
		ItemDetail.SetActiveRecursively(false);
		textMessage.SetText(GameString.GetString("SHOP_ITEM_THANKS"));
	}
	
	private void UpdateItemPrices()
	{
		UIShopItem[] items = this.GetComponentsInChildren<UIShopItem>();
		foreach (UIShopItem item in items) {
			item.UpdateStatus ();
		}
	}
	
	public void UpdatePurchaseItems()
	{
		UpdateItemPrices();
		
		SoundController.PlaySE (SEClips.PURCHASE);
		labelWaru.text = PlayerController.GetWaru().ToString();
	}
	
	/* 安全地帯[改良]を購入する処理 */
	private void UpgradeWall() {
		// mSelectedWallLevels comes from the last ShowWallDetail call, so the price is for the
		// level right after the one shown.
		int price = PlayerController.sInstance.GetWallPrice(mSelectedWallLevels+1, mSelectedWallIndex);
		
		if (price > PlayerController.GetWaru())
		{
			WallDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_SHORT_MONEY"));
			return;
		}else {		
			PlayerController.sInstance.Waru -= price;
			
			WallDetail.SetActiveRecursively(false);
			textMessage.SetText(GameString.GetString("SHOP_WALL_THANKS"));
			
			PlayerController.sInstance.UpgradeWall(mSelectedWallIndex);
			UIWall[] walls = this.GetComponentsInChildren<UIWall>();
			walls[mSelectedWallIndex].SetLevel(PlayerController.sInstance.GetWallLevel(mSelectedWallIndex));
			
			labelWaru.text = PlayerController.GetWaru().ToString();
			SoundController.PlaySE (SEClips.PURCHASE);
		}
	}
	
	/* アイテムの詳細を表示する処理 */
	private void ShowItemDetail(Transform iTransform) {
		mSelectedItemId = iTransform.GetComponent<UIShopItem>().ShopItemType;
		
		
		ShopItem item = ShopItems.GetItem(mSelectedItemId);
		int count = PlayerController.sInstance.ItemCount [(int)item.SlotIndex];
		
		// A Limit of 0 or less never counts as full, so such items can always be opened.
		if (count >= item.Limit && item.Limit > 0) {
			//持ち物の上限
			ItemDetail.SetActiveRecursively (false);
			textMessage.SetText (GameString.GetString ("SHOP_FULL"));
		} else {
			textMessage.SetText(" ");
			ItemDetail.SetActiveRecursively (true);
			// The price is hidden for these three types, which are bought through other flows in
			// BuyItem.
			bool isBuyable = !(mSelectedItemId == ItemType.REMOVE_AD ||
							   mSelectedItemId == ItemType.WARU_GET ||
							   mSelectedItemId == ItemType.CRISTAL);
	
			Price.SetActiveRecursively(isBuyable);
			
			if(mSelectedItemId == ItemType.CRISTAL) {
				float rate = 1.0F;
				
				// The rate shown is 1.5 when none are owned and 2.0 from one onward. A negative
				// count would leave it at 1.0. It replaces %RATE% in the description text.
				if(PlayerController.sInstance.ItemCount[(int)mSelectedItemId] == 0) {
					rate = 1.5F;
				}else if(PlayerController.sInstance.ItemCount[(int)mSelectedItemId] >= 1) {
					rate = 2.0F;
				}
			
				ItemDetailText.SetText(GameString.GetString(string.Format("ITEM_DESC_{0:000}", (int)mSelectedItemId)).Replace("%RATE%", rate.ToString()));
				
			}else {
				ItemDetailText.SetText(GameString.GetString(string.Format("ITEM_DESC_{0:000}", (int)mSelectedItemId)));
			}
			
			UIShopItem[] items = this.GetComponentsInChildren<UIShopItem>();
			items[(int)mSelectedItemId].UpdateStatus();

			ItemImage.Play (string.Format ("Item_{0:000}", (int)mSelectedItemId));
		}
	}
	
	private void ShowWallDetail(Transform iTransform)	{
		
		// Wall button names are one-based. For example, "UIWall_2" selects wall index 1.
		mSelectedWallIndex = int.Parse (iTransform.name.Replace ("UIWall_", string.Empty)) - 1;
		mSelectedWallLevels = PlayerController.sInstance.GetWallLevel(mSelectedWallIndex);
		
		textMessage.SetText(" ");
		
		WallSelected.active = true;
		// The highlight moves onto the tapped wall, one unit further along z.
		WallSelected.transform.localPosition = iTransform.localPosition + Vector3.forward;
		
		// The image name uses the next level: current level 0 gives "UIWall_001".
		int level = mSelectedWallLevels + 1;
		
		// A wall that cannot be upgraded gets the max-level message, with its price block and
		// confirm button hidden, so UpgradeWall cannot be reached for it.
		if (!PlayerController.sInstance.IsUpgradable(mSelectedWallIndex)){
			WallDetailWaru.SetActiveRecursively(false);
			WallDetailButtonYes.SetActiveRecursively(false);
			WallDetailText.gameObject.active = true;
			WallDetailText.SetText(GameString.GetString("SHOP_WALL_MAX"));
			WallImage.gameObject.active = true;
			WallImage.Play("UIWall_00" + level);
		}else {
			int price = PlayerController.sInstance.GetWallPrice(mSelectedWallLevels+1, mSelectedWallIndex);
			WallDetail.SetActiveRecursively(true);
			WallDetailButtonYes.SetActiveRecursively(true);
			WallDetailText.SetText(string.Format(GameString.GetString("SHOP_WALL_UPGRADE"), price));
			WallImage.Play ("UIWall_00" + level);
		}
	}
	
	/* アイテムを表示する */
	public void ShowItems() {
		int i = UnityEngine.Random.Range (1, 10);
		
		textMessage.gameObject.active = true;
		textMessage.SetText(GameString.GetString("SHOP_WELCOME_001"));
			
		this.ItemsPanel.SetActiveRecursively(true);
		this.WallsPanel.SetActiveRecursively(false);
			
		this.ItemDetail.SetActiveRecursively(false);
		this.WallDetail.SetActiveRecursively(false);
			
		// The active tab is drawn white at full size and the other grey at 90 percent. ShowWalls
		// does the reverse.
		SelectItem.color = Color.white;
		SelectItem.transform.localScale = new Vector3(1.0F, 1.0F, 1.0F);
		SelectWall.color = new Color(0.8F, 0.8F, 0.8F, 1.0F);
		SelectWall.transform.localScale = new Vector3(0.9F, 0.9F, 1.0F);
	
		WallSelected.active = false;
		
		foreach(UIShopItem item in this.GetComponentsInChildren<UIShopItem>()){
				item.GetComponent<UIShopItem>().IsDelivery = IsDelivery;
		}
	}
	
	/* 安全地帯を表示する */
	public void ShowWalls() {
		int i = UnityEngine.Random.Range (1, 10);
		
		textMessage.gameObject.active = true;
		textMessage.SetText(GameString.GetString("SHOP_WELCOME_002"));
		
		this.ItemsPanel.SetActiveRecursively(false);
		this.WallsPanel.SetActiveRecursively(true);
			
		this.ItemDetail.SetActiveRecursively(false);
		this.WallDetail.SetActiveRecursively(false);
			
		SelectItem.color = new Color(0.8F, 0.8F, 0.8F, 1.0F);
		SelectItem.transform.localScale = new Vector3(0.9F, 0.9F, 1.0F);
		SelectWall.color = Color.white;
		SelectWall.transform.localScale = new Vector3(1.0F, 1.0F, 1.0F);
		
		WallSelected.active = false;
		
		// Each wall refreshes its own display whenever the wall tab opens.
		foreach(UIWall w in Walls){
			w.Refresh();
		}
	}
}
