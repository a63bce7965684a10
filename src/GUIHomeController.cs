/*
 * Home screen controller that routes each tapped transform by its name to a panel toggle or
 * action. A flag shadows the base panel's visibility for toggleBasePanel. Choosing a stage hides
 * every home panel, resets the walls and stage controller, and starts the stage music. Wall taps
 * upgrade both the player data and the wall widget.
 */
using UnityEngine;

public class GUIHomeController : GUIController
{
	public GUIPanel BasePanel;
	public GUIPanel PanelUserStatus;
	public GUIPanel StageSelectPanel;
	public GUIPanel IslandPanel;
	public GUIPanel ShopPanel;
	public GUIPanel OptionPanel;
	public exSprite GaugeExp;
	public exSpriteFont LabelWaru;
	public exSpriteFont LabelExp;
	public exSpriteFont LabelLevel;
	public UIWall[] WallList;

	bool mBasePanelVisible = false;
	
	public override void OnButtonPressed (Transform iTransform)
	{
		// Only transforms tagged Button play the click sound; other tappable objects such as the
		// map areas dispatch silently.
		if(iTransform.tag == "Button"){
			SoundController.PlaySE(SEClips.CLICK);
		}			
		switch (iTransform.name) {
		
		case "Forests":
			ForestsOnClick(iTransform);
			break;
		
		case "DarkCastle":
			toggleBasePanel ();
			break;
		
		case "UIStageButton" :
			UIStageButtonOnClick(iTransform);
			break;
		
		case "UIShopButton" :
			ShopPanel.Toggle ();
			break;
		
		case "UIOptionButton" :
			OptionPanel.Toggle();
			break;
		
		case "StageSelectorBack" :
			StageSelectorBackOnClick(iTransform);
			break;

		case "StatusButton" :
			showUserStatus ();
			break;
			
		case "UserStatusBack" :
			PanelUserStatus.Hide ();
			break;
					
		case "UIWall" :
			upgradeWall (iTransform);
			break;
		
		case "SpeechPanel" :
			tapSpeechPanel (iTransform);
			break;
			
		case "OptionBack" :
			OptionPanel.Toggle ();
			break;
		
		case "ShopBack" :
			ShopPanel.Toggle ();
			break;
			
		default :
			break;

		}
	}
	

	/// <summary>
	/// mBasePanelVisible tracks the base panel's visibility here, not the panel's own state, so a
	/// Show or Hide made elsewhere leaves the two out of step.
	/// </summary>
	void toggleBasePanel(){
		if (mBasePanelVisible) {
			BasePanel.Hide ();
			PanelUserStatus.Hide ();
		} else {
			BasePanel.Show ();
		}
		mBasePanelVisible = !mBasePanelVisible;
	}

	void showUserStatus(){
		PanelUserStatus.Show();
	}
	public override void Update ()
	{
		base.Update ();
	}
	void upgradeWall(Transform iTransform){
		// The player data is upgraded first, by the wall's Index, and then the UIWall widget
		// redraws itself; both read the same UIWall component.
		PlayerController.sInstance.UpgradeWall (iTransform.GetComponent<UIWall>().Index);
		iTransform.GetComponent<UIWall>().Upgrade();
	}

	void tapSpeechPanel(Transform iTransform){
		iTransform.GetComponent<GUIPanel>().Hide ();
	}

	void ForestsOnClick(Transform iTransform){
	}

	void UIStageButtonOnClick(Transform iTransform){

		IslandPanel.Hide ();
		StageSelectPanel.Hide ();
		BasePanel.Hide();
		// Cleared here because the base panel is hidden without going through toggleBasePanel,
		// which would otherwise Show it on the next DarkCastle tap when it should Hide.
		mBasePanelVisible = false;
		// Deactivates the whole base panel hierarchy at once instead of waiting for its slide-out
		// to finish.
		BasePanel.gameObject.SetActiveRecursively(false);
		WallGenerator.sInstance.ResetWall ();
		
		SoundController.PlayBGM(BGMClips.BGM01);
		// The stage number comes from the UIStageButton component on the tapped transform.
		PlayerController.sInstance.StageController.Reset(iTransform.GetComponent<UIStageButton>().Stage );
	
	}
	void StageSelectorBackOnClick(Transform iTransform){
		StageSelectPanel.Hide ();
	}

}
