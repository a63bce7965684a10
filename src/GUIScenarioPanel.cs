/*
 * Runs the scenario (world) picker. OnPreShow activates only the unlocked scenario buttons and
 * adds a "new" marker where one is due. It also enlarges the current button and sets the target
 * for the player marker. Pressing a ScenarioButtonN selects scenario N-1, refreshes the island
 * panel, clears the new marker, and re-scales the buttons. Update eases PlayerButton toward
 * mTargetPosition every frame.
 */
using System;
using UnityEngine;
using FlickRailDefense;

public class GUIScenarioPanel : GUIPanel {
	//
	// フィールド
	//

	/* 「ワールド」ボタンの一覧 */
	public GameObject[] ScenarioButtons = null;
	public GameObject PlayerButton = null;
	/// <summary>
	/// The destination for PlayerButton: 160 units left of the selected button and one unit toward
	/// the camera, so the marker sits beside it and in front of it.
	/// </summary>
	private Vector3 mTargetPosition;
	public GameObject NewIcon;

	//
	// メソッド
	//
	/* 初期化処理 */
	public override void Start () {
		base.Start ();
	}

	/* 表示する前の処理 */
	public override void OnPreShow ()
	{
		base.OnPreShow();
		
		int i = 0;
		foreach(GameObject bt in ScenarioButtons){
			// Buttons up to and including the index returned by GetAvailableScenario are active;
			// any later ones are hidden.
			if(i <= PlayerController.sInstance.GetAvailableScenario()){
				bt.SetActiveRecursively(true);
				// A button gets a "new" icon while the flag of the scenario before it is still 0.
				// The Find check keeps repeated showings from adding a second icon. Button 0 never
				// gets one.
				if(i > 0 && PlayerController.sInstance.ScenarioFlags[i-1] == 0 && bt.transform.Find("NewIcon") == null)
				{
					GameObject newObj = (GameObject)GameObject.Instantiate(NewIcon);
					newObj.name = "NewIcon";
					newObj.transform.parent = bt.transform;
					newObj.transform.localPosition = new Vector3(-170,0,-10);
				}
				if(i == GameManager.CurrentScenario) {
					mTargetPosition = ScenarioButtons[GameManager.CurrentScenario].transform.localPosition+Vector3.left*160+Vector3.back;
					// The selected scenario's button is drawn at full size and all others at 80
					// percent.
					bt.transform.localScale = Vector3.one*1.0F;
				}else {
					bt.transform.localScale = Vector3.one*0.8F;
				}
			} else {
				bt.SetActiveRecursively(false);
			}
			i++;
		}		
	}
		
	/* ボタンが押された時の処理 */
	public override void OnButtonPressed (Transform iTransform) {
		/* ボタンの基本となるタグな時はボタンの押下時SEを鳴らす */
		
		string sButtonType = iTransform.name.Replace("Button", string.Empty);
		
		if(iTransform.tag == "Button") {
			SoundController.PlaySE (SEClips.CLICK);
		}

		//戻る
		if (iTransform.name == "ScenarioBack") {
			Toggle ();
		}

		//選択
		if (iTransform.name.StartsWith("ButtonScenario")) {
			// Button names are one-based. For example, "ButtonScenario3" gives index 2.
			int index = int.Parse(iTransform.name.Replace ("ButtonScenario", string.Empty)) -1; 
			
			GameManager.CurrentScenario = index;
			
			GUIIslandPanel panel = (GUIIslandPanel)GUIPanelManager.GetPanel("IslandPanel");
			panel.GetComponent<GUIIslandPanel>().Refresh();
			
			// The flag at index-1 belongs to this button, the same pairing OnPreShow uses, so the
			// new icon goes away once the scenario has been chosen.
			if(index > 0 && PlayerController.sInstance.ScenarioFlags[index-1] == 0){
				PlayerController.sInstance.ScenarioFlags[index-1] = 1;
				if(iTransform.Find("NewIcon") != null){
					Destroy(iTransform.Find("NewIcon").gameObject);
				}				
			}
			
			mTargetPosition = ScenarioButtons[GameManager.CurrentScenario].transform.localPosition+Vector3.left*160+Vector3.back;
			
			int i = 0;
			foreach(GameObject bt in ScenarioButtons) {
				if(i == GameManager.CurrentScenario) {
					bt.transform.localScale = Vector3.one*1.0F;
				}else {
					bt.transform.localScale = Vector3.one*0.8F;
				}
				i++;
			}

		}
		
	}
	
	public override void Update ()
	{
		base.Update();
		
		// This is exponential easing: each frame covers a fraction deltaTime*10 of the remaining
		// distance, about one sixth at 60 frames per second. The marker slows as it nears the
		// target and does not overshoot while that fraction stays below 1.
		PlayerButton.transform.localPosition = Vector3.Lerp(PlayerButton.transform.localPosition, mTargetPosition, Time.deltaTime*10);
		
	}

	public override void OnEscape ()
	{
		Toggle ();
	}

}
