/*
 * Drives the end-of-stage result screen, set to win or lose by the IsWin field. OnPreShow resets
 * the labels, stars and experience gauge and picks the win or lose visuals, music and messages,
 * then fires OnResultPanelPreShow. OnPostShow starts the stars, the experience count-up with its
 * optional bonus, the money count-ups and the character expressions, all read from
 * PlayerController.sInstance. OnButtonPressed handles social posting, going back, and moving on. A
 * true return from OnGUIResultPanelButtonPressed stops its default handling. OnPostHide zeroes the
 * count-up labels so the next showing starts from zero.
 */
using System;
using UnityEngine;
using FlickRailDefense;

public class GUIResultPanel : GUIPanel {
	//
	// Delegate
	//

	/* ボタンが押された時に呼ばれるイベントを登録する(戻り値がtrueの時はBaseのButtonPressedは呼ばれない) */
	public GUIResultPanelButtonPressed OnGUIResultPanelButtonPressed = null;
	
	/// <summary>
	/// Invoked at the very end of OnPreShow with a null transform, after every label and visual has
	/// been set up, so a handler can override them.
	/// </summary>
	public GUIResultPanelButtonPressed OnResultPanelPreShow = null;

	//
	// Field
	//

	/* リザルト画面がいずれのものか(勝利 : true, 敗北 : false) */
	public bool IsWin;

	/* 結果ウィンドウの各パネル */
	public AdviceMessages mAdvieMessages;

	/* 結果ウィンドウの各パネル */
	public exSprite GaugeExp;
	public CountupText LabelScore;
	public CountupText LabelWaru;
	public CountupText LabelExp;
	public CountupText LabelComboBonus;
	public CountupText LabelTotalWaru;
	public exSpriteFont LabelStageName;
	public exSpriteFont LabelGaugeExp;
	public exSpriteFont LabelLevel;
	public SpeechText MessageText;
	public exSpriteAnimation MessageChar;
	public StarUI[] Stars;
	public ExpGauge ExpGaugeLv;
	public exSpriteAnimation PlayerChar;
	public exSpriteFont LabelNextStage;
	public GameObject ClearUI, GameOverUI;
	public GameObject SocialBlock;
	public GameObject ExpAddition;
	public GameObject LevelUpMessage;

	//
	// Method
	//

	/* 初期化処理(Startメソッド) */
	public override void Start () {
		base.Start ();
		
		MessageText.SetText (string.Empty);
		LevelUpMessage.active = false;
		ExpAddition.active = false;
	}

	/* 毎フレームの更新処理(Updateメソッド) */
	void Update () {
		base.Update();
	}

	/* ボタンが押された時に呼ばれる */
	public override void OnButtonPressed(Transform iTransform) {
		//Handlerを呼ぶ
		if (OnGUIResultPanelButtonPressed != null &&
			OnGUIResultPanelButtonPressed(this, iTransform) == true) {
			return;
		}
		
		// The stripped name is not used below; every branch compares the full transform name.
		string sButtonType = iTransform.name.Replace ("Button", string.Empty);
	
		if (iTransform.name == "ButtonFaceBook") {
			// The first format slot gets the one-based stage number and the second gets the
			// player's total star count.
			string message = string.Format (GameString.GetString ("FEED_MESSAGE_FB"), GameManager.CurrentStage + 1, PlayerController.GetTotalStar ());
			SocialManager.PostFeedFaceBook (GameString.GetString ("APP_NAME"), message);
		}

		if (iTransform.name == "ButtonTwitter") {
			string message = string.Format (GameString.GetString ("FEED_MESSAGE_TW"), GameManager.CurrentStage + 1, PlayerController.GetTotalStar ());
			SocialManager.PostFeedTwitter (message);
		}

		//始めから
		if (iTransform.name == "ButtonBack") {
			GameManager.BackToStatus (this);
		}
		
		//つぎの島へ
		if (iTransform.name == "ButtonNext") {
			// A win on every fifteenth stage returns to the status screen instead of the stage
			// map. For example, CurrentStage 14 gives 15 % 15 == 0. A loss never takes this
			// branch, so it always goes back to the map.
			if (IsWin && (GameManager.CurrentStage +1) % 15 == 0) {
				GameManager.BackToStatus(this);
					
				// The ending event is loaded only when the one-based stage number equals the stage
				// count times the scenario count, which makes this the last stage overall.
				if(GameManager.CurrentStage+1 == PlayerController.MAX_STAGE_COUNT *PlayerController.MAX_SCENARIO_COUNT) {
					GameObject.Instantiate(Resources.Load("EndingEvent"));
				}
				
				return;
			} else {
				// Leaving for the map hides this panel, re-enables the base panel and its input,
				// clears walls and enemies, and shows the island and stage-select panels for the
				// current world.
				Hide ();
				GUIPanelManager.GetPanel("BasePanel").InputActive = true;
				GUIPanelManager.GetPanel("BasePanel").gameObject.SetActiveRecursively (true);
				
				GUIIslandPanel island = (GUIIslandPanel)GUIPanelManager.GetPanel ("IslandPanel");
				island.Show ();
			
				WallGenerator.sInstance.DeleteWalls();
				SoundController.PlayBGM (BGMClips.STATUS);
				WallGenerator.sInstance.DeleteWalls();
				SoundController.PlayBGM (BGMClips.STATUS);
				PlayerController.sInstance.EnemyGenerator.DestroyEnemies();
			
				UIStageSelectorGroup group = StageController.sInstance.StageSelectorGroups [GameManager.CurrentWorld];
				int startIndex = group.StartIndex;
			
				GUIStageSelectorPanel panel = (GUIStageSelectorPanel)GUIPanelManager.GetPanel ("StageSelectPanel");
				panel.transform.GetComponent<GUIStageSelectorPanel> ().Show ();
				panel.SetTitle (GameString.GetString (group.Title));
				panel.Show ();
			
				// After a loss, the user status panel is also opened in preparation mode, so the
				// player can get ready for a retry.
				if (!IsWin) {
					GUIPanelManager.GetPanel ("UserStatusPanel").GetComponent<GUIUserStatusPanel> ().SetPrepare ();
					GUIPanelManager.GetPanel ("UserStatusPanel").Show ();
				}
			}
		}
	}

