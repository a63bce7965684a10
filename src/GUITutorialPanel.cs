/*
 * Runs the tutorial by showing one entry of Steps at a time, chosen by CurrentIndex, and hooks
 * callbacks into the result panel, the puzzle generator and the base panel. The Arrow button only
 * changes the index when it is 0, moving it to 9; index 9 resets the puzzle in tutorial mode and
 * starts its tutorial coroutine. Steps 3 and 5 hide their NextButton until OnPuzzleReplaced sees a
 * horizontal or a square group. After the result panel's ButtonNext or GotoWorld the index becomes
 * 10, and a click on the dark castle moves it to 11.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUITutorialPanel : GUIController {
	
	public GameObject[] Steps;
	
	public int CurrentIndex = 0;
	
	private Transform mTouchStartObject;
	
	/// <summary>
	/// Set in Awake, so it refers to the most recent instance to wake.
	/// </summary>
	public static GUITutorialPanel sInstance;
	
	private void Awake() {
		sInstance = this;
	}
	
	// Use this for initialization
	public void Start () {
		GUIFace.Hide();
		CurrentIndex = 0;
		DisplayStep();
		
		GUIResultPanel _Panel = GUIPanelManager.GetPanel("ResultPanel").GetComponent<GUIResultPanel>();
		// These result-panel hooks stay in place until DisplayStep clears them once the index goes
		// above 9.
		_Panel.OnGUIResultPanelButtonPressed = OnGUIResultPanelButtonPressed;
		_Panel.MessageText.SetText(GameString.GetString("TUTO_013"));
		_Panel.OnResultPanelPreShow = OnResultPanelPreShow;
		
	}
	
	private bool OnResultPanelPreShow(GUIResultPanel iGUIResultPanel, Transform iTransform)
	{
		iGUIResultPanel.MessageText.SetText(GameString.GetString("TUTO_012"));
		iGUIResultPanel.MessageChar.Stop();
		iGUIResultPanel.MessageChar.Play("maouAnim");
		
		return false;
	}
	
	private bool OnGUIResultPanelButtonPressed(GUIResultPanel iGUIResultPanel, Transform iTransform)
	{
		if(iTransform.name == "ButtonNext") {
			iGUIResultPanel.Hide();
			PlayerController.sInstance.PuzzleGenerator.IsTutorial = false;
			GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively(true);
			GUIPanelManager.GetPanel("IslandPanel").Show();
			
			GUIPanelManager.GetPanel("HonorPanel").Hide();
			WallGenerator.sInstance.DeleteWalls();
			SoundController.PlayBGM(BGMClips.STATUS);
			
			PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
			
			// Step 10 waits for a click on the dark castle; DisplayStep also clears the
			// result-panel hooks at this index.
			CurrentIndex = 10;
			GUIBasePanel _GUIBasePanel = GUIPanelManager.GetPanel("BasePanel").GetComponent<GUIBasePanel>();
			// A click on the dark castle starts the delayed message and advances the tutorial to
			// step 11.
			_GUIBasePanel.OnDarkCastleClick = () => {
				StartCoroutine(MessageShow(_GUIBasePanel));
				CurrentIndex = 11;
				DisplayStep();
			};
			
			DisplayStep();
		}
		return GameManager.sInstance.Tutorial;
	}
	
	public IEnumerator MessageShow(GUIBasePanel iGUIBasePanel)
	{
		// Waits half a second before the message and hand are built.
		yield return new WaitForSeconds(.5f);
		
		iGUIBasePanel.TutorialMessage = (GameObject)GameObject.Instantiate(Resources.Load("StepMessage"));
		
		GameObject hand = (GameObject)GameObject.Instantiate(Resources.Load("Hand"));
		hand.transform.parent = iGUIBasePanel.TutorialMessage.transform;
		
		iGUIBasePanel.TutorialMessage.transform.parent = iGUIBasePanel.transform;
		iGUIBasePanel.TutorialMessage.transform.position = new Vector3(0,350,-100);
		
		hand.transform.GetChild(0).animation.Play("AnimateArrowClick");
		hand.transform.position = new Vector3(60, 200, 0);
		hand.transform.localRotation = Quaternion.AngleAxis(45, Vector3.forward);
		
		iGUIBasePanel.TutorialMessage.GetComponentInChildren<exSpriteFont>().text = GameString.GetString ("TUTO_19");
	}
	
	public IEnumerator GotoWorld()
	{
		// Waits three seconds before leaving the puzzle for the world map.
		yield return new WaitForSeconds(3f);
		GUIFace.HideClear();
		PlayerController.sInstance.PuzzleGenerator.IsTutorial = false;
		GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively(true);
		GUIPanelManager.GetPanel("IslandPanel").Show();
		
		GUIPanelManager.GetPanel("HonorPanel").Hide();
		WallGenerator.sInstance.DeleteWalls();
		SoundController.PlayBGM(BGMClips.STATUS);
		
		PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
		
		// The tint starts only if the castle is not already animating, so a running animation is
		// not restarted.
		if(!GUIPanelManager.GetPanel("BasePanel").GetComponent<GUIBasePanel>().DarkCastle.animation.isPlaying) {
			GUIPanelManager.GetPanel("BasePanel").GetComponent<GUIBasePanel>().DarkCastle.animation.Play("TintAnim");
		}
		
		CurrentIndex = 10;
		GUIBasePanel _GUIBasePanel = GUIPanelManager.GetPanel("BasePanel").GetComponent<GUIBasePanel>();
		
		_GUIBasePanel.OnDarkCastleClick = () => {
			StartCoroutine(MessageShow(_GUIBasePanel));
			_GUIBasePanel.DarkCastle.animation.Stop();
			_GUIBasePanel.DarkCastle.renderer.material.SetColor("_Color", Color.gray);
			CurrentIndex = 11;
			GUIPanelManager.GetPanel("IslandPanel").GetComponent<GUIIslandPanel>().Forest.animation.Play("TintAnim");
			DisplayStep();
			// Removes its own callback so the castle reacts to one click only.
			_GUIBasePanel.OnDarkCastleClick = null;
		};
		
		DisplayStep();
	}
	
	public override void OnButtonPressed(Transform iTransform)
	{
		if(iTransform.transform.name == "Arrow"){
			
			if(CurrentIndex == 0){
				CurrentIndex = 9;
			}
			
			DisplayStep();
			
		}
		
		
	}
	
	private void DisplayStep(){
		
		
		// Nothing is shown or hooked while the tutorial flag is off.
		if(GameManager.sInstance.Tutorial){
			foreach(GameObject go in Steps){
				if(go != null){
					go.SetActiveRecursively(false);
				}
			}
			
			// Every step is hidden first, then the one at CurrentIndex is shown; below 9 these are
			// the instruction steps.
			if(CurrentIndex < 9) {
				Steps[CurrentIndex].gameObject.SetActiveRecursively(true);
				
				switch(CurrentIndex) {
				// Steps 3 and 5 need a puzzle move: NextButton stays hidden and OnReplaced is
				// hooked so that OnPuzzleReplaced can reveal it.
				case 3:
				case 5:
					for(int i = 0; i < Steps[CurrentIndex].transform.childCount; i++) {
						if(Steps[CurrentIndex].transform.GetChild(i).name == "NextButton") {
							Steps[CurrentIndex].transform.GetChild(i).gameObject.SetActiveRecursively(false);
						}
					}
					
					PlayerController.sInstance.PuzzleGenerator.OnReplaced = OnPuzzleReplaced;
					break;
				default:
					// Other steps unhook OnReplaced so that puzzle moves no longer reach
					// OnPuzzleReplaced.
					PlayerController.sInstance.PuzzleGenerator.OnReplaced = null;
					break;
				}
				
				
			}
			else if(CurrentIndex == 9)
			{
				GUIFace.sInstance.startUI.SetActiveRecursively(true);
				PlayerController.sInstance.PuzzleGenerator.IsTutorial = true;
				PlayerController.sInstance.PuzzleGenerator.Reset();
				
				// Turns off the collider of every placed object that is not null, so those objects
				// take no clicks during the tutorial puzzle.
				for(int _Index = 0; _Index < PlayerController.sInstance.PuzzleGenerator.PlaceObjects.Length; _Index++) {
					if(PlayerController.sInstance.PuzzleGenerator.PlaceObjects[_Index] != null) {
						PlayerController.sInstance.PuzzleGenerator.PlaceObjects[_Index].collider.enabled = false;
					}
				}
				
				StartCoroutine(PlayerController.sInstance.PuzzleGenerator.StartTutorial());
				
			}
			
			else if(CurrentIndex > 9 && CurrentIndex < Steps.Length)
			{
				GUIResultPanel _Panel =GUIPanelManager.GetPanel("ResultPanel").GetComponent<GUIResultPanel>();
				_Panel.OnGUIResultPanelButtonPressed = null;
				_Panel.OnResultPanelPreShow = null;
				Steps[CurrentIndex].gameObject.SetActiveRecursively(true);
			}
		}
	}
	
	public void OnPuzzleReplaced() {
		List<List<PuzzleItem>> _list = new List<List<PuzzleItem>>();
		PlayerController.sInstance.PuzzleGenerator.DetectContinuous(_list);
		
		foreach(List<PuzzleItem> _group in _list) {
			// && binds tighter than ||, so this reads as (step 3 and a horizontal group) or (step
			// 5 and a square group).
			if(CurrentIndex == 3 && PlayerController.sInstance.PuzzleGenerator.IsHorizontalArray(_group) ||
				CurrentIndex == 5 && PlayerController.sInstance.PuzzleGenerator.IsSquareArray(_group)) {
				for(int i = 0; i < Steps[CurrentIndex].transform.childCount; i++) {
					if(Steps[CurrentIndex].transform.GetChild(i).name == "NextButton") {
						Steps[CurrentIndex].transform.GetChild(i).gameObject.SetActiveRecursively(true);
					}
				}
			}
		}

	}
}
