/*
 * Pause panel that can return to the status screen, retry the stage or open the shop for item
 * purchase, and shows the current stage number.
 */
using UnityEngine;

public class GUIPausePanel : GUIPanel
{
	public exSpriteFont POTION;
	public exSpriteFont MEGA_POTION;
	public exSpriteFont BOMB;
	public exSpriteFont CRISTAL;
	public exSpriteFont CHANGE_COLOR;
	public exSpriteFont CLEAR;
	public GameObject ShopItem;
	public exSpriteFont STAGE;

	//override method
	public override void Start(){
		base.Start();
	}

	void Update (){
		base.Update();
	}

	public override void OnButtonPressed (Transform iTransform)
	{
		string strName = iTransform.name.Replace("Button", string.Empty);
		if( iTransform.name == "OptionBack" ) {
			Toggle ();
		}
		if( iTransform.name == "ButtonTitle" ) {
			GameManager.BackToStatus( this );
		}
		if( iTransform.name == "ButtonRetry" ) {
			GameManager.ResetStage( this );
		}
		if( iTransform.name == "ButtonShop" ) {
			// The pause panel hides itself, then the shop is flagged for items and delivery before
			// opening through the manager so it becomes the current panel.
			Toggle ();
			GUIShopPanel l_ShopPanel = (GUIShopPanel)GUIPanelManager.GetPanel("ShopPanel");
			l_ShopPanel.IsShowItems = true;
			l_ShopPanel.IsDelivery = true;
			GUIPanelManager.Show ("ShopPanel");			
		}
	}
	
	public override void OnPreShow ()
	{
		
		// Stages are zero-based, so CurrentStage 0 shows STAGE1.
		STAGE.text = "STAGE" + (GameManager.CurrentStage + 1);
		
	}
	private void DisplayItemCount(exSpriteFont item, int count)
	{
		if(count > 0)
		{
			item.text = count.ToString();
			// With stock, the label shows the count and a shop marker made earlier is removed.
			if(item.transform.childCount > 0) UnityEngine.Object.Destroy(item.transform.GetChild(0).gameObject);
		}else {
			// With no stock, the label and its parent are hidden and one ButtonShop marker is
			// added, placed 48 units right and 15 down from the parent.
			item.transform.parent.gameObject.active = false;
			item.transform.gameObject.active = false;
			if(item.transform.childCount == 0) {
				GameObject aNewMarker = GameObject.Instantiate (ShopItem) as GameObject;
				aNewMarker.name = "ButtonShop";
				aNewMarker.transform.parent = item.transform;
				aNewMarker.transform.position = item.transform.parent.transform.position + Vector3.right * 48f + Vector3.down * 15f;
			}
		}		
	}
	public override void OnEscape ()
	{
			base.OnEscape ();
			Hide ();
	}
}
