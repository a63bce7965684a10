/*
 * Builds a grid of stage buttons for the current world and scenario each time Show runs, and
 * destroys them again on hide. Show first removes any buttons and new-stage icon left from the
 * previous showing. It then instantiates up to MaxStage copies of the world group's button prefab,
 * locking or tagging each one from the player's progress and laying them out three per row.
 * OnPreShow turns off input on the island panel and OnPostHide turns it back on, so the two calls
 * must pair. Choosing a stage opens the user status panel in prepare mode, and back or escape
 * returns to the honor panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIStageSelectorPanel : GUIPanel {
	public StageController StageController;
	public exSpriteFont TitleText;
	
	public GameObject BackgroundParent;
	public GameObject Background;
	
	public GameObject ScenarioIcon;
	public exSpriteFont ScenarioIconText;
	
	public GameObject NewIcon;
	public GameObject NewIconPrefab;
	
	public Vector3 NewIconPosition;
	
	public int MaxStage = 15;
	
	public float ButtonDeltaX = 40;
	public float ButtonDeltaY = 32;
	public Vector3 ButtonFirstPosition = new Vector3(-38, 60f, -2);
	
	public List<UIStageButton> StageButtons = new List<UIStageButton>();
	
	/// <summary>
	/// Absolute stage index that gets the new-stage icon; -1 means none. OnPostHide resets it to
	/// -1, so it has to be set again before each Show.
	/// </summary>
	public int NewStageIndex = -1;
	
	public void Show() {
		base.Show();
		
		if(GameManager.sInstance.Tutorial) {
			GameManager.sInstance.DestroyTutorial();
		}
		
		UIStageSelectorGroup _Group = StageController.StageSelectorGroups[GameManager.CurrentWorld];
		
		if(NewIcon != null) {
			Destroy(NewIcon);
		}
		
		foreach(UIStageButton _Button in StageButtons) {
			Destroy(_Button.gameObject);
		}
		
		StageButtons.Clear();
		
		// The group's start index plus one block of MAX_STAGE_COUNT per scenario, so scenario 1 of
		// a world begins MAX_STAGE_COUNT stages after scenario 0.
		int _Start = _Group.StartIndex + PlayerController.MAX_STAGE_COUNT * GameManager.CurrentScenario;
		// _Index is the absolute stage and _Count the position on this page; the loop stops at the
		// end of stageList or after MaxStage buttons, whichever comes first.
		for(int _Index = _Start, _Count = 0; _Index < StageController.stageList.Length && _Count < MaxStage; _Index++, _Count++) {
			
			UIStageButton _NewButton = ((GameObject)GameObject.Instantiate((_Group.StageButton))).GetComponent<UIStageButton>();
			// Instantiate appends "(Clone)" to the name, so the prefab name is copied back;
			// OnButtonPressed matches on that name.
			_NewButton.name = _Group.StageButton.name;
			
			// Only unlocked buttons get the "Button" tag; locked ones go through SetLock instead.
			if(PlayerController.sInstance.IsStageLock(_Index)) {
				_NewButton.SetLock();
			} else {
				_NewButton.tag = "Button";
			}
			
			// The label is the 1-based position on this page, not the absolute stage index.
			_NewButton.GetComponentInChildren<exSpriteFont>().text = Convert.ToString(_Count + 1);

			_NewButton.SetStage(_Index, PlayerController.sInstance.GetStageStar(_Index));
			_NewButton.transform.parent = transform;
			_NewButton.transform.position = transform.position;
			
			// Three columns, row by row; for _Count 4 the column is 1 and the row is 1, giving
			// (-38, 60, -2) + (40, 0, 0) + (0, -32, 0) = (2, 28, -2).
			_NewButton.transform.localPosition = ButtonFirstPosition + Vector3.right * (_Count%3)*(ButtonDeltaX) + Vector3.down * (_Count/3)*(ButtonDeltaY);
			if(_Index == NewStageIndex) {
				NewIcon = (GameObject)GameObject.Instantiate(NewIconPrefab);
				NewIcon.transform.parent = _NewButton.transform;
				NewIcon.transform.localPosition = NewIconPosition;
			}
			
			StageButtons.Add(_NewButton);
		}
		
		// Recursively activates the panel and every child, which includes the buttons just
		// created.
		SetGameObjectActive(transform.gameObject, true);
		
		// Scenario
		if(GameManager.CurrentScenario == 0) {
			ScenarioIcon.SetActiveRecursively(false);
		} else if(GameManager.CurrentScenario == 1) {
			ScenarioIcon.SetActiveRecursively(true);
			ScenarioIcon.GetComponent<exSpriteAnimation>().Play("dai1s");
			ScenarioIconText.text =  GameString.GetString("L_SCENARIO_1");
		}
		
		if(GameManager.CurrentScenario == 2) {
			ScenarioIcon.SetActiveRecursively(true);
			ScenarioIcon.GetComponent<exSpriteAnimation>().Play("dai2s");
			ScenarioIconText.text =  GameString.GetString("L_SCENARIO_2");
		}
	}
	
	public override void OnPostHide() {
		
		foreach(UIStageButton _Button in StageButtons) {
			Destroy(_Button.gameObject);
		}
		GUIPanelManager.GetPanel("IslandPanel").InputActive = true;
		
		StageButtons.Clear();
		NewStageIndex = -1;
	}
	
	public override void OnPreShow() {
		GUIPanelManager.GetPanel("IslandPanel").InputActive = false;
		
		GC.Collect();
		
		// Scenario
		if(GameManager.CurrentScenario == 0) {
			ScenarioIcon.SetActiveRecursively(false);
		} else {
			ScenarioIcon.SetActiveRecursively(true);
			ScenarioIcon.GetComponent<exSpriteAnimation>().Play("dai" + GameManager.CurrentScenario + "s");
			ScenarioIconText.text =  GameString.GetString("L_SCENARIO_" + GameManager.CurrentScenario);
		}
	}
	
	public void SetTitle(string text) {
		TitleText.text = text;
	}
	
	/// <summary>
	/// Depth-first: all children are set before the object itself.
	/// </summary>
	public void SetGameObjectActive(GameObject iGameObject, bool iActive) {
		
		for(int i=0; i< iGameObject.transform.childCount; i++) {
			SetGameObjectActive(iGameObject.transform.GetChild(i).gameObject, iActive);
		}
		iGameObject.gameObject.active = iActive;
	}
	
	private void UIStageButtonOnClick(Transform iTransform) {
		GameManager.CurrentStage = iTransform.GetComponent<UIStageButton>().Stage;
		// SetPrepare must run before Show so that the status panel's OnPreShow makes the start
		// button visible.
		GUIPanelManager.GetPanel("UserStatusPanel").GetComponent<GUIUserStatusPanel>().SetPrepare();
		GUIPanelManager.GetPanel("UserStatusPanel").Show();
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		if(iTransform.name == "StageSelectorBack") {
			GUIPanelManager.GetPanel("HonorPanel").Show();
			Toggle();
		}
		
		// These are the prefab names of the three button styles, which Show keeps by restoring the
		// clone's name.
		if(iTransform.name == "UIStageButtonForest" ||
			iTransform.name == "UIStageButtonCave" ||
			iTransform.name == "UIStageButtonCastle") {
			UIStageButtonOnClick(iTransform);
		}
	}
	
	public override void OnEscape ()
	{
		// Escape is ignored while the user status panel or the shop panel is active.
		if(GUIPanelManager.GetPanel("UserStatusPanel").gameObject.active || GUIPanelManager.GetPanel("ShopPanel").gameObject.active) {
			return;
		}
		GUIPanelManager.GetPanel("HonorPanel").Show();
		Hide();
	}
}
