/*
 * Island map panel: shows world locks, scenario colours, the scenario statue and the daily
 * present, and opens the stage selector for a chosen world. Refresh runs on Start and before every
 * show, and also fires a queued event message set by SetEvent. Taps pass a tutorial gate before
 * being dispatched by transform name.
 */
using UnityEngine;

/// <summary>
/// Serializable so the sea and wave colour pairs can be edited in the inspector, one entry per
/// scenario.
/// </summary>
[System.Serializable]
public class IsLandColorSet
{
	public Color SeaColor;
	public Color WaveColor;
}

public class GUIIslandPanel : GUIPanel
{
	public GameObject[] Locks;
	public GameObject Forest;
	public IsLandColorSet[] IsLandColorSet;
	GUIBasePanel mBasePanel;
	
	public exSprite SeaSprite;
	public exSprite WaveSprite;
	public GameObject Akumazo;	
	public GameObject DailyPresent;			
	bool IsEventQueue;
	// Use this for initialization
	
	
	public override void Start ()
	{
		base.Start ();
		Refresh();
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		// Any tap first dismisses a speech bubble left open by an earlier message.
		GUIPanelManager.GetPanel("SpeechPanel").Hide();
		if(iTransform.tag == "Button"){
			SoundController.PlaySE(SEClips.CLICK);
		}		

		mBasePanel = (GUIBasePanel)GUIPanelManager.GetPanel("BasePanel");
		// The forest's tint animation is stopped and it is set to gray on every tap; tutorial step
		// 11 restarts it as a hint.
		Forest.animation.Stop();
		Forest.renderer.material.SetColor("_Color", Color.gray);
		
		if (GUITutorialPanel.sInstance != null){
		 
			// Tutorial step 10 blocks all map input; step 11 lets only the forest through and
			// replays the hint on any other tap.
			if (GUITutorialPanel.sInstance.CurrentIndex == 10 ){
				return;
			} else if (GUITutorialPanel.sInstance.CurrentIndex == 11 ){
				if (iTransform.name == "Forests" ){
					WorldsOnClick(0);
				}
				else {
					Forest.animation.Play("TintAnim");
				}
					
				return;
			}
		 }		 
		 
		switch (iTransform.name) {
			case "Forests" :
				WorldsOnClick(0);
				iTransform.gameObject.animation.Stop();
				iTransform.gameObject.renderer.material.SetColor("_Color", Color.gray);
				break;
			case "Cave" :
				WorldsOnClick(1);
				break;
			case "Castle" :
				WorldsOnClick(2);
				break;
			case "Present" :
				DailyPresentShow(iTransform);
				break;
			case "Kuma":
				Native.goDeveloperSite();
			break;	
			case "Akumazou":
				GUIPanelManager.GetPanel("ScenarioPanel").Show();
			break;	
			default :
				break;	
		}
	}

	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();
	}
	public override void OnPreShow ()
	{
		base.OnPreShow ();
		Refresh ();
	}
	
	public void Refresh(){
		// Locks[0] guards world 1 and Locks[1] guards world 2; a lock object is active while its
		// world is still closed.
		Locks[0].active = !PlayerController.sInstance.LockIsOpen(1);
		Locks[1].active = !PlayerController.sInstance.LockIsOpen(2);
		
		int index = GameManager.CurrentScenario;
		
		// CurrentScenario indexes IsLandColorSet directly, so the array needs an entry for every
		// scenario.
		WaveSprite.color = this.IsLandColorSet[index].WaveColor;
		SeaSprite.color  = this.IsLandColorSet[index].SeaColor;
			
		if( PlayerController.sInstance.GetAvailableScenario() > 0)
		{
			Akumazo.active = true;
			
			// All-clear state swaps the statue to its gold animation.
			if (PlayerController.sInstance.IsAllClearGame())
			{
				Akumazo.GetComponent<exSpriteAnimation>().Play("AkumazoGold");
			} else {
				Akumazo.GetComponent<exSpriteAnimation>().Play("Akumazo");
			}
			
		}else{
			Akumazo.active = false;
		}
		if (PlayerController.GetDailyPresentFlag())
		{
			DailyPresent.SetActiveRecursively(true);
		} else {
			DailyPresent.SetActiveRecursively(false);
		}
		
		
		// The queued event is shown once and cleared, so it appears on the next Refresh after
		// SetEvent.
		if (IsEventQueue){
			IsEventQueue = false;
			EventMessageShow();
		}

	}
	
	/// <summary>
	/// Only queues the message; nothing appears until Refresh runs, on OnPreShow or Start.
	/// </summary>
	public void SetEvent (){
			IsEventQueue = true;
	}
	
	/// <summary>
	/// A last stage of MAX_STAGE_COUNT moves to the next scenario unless this is already the final one. Stages
	/// 15 and 30 open world 1 or 2, e.g. 30 gives aWorldIndex = 2 and the key "ISLAND_OPEN_002".
	/// </summary>
	void EventMessageShow(){
		
		if(PlayerController.sInstance.GetLastStageInScenario() == PlayerController.MAX_STAGE_COUNT)
		{
			if( GameManager.CurrentScenario < PlayerController.MAX_SCENARIO_COUNT - 1) { 
				GameObject aScenarioEvent = (GameObject)Instantiate (Resources.Load ("ScenarioEvent"));
				aScenarioEvent.GetComponent<ScenarioEndController>().Scenario = GameManager.CurrentScenario+1;
			}
			
		}else{
			int aWorldIndex = 0;
			if( PlayerController.sInstance.GetLastStageInScenario() == 15) aWorldIndex = 1;
			if( PlayerController.sInstance.GetLastStageInScenario() == 30) aWorldIndex = 2;
			
			if (aWorldIndex > 0)
			{	
				GUIMaouPanel aSpeechPanel = (GUIMaouPanel)GUIPanelManager.GetPanel("SpeechPanel");
				aSpeechPanel.MessageText.SetText(GameString.GetString("ISLAND_OPEN_00" + aWorldIndex));		
				aSpeechPanel.Show();
			}
		}
	}
	
	void WorldsOnClick(int iIndex){
		// World 0 has no lock; for others the lock is Locks[iIndex - 1], and a locked world shows
		// the key ISLAND_00 plus the index, e.g. 2 gives ISLAND_002.
		if (iIndex > 0 && Locks[iIndex - 1].active) {
			GUIMaouPanel aSpeechPanel = (GUIMaouPanel)GUIPanelManager.GetPanel("SpeechPanel");
			aSpeechPanel.MessageText.SetText(GameString.GetString("ISLAND_00" + iIndex));
			aSpeechPanel.Show();
			return;
		}
		GameManager.CurrentWorld = iIndex;
		GUIPanelManager.GetPanel ("HonorPanel").Hide ();
		
		// StageSelectorGroups is indexed by world, so group order must match 0 forest, 1 cave, 2
		// castle.
		UIStageSelectorGroup aSelectedGroup = StageController.sInstance.StageSelectorGroups[iIndex];
		int l_stage = aSelectedGroup.StartIndex;
		GameObject l_StageButton = aSelectedGroup.StageButton;
		
		GUIStageSelectorPanel aStageSelectPanel = ( GUIStageSelectorPanel )GUIPanelManager.GetPanel( "StageSelectPanel" );
		aStageSelectPanel.transform.GetComponent<GUIStageSelectorPanel>().Show();		
		aStageSelectPanel.SetTitle( GameString.GetString( aSelectedGroup.Title ) );
	}
	
	void DailyPresentShow(Transform iTransform){
	
		// The flag is cleared and the button hidden before the shop opens, so the present can be
		// claimed once per flag.
		PlayerController.SetDailyPresentFlag(false);
		iTransform.gameObject.active = false;
		GUIShopPanel l_shop = (GUIShopPanel)GUIPanelManager.GetPanel("ShopPanel");
		l_shop.IsPresent = true;
		l_shop.Show();

	}
	
}
