/*
 * Options panel that flips the BGM, sound effect and vibration settings on the player and keeps
 * each switch sprite showing its setting.
 */
using UnityEngine;

public class GUIOptionPanel : GUIPanel
{
	public exSpriteAnimation buttonBGM;
	public exSpriteAnimation buttonSE;
	public exSpriteAnimation buttonVibe;

	//override method
	public override void Start(){
		base.Start();
		assignSettingToButton();
	}

	void Update (){
		base.Update();
	}

	public override void OnButtonPressed (Transform iTransform)
	{
		// Stripping Button lets ButtonBGM, ButtonSE and ButtonVibe match BGM, SE and Vibe.
		string strName = iTransform.name.Replace("Button", string.Empty);
		if( iTransform.name == "OptionBack" ) {
			Toggle ();
		}
		if( strName == "BGM" ) {
			PlayerController.sInstance.SettingBGM = !PlayerController.sInstance.SettingBGM;
			if (PlayerController.sInstance.SettingBGM){
				// Turning music back on starts the status-screen track at once.
				SoundController.PlayBGM(BGMClips.STATUS);
			}else{
				SoundController.StopBGM();
			}
		}
		if( strName == "SE" ) {
			PlayerController.sInstance.SettingSE = !PlayerController.sInstance.SettingSE;
		}
		if( strName == "Vibe" ) {
			PlayerController.sInstance.SettingVibe = !PlayerController.sInstance.SettingVibe;
			if (PlayerController.sInstance.SettingVibe) {
				// One vibration as feedback that vibration is now on.
				Handheld.Vibrate();
			}
		}
		// Runs after every tap so the switch sprites always show the saved settings.
		assignSettingToButton ();

	}

	public void assignSettingToButton() {
		if (PlayerController.sInstance.SettingBGM){
			buttonBGM.Play ("SWOn");
		}else{
			buttonBGM.Play ("SWOff");
		}
		if (PlayerController.sInstance.SettingSE){
			buttonSE.Play ("SWOn");
		}else{
			buttonSE.Play ("SWOff");
		}
		if (PlayerController.sInstance.SettingVibe){
			buttonVibe.Play ("SWOn");
		}else{
			buttonVibe.Play ("SWOff");
		}
	}
	public override void OnEscape ()
	{
		base.OnEscape ();
		Hide ();
	}

	// Both ways out (OptionBack and the back key) hide the panel, so the switches are saved here.
	public override void OnPreHide ()
	{
		PlayerController.sInstance.SaveGame();
	}
}
