/*
 * Debug panel that changes player state from buttons whose names carry a command and its number,
 * and shows waru, level and exp. An on-screen Debug button opens it.
 */
using UnityEngine;

public class GUIDebugPanel : GUIPanel {
	public exSpriteFont Level;
	public exSpriteFont Waru;
	public exSpriteFont Exp;

	public override void Start () {
		base.Start();
	}
	
	/// <summary>
	/// Empty override, so showing skips the base pre-show step.
	/// </summary>
	public override void OnPreShow() {
	}

	public override void OnButtonPressed(Transform iTransform) {
		string name = iTransform.name.Replace("Button", string.Empty);
		
		if(iTransform.tag == "Button"){
			SoundController.PlaySE(SEClips.CLICK);
		}
		
		if(iTransform.name.StartsWith("AddWaru")) {
			// "AddWaru100" adds 100; a suffix that is not an integer makes int.Parse throw.
			int waru = int.Parse(iTransform.name.Replace("AddWaru", string.Empty));
			PlayerController.sInstance.Waru += waru;
		}
		
		if(iTransform.name.StartsWith("AddExp")) {
			int exp = int.Parse(iTransform.name.Replace("AddExp", string.Empty));
			PlayerController.sInstance.Exp += exp;
		}
		
		if(iTransform.name.StartsWith("SetStage")) {
			int stage = int.Parse(iTransform.name.Replace("SetStage", string.Empty));
			 // Stars are reset, then the first N stages get 3 each: "SetStage5" fills indices 0 to
			 // 4 and leaves the rest at 0.
			 PlayerController.sInstance.StageStar = new int[PlayerController.MAX_STAGE_COUNT * PlayerController.MAX_SCENARIO_COUNT];
			for(int i = 0; i < stage; i++) {
				PlayerController.sInstance.StageStar[i] = 3;
			}
			GUIPanelManager.GetPanel("IslandPanel").GetComponent<GUIIslandPanel>().Refresh();
		}
		
		if(iTransform.name == "Win") {
			PlayerController.sInstance.OnVictory();
			Toggle();
		}
		
		if(iTransform.name == "Lose") {
			PlayerController.sInstance.OnGameOver();
			Toggle();
		}
		
		if(iTransform.name == "DebugBack") {
			Toggle();
		}
	}
	
	public override void Update () {
		base.Update();
		// Labels refresh every frame from the player's live values.
		Waru.text = "Waru:" + PlayerController.sInstance.Waru;
		Level.text = "LV:" + PlayerController.sInstance.GetCurrentLevel();
		Exp.text = "Exp:" + PlayerController.sInstance.Exp;
	}

	public override void OnEscape() {
		Toggle();
	}
	
	public void OnGUI() {
		// A fixed 50 by 50 button at (360, 10) in screen space opens the panel.
		if(GUI.Button(new Rect(360f, 10f, 50f, 50f), "Debug")) {
			Show();
		}
	}
}