	/* パネルを閉じた時の処理 */
	public override void OnPostHide ()	{
		base.OnPostHide();
		
		// Cleared here so that the next OnPostShow count-up does not briefly show the previous
		// stage's values.
		LabelExp.textLabel.text = "0";
		LabelWaru.textLabel.text = "0";
		LabelComboBonus.textLabel.text = "0";
	}
	
	
	public override void OnEscape ()
	{
		base.OnEscape ();
		// Escape skips the button logic entirely and always returns to the status screen, whatever
		// the outcome.
		GameManager.BackToStatus(this);
	}
	
	
	/* 結果を表示する直前の処理 */
	public override void OnPreShow() {
		LabelStageName.text = "STAGE:" + (GameManager.CurrentStage+1);
		ExpAddition.SetActiveRecursively(false);
		
		LabelExp.textLabel.text = "0";
		LabelComboBonus.textLabel.text = "0";
		LevelUpMessage.active = false;
		LabelLevel.text = PlayerController.sInstance.GetCurrentLevel().ToString();
		
		// Assumes Stars has at least three entries; stars 1 to 3 map to indices 0 to 2.
		for (int i=1; i<=3; i++) {
			Stars[i-1].Reset();
		}
		
		// The gauge is given the total from before this stage and the current total. For example,
		// with 500 total exp and 120 earned this stage, it gets 380 and 500.
		ExpGaugeLv.SetExp(PlayerController.GetExp ()- PlayerController.sInstance.StageExp, PlayerController.GetExp());
		
		if (IsWin) {
			ClearUI.SetActiveRecursively(true);
			GameOverUI.SetActiveRecursively(false);
		
			MessageText.gameObject.active = false;
			MessageChar.Play("Smile");
			SoundController.PlayBGM (BGMClips.WIN);
			PlayerChar.Play("Normal");
			SocialBlock.SetActiveRecursively(true);
			LabelNextStage.text = "NEXT";
		} else {
			ClearUI.SetActiveRecursively(false);
			GameOverUI.SetActiveRecursively(true);
		
			AdviceMessage msg = mAdvieMessages.GetLoseMessage();
			MessageText.gameObject.active = true;
			MessageText.SetText(msg.Message);
			MessageChar.Play("Angry");
			SoundController.PlayBGM (BGMClips.MAOU);
			PlayerChar.Play("Sad");
			SocialBlock.SetActiveRecursively(false);
			LabelNextStage.text = "RETRY";
		}
		
		// No handler means nothing else happens.
		if (OnResultPanelPreShow != null) {
			OnResultPanelPreShow(this, null);
		}

	}

	/// <summary>
	/// Shows and animates the level-up message and plays its sound. It is public and nothing in
	/// this class calls it.
	/// </summary>
	public void OnLevelUp()
	{
		Debug.Log("OnLevelUP");
		LevelUpMessage.active = true;
		LevelUpMessage.animation.Play();
		SoundController.PlaySE(SEClips.LVUP);
	}

	/* 結果を表示した後の処理 */
	public override void OnPostShow() {
		if (IsWin) {
			for (int i=1; i<=3; i++) {
				// ResultStar is the number of stars earned in this run, and only that many stars
				// are emitted. A value of 0 emits none.
				if (i <= PlayerController.sInstance.ResultStar) {
					Stars[i-1].Emit();
				}
			}
			
			// The expressions depend on the stage's best star record, not on this run's
			// ResultStar. A three-star record makes both characters smile.
			if (PlayerController.sInstance.StageStar[StageController.sInstance.Stage] == 3) {
				PlayerChar.Play("Smile");
				MessageChar.Play("Smile");
			} else {
				PlayerChar.Play("Normal");
				MessageChar.Play("Normal");
			}
		} else {
			// After a loss, the star objects are only re-activated and none are emitted.
			foreach (StarUI star in Stars) {
				star.gameObject.active = true;
			}
		}
		
		// The count-up shows only the base experience, which is the stage total minus the bonus
		// part. The bonus appears separately through OnCalculated.
		LabelExp.SetText(0, PlayerController.sInstance.StageExp - PlayerController.sInstance.StageExpAddition);
		// Cleared first so a callback left from an earlier showing cannot fire when there is no
		// bonus this time.
		LabelExp.OnCalculated = null;
		
		if (PlayerController.sInstance.ExpCoefficient > 1) {
			/* 追加獲得EXPがあると */
			LabelExp.OnCalculated = () => {
				ExpAddition.SetActiveRecursively(true);
				ExpAddition.GetComponentInChildren<exSpriteFont>().text = "+"+PlayerController.sInstance.StageExpAddition.ToString();
			};
		}
		
		LabelWaru.SetText(0, PlayerController.sInstance.StageWaru);
		// The combo label shows the stage combo count plus one, so a count of 0 displays as 1.
		LabelComboBonus.SetText(0, PlayerController.sInstance.StageComboCount+1);
		// The total money counts up from the amount held before this stage to the current amount.
		LabelTotalWaru.SetText(PlayerController.sInstance.Waru - PlayerController.sInstance.StageWaru, PlayerController.sInstance.Waru);
	}
}
