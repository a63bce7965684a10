/*
 * Drives the home menu panel. While it is showing, the island panel takes no input, and its status
 * button follows the panel's hide state. Each press closes any speech panel and plays a click for
 * Button-tagged objects. It then branches on the pressed object's name to open the shop, options,
 * status, library or help, or to swap this panel with the honor panel.
 */
using UnityEngine;
using System;

public class GUIBasePanel : GUIPanel {
	GUIStageSelectorPanel mStageSelectPanel;
	public Action OnDarkCastleClick;
	public GameObject TutorialMessage;
	public GameObject DarkCastle;
	public GameObject StatusButton;

	void Start() {
		base.Start();
		mStageSelectPanel = (GUIStageSelectorPanel)GUIPanelManager.GetPanel("StageSelectPanel");
	}

	public override void Update() {
		base.Update();
		if(mPanelState == GUIPanel.GUIPanelState.STAY_HIDE) {
			if(StatusButton.active) StatusButton.SetActiveRecursively(false);
		}
	}

	public override void OnPreShow() {
		base.OnPreShow();
		GUIPanelManager.GetPanel("IslandPanel").InputActive = false;
	
		// The status button is shown only when the panel is not hidden at this point.
		if(mPanelState == GUIPanel.GUIPanelState.HIDE || mPanelState == GUIPanel.GUIPanelState.STAY_HIDE) {
			StatusButton.SetActiveRecursively(false);
		} else {
			StatusButton.SetActiveRecursively(true);
		}
	}

	public override void OnPostHide() {
		base.OnPostHide();
		GUIPanelManager.GetPanel("IslandPanel").InputActive = true;
		StatusButton.SetActiveRecursively(false);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The empty override makes Escape do nothing on this panel.
	/// </summary>
	public override void OnEscape() {
	}

	public override void OnButtonPressed(Transform iTransform) {
		// In the tutorial any press removes the tutorial message, except at step 10.
		if(GameManager.sInstance.Tutorial && GUITutorialPanel.sInstance.CurrentIndex != 10 && TutorialMessage != null){
			Destroy(TutorialMessage);
		}
		
		if(iTransform.tag == "Button"){
			SoundController.PlaySE(SEClips.CLICK);
		}
		
		//SpeechPanelを表示してるかもしれないから消しとく
		GUIPanelManager.GetPanel("SpeechPanel").Hide();	
		
		switch(iTransform.name) {
			case "DarkCastle":
				// The panels swap only when stage selection is not open; the callback fires either
				// way.
				if(!mStageSelectPanel.gameObject.active) {
					GUIPanelManager.GetPanel("HonorPanel").Toggle();
					Toggle();
				}
				if(OnDarkCastleClick != null){
					OnDarkCastleClick();
				}
				break;
			case "UIShopButton":
				GUIShopPanel panel = (GUIShopPanel)GUIPanelManager.GetPanel("ShopPanel");
				panel.SetPrepare(false);
				panel.IsShowItems = true;
				GUIPanelManager.Show("ShopPanel");
				break;
			case "UIOptionButton":
				GUIPanelManager.Show("OptionPanel");
				break;
			case "UILibraryButton":
				// Library and help panels are loaded from Resources on each press and placed under
				// this panel's parent.
				GameObject library = (GameObject)Instantiate(Resources.Load("LibraryPanel"));
				library.transform.parent = transform.parent;
				GUILibraryPanel GUILibrary = library.GetComponent<GUILibraryPanel>();
				// Show waits until the new panel reports that it has started.
				GUILibrary.OnStarted = () => {
					GUILibrary.Show();
				};
				break;
			case "StatusButton":
				GUIPanelManager.Show("UserStatusPanel");
				break;
			case "UIHelpButton":
				GameObject help = (GameObject)Instantiate(Resources.Load("HelpPanel"));
				help.transform.parent = transform.parent;
				GUILibraryPanel GUIHelp = help.GetComponent<GUILibraryPanel>();
				GUIHelp.OnStarted = () => {
					GUIHelp.Show();
				};
				break;
			case "Back":
				GUIPanelManager.GetPanel("HonorPanel").Toggle();
				Toggle();
				break;
		}
	}
}
