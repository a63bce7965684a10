/*
 * Shows the player's stats, wall levels and item counts, refreshed each time the panel is about to
 * show, and routes to the shop or starts the chosen stage. mIsPrepare is set by SetPrepare before
 * showing and cleared in OnPostHide. It decides whether the start button is visible and is passed
 * on to the shop panel.
 */
using System;
using UnityEngine;

public class GUIUserStatusPanel : GUIPanel {
	
	public exSprite GaugeExp;
	public exSpriteFont LabelWaru;
	public exSpriteFont LabelExp;
	public exSpriteFont LabelLevel;
	public exSpriteFont LabelStr;
	
	public UIWall[] WallList;
	public exSpriteFont[] ItemCountList;
	
	public GameObject StartButton;
	
	private bool mIsPrepare = false;
	
	public override void Start ()
	{
		base.Start();
	}
	
	public override void Update ()
	{
		base.Update();
	}
	
	public void SetPrepare() {
		mIsPrepare = true;
	}
	
	public override void OnPostHide ()
	{
		mIsPrepare = false;
	}
	
	public override void OnPreShow ()
	{
		if(mIsPrepare) {
			StartButton.SetActiveRecursively(true);
		} else {
			StartButton.SetActiveRecursively(false);
		}
		
		// Shown as progress toward the next level, in the form "current/needed".
		LabelExp.text = PlayerController.sInstance.GetCurrentExpToNextLevel().ToString() + "/" + PlayerController.sInstance.GetNextLevelExp().ToString();
		LabelWaru.text = PlayerController.sInstance.Waru.ToString();
		LabelLevel.text = PlayerController.sInstance.GetCurrentLevel().ToString();
		// Strength is shown as 19 plus Level, so level 1 shows 20.
		LabelStr.text = (19 + PlayerController.sInstance.Level).ToString();
		
		Vector2 _GaugeScale = GaugeExp.scale;
		_GaugeScale.x = PlayerController.sInstance.GetCurrentExpToNextLevel() / PlayerController.sInstance.GetNextLevelExp();
		GaugeExp.scale = _GaugeScale;
		
		// Wall entry i shows the player's level for wall i.
		for(int i = 0; i < WallList.Length; i++) {
			WallList[i].SetLevel(PlayerController.sInstance.GetWallLevel(i));
		}
		
		for(int i = 0; i < ItemCountList.Length; i++) {
			// ItemCount needs at least as many entries as ItemCountList.
			ItemCountList[i].text = "x"+ PlayerController.sInstance.ItemCount[i].ToString();
		}
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		string _Name = iTransform.name.Replace("Button", string.Empty);
		
		if(iTransform.name == "UserStatusBack") {
			Toggle();
		}
		
		if(iTransform.name == "ButtonStart")
		{
			GameManager.StartStageIndex(GameManager.CurrentStage);
		}
		
		if(iTransform.name == "ShopItem")
		{
			Hide();
			GUIShopPanel _ShopPanel = (GUIShopPanel)GUIPanelManager.GetPanel("ShopPanel");
			if(mIsPrepare) {
				_ShopPanel.SetPrepare(true);
			}
			_ShopPanel.IsShowItems = true;
			GUIPanelManager.Show("ShopPanel");
		}
		
		if(iTransform.name == "ShopWall")
		{
			Hide();
			GUIShopPanel _ShopPanel = (GUIShopPanel)GUIPanelManager.GetPanel("ShopPanel");
			if(mIsPrepare) {
				_ShopPanel.SetPrepare(true);
			}
			_ShopPanel.IsShowItems = false;
			GUIPanelManager.Show("ShopPanel");
		}
		
	}
	
	public override void OnEscape ()
	{
		base.OnEscape();
		
		Hide();
	}
}
