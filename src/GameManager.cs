/*
 * Runs the game flow as a singleton that Awake sets up, with static methods that move play between
 * the status screens, a stage, the tutorial and the win or lose results. Starting or restarting a
 * stage hides the menu panels, rebuilds the background and resets the walls, puzzle and enemies
 * through PlayerController. ToVictory and ToGameOver save the game, then start a coroutine that
 * waits before showing the shared result panel with IsWin set. CurrentStage and CurrentWorld carry
 * the player's position between these calls. After an application pause, audio stays muted until a
 * native check allows it to resume.
 */
using System.Collections;
using UnityEngine;


public enum GameState {
	Playing,
	GameOver
}
public class GameManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, and every static method dereferences it, so none of them may run before
	/// this component has woken.
	/// </summary>
	public static GameManager sInstance;
	
	
	/// <summary>
	/// travel var
	/// </summary>
	public static int CurrentStage;
	/// <summary>
	/// Indexes StageController's StageSelectorGroups when StartStageIndex builds the stage
	/// background, so it must be a valid index there.
	/// </summary>
	public static int CurrentWorld;
	public static int CurrentScenario;

	public GameState Status;

	/// <summary>
	/// While true, ToVictory hands control to the tutorial panel's GotoWorld instead of the result
	/// panel; DestroyTutorial clears it.
	/// </summary>
	public bool Tutorial = true;

	/// <summary>
	/// When true, StartStageIndex schedules the puzzle generator's DestoryMessageBox five seconds
	/// after the stage starts.
	/// </summary>
	public bool ShowTurnMessage = true;
	public bool ShowPotion = true;
	[HideInInspector()]
	public GameObject Background;
	public Transform TutorialBackgroundParent;

	/// <summary>
	/// Set in OnApplicationPause; Update keeps audio silenced for as long as it stays true.
	/// </summary>
	private bool mAppPause = false;

	// Use this for initialization
	void Awake()
	{
		Screen.SetResolution(480, 800, true);
		sInstance = this;
		
		// With captureFramerate also set to 25, Unity advances game time by a fixed 1/25 second
		// per rendered frame rather than by real elapsed time.
		Application.targetFrameRate = 25;
		Time.captureFramerate = 25;
		
		PlayerController.LoadDailyPresentStatus();
	}

	public void StartOpeningEvent()
	{
		Object.Instantiate(Resources.Load("OpeningEvent"));
	}

	public void DestroyTutorial()
	{
		sInstance.Tutorial = false;
		PlayerController.sInstance.PuzzleGenerator.IsTutorial = false;

		Destroy(GUITutorialPanel.sInstance.gameObject);

		// Removes the tutorial background along with the tutorial panel and unhooks BasePanel's
		// OnDarkCastleClick handler.
		Destroy(this.Background.gameObject);
		TutorialBackgroundParent = null;
		GUIPanelManager.GetPanel("BasePanel").GetComponent<GUIBasePanel>().OnDarkCastleClick = null;
	}


	public void StartTutorial()
	{
		GUIPanelManager.GetPanel("IslandPanel").Hide();
		GUIPanelManager.GetPanel("StageSelectPanel").Hide();
		GUIPanelManager.GetPanel("HonorPanel").Hide();
		GUIPanelManager.GetPanel("BasePanel").Hide();
		GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively(false);

		// Parented beside the island panel so the tutorial panel sits in the same UI hierarchy.
		GameObject aTutorialPanel = (GameObject)Instantiate(Resources.Load("TutorialPanel"));
		aTutorialPanel.transform.parent = GUIPanelManager.GetPanel("IslandPanel").transform.parent;

		GUIFace.Reset();
		if (Background != null)
		{
			// Destroys any earlier background so that repeated tutorial starts do not stack
			// backgrounds.
			Destroy(this.Background);
		}

		this.Background = (GameObject)Instantiate(Resources.Load("TutorialBackground"));
		Background.transform.parent = TutorialBackgroundParent;
		// Setting the parent keeps the world position, so adding the parent's position places the
		// prefab relative to it; a prefab at (0,1,0) under a parent at (5,0,0) ends at (5,1,0).
		Background.transform.position += TutorialBackgroundParent.position;

		WallGenerator.sInstance.ResetWall();
		SoundController.PlayBGM(BGMClips.BGM02);

		PlayerController.StageReset();
		PlayerController.sInstance.StageController.Reset(0);

		// Permanent to avoid to make a bomb possible
		PlayerController.sInstance.PuzzleGenerator.IsTutorial = true;
		// The flag is true only while Reset runs, so only the first puzzle generation sees
		// tutorial mode.
		PlayerController.sInstance.PuzzleGenerator.Reset();
		PlayerController.sInstance.PuzzleGenerator.IsTutorial = false;

		PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
		

		// Later ResetStage calls and pause tracking then refer to the first stage.
		GameManager.CurrentStage = 0;
	}

	public static void Reset()
	{
	}

	// update the manager state
	public static void SetState(GameState iStatus)
	{
		sInstance.Status = iStatus;
	}

	// Called when we win!
	public static void ToVictory()
	{
		GUIFace.Hide();
		PlayerController.sInstance.SaveGame();
		GUIFace.ShowClear();
		if (sInstance.Tutorial == false)
		sInstance.StartCoroutine(sInstance.ShowResult());
		else 
			sInstance.StartCoroutine(GUITutorialPanel.sInstance.GotoWorld());
	}

	// Called when we lose
	public static void ToGameOver()
	{
		GUIFace.Hide();
		PlayerController.sInstance.SaveGame();
		// Breaks the puzzles before the game-over face is shown; the result panel follows after a
		// three-second delay.
		PlayerController.sInstance.PuzzleGenerator.LoseAndBreakPuzzles();
		
		
		GUIFace.ShowGameOver();
		
		sInstance.StartCoroutine(sInstance.ShowGameOverResult());
		
	}

	IEnumerator ShowResult()
	{
		// Lets the clear face stay on screen for 3.5 seconds; it is hidden only after the result
		// panel appears.
		yield return new WaitForSeconds(3.5f);

		GUIResultPanel aResultPanel = (GUIResultPanel)GUIPanelManager.GetPanel("ResultPanel");
		aResultPanel.IsWin = true;
		GUIPanelManager.Show("ResultPanel");

		GUIFace.HideClear();
	}

	IEnumerator ShowGameOverResult()
	{
		yield return new WaitForSeconds(3f);

		GUIResultPanel aResultPanel = (GUIResultPanel)GUIPanelManager.GetPanel("ResultPanel");
		aResultPanel.IsWin = false;
		GUIPanelManager.Show("ResultPanel");

		GUIFace.HideGameOver();
	}

	// Backstatus
	public static void BackToStatus(GUIPanel caller)
	{
		if(caller != null)
		{
			caller.Hide();
		}
		GUIFace.Hide();

		GUIPanelManager.GetPanel("HonorPanel").Show();
		// Re-enables BasePanel input and objects, undoing the deactivation done by StartTutorial
		// and StartStageIndex.
		GUIPanelManager.GetPanel("BasePanel").InputActive = true;
		GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively(true);

		GUIIslandPanel aIslandPanel = (GUIIslandPanel) GUIPanelManager.GetPanel("IslandPanel");
		
		aIslandPanel.Show();
		GUIStageSelectorPanel aStageSelectPanel = (GUIStageSelectorPanel) GUIPanelManager.GetPanel("StageSelectPanel");

		WallGenerator.sInstance.DeleteWalls();
		
		SoundController.PlayBGM(BGMClips.STATUS);
		
		
		PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
	}
	
	// When we change the stage index
	public static void StartStageIndex(int iStage)
	{
		GUIPanelManager.GetPanel("IslandPanel").Hide();
		GUIPanelManager.GetPanel("StageSelectPanel").Hide();
		GUIPanelManager.GetPanel("BasePanel").Hide();
		GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively(false);
		GUIPanelManager.GetPanel("UserStatusPanel").Hide();


		GUIStageSelectorPanel aStageSelectPanel = (GUIStageSelectorPanel) GUIPanelManager.GetPanel("StageSelectPanel");


		// Destroys the previous stage background so entering a new stage does not stack
		// backgrounds.
		if(aStageSelectPanel.Background != null)
		{
			// Then get rid it!
			Destroy(aStageSelectPanel.Background);
		}

		aStageSelectPanel.Background = (GameObject)Instantiate(StageController.sInstance.StageSelectorGroups[CurrentWorld].StageBackGround);
		aStageSelectPanel.Background.transform.parent = StageController.sInstance.gameObject.transform.parent;
		aStageSelectPanel.Background.transform.position += aStageSelectPanel.Background.transform.parent.position;
		SoundController.PlayStageBGM();


		
		GUIFace.Reset();

		WallGenerator.sInstance.ResetWall();

		SoundController.PlayStageBGM();
		
		PlayerController.StageReset();
		PlayerController.sInstance.StageController.Reset(iStage);
		PlayerController.sInstance.PuzzleGenerator.Reset();
		PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
		
		
		GameManager.CurrentStage = iStage;
		
		GUIFace.ShowStart();
		
		// Called only after StageController.Reset has set the stage, with the same argument that
		// ResetStage uses.
		PlayerController.sInstance.StageController.IncrementStageIndex(true);

		if (sInstance.ShowTurnMessage)
		PlayerController.sInstance.PuzzleGenerator.Invoke("DestoryMessageBox",5f);

	}

	public static void ResetStage(GUIPanel caller)
	{
		if(caller != null)
		{
			caller.Hide();
		}

		// Replays CurrentStage in place: unlike StartStageIndex, it leaves the other panels and
		// the background untouched and only rebuilds walls, puzzle and enemies.
		WallGenerator.sInstance.DeleteWalls();
		WallGenerator.sInstance.ResetWall();
		GUIFace.Reset();
		GUIFace.ShowStart();
		
		SoundController.PlayStageBGM();
		
		PlayerController.StageReset();
		PlayerController.sInstance.StageController.Reset(GameManager.CurrentStage);
		PlayerController.sInstance.PuzzleGenerator.Reset();
		PlayerController.sInstance.EnemyGenerator.DestroyEnemies();

		PlayerController.sInstance.GetCurrentLevel();
		
		PlayerController.sInstance.StageController.IncrementStageIndex(true);
		
	}

	// Get the current manager state
	public static GameState GetState()
	{
		return sInstance.Status;
	}

	public void Update()
	{
		if(mAppPause)
		{
			// On each frame after a pause, audio stays paused and muted until
			// Native.getSoundResume returns 0. That return value unmutes the audio and clears the
			// flag.
			if( Native.getSoundResume() == 0 )
			{
				AudioListener.pause = false;
				AudioListener.volume = 1;
				mAppPause = false;
			}
			else
			{
				AudioListener.pause = true;
				AudioListener.volume = 0;
				mAppPause = true;
			}
		}
	}

	void OnApplicationPause(bool Paused)
	{
		if(Paused)
		{
			
			mAppPause = true;

			// Reports the stage one-based, so CurrentStage 0 is tracked as "/stage/1"; only the
			// pausing side is handled here, and resuming is left to Update.
			Native.TrackPageView("/stage/"+(GameManager.CurrentStage+1));

			// if in a tutorial panel
			if (GUITutorialPanel.sInstance != null)
				Native.TrackPageView("/Tutorial/" + GUITutorialPanel.sInstance.CurrentIndex);

		}
	}
}
