/*
 * Animates the experience bar and level text from an old total to a new one. SetExp starts a run
 * and SetExpNow snaps to the player's current figures. Update adds mDeltaSpan to the shown total
 * each frame until it passes the target, then fires LevelUp if the level changed.
 */
using UnityEngine;

public class ExpGauge : MonoBehaviour {
	public GameObject ExpBar;
	public exSpriteFont TextLevel;
	public exSpriteFont TextExp;
	int mOldLv;
	int mOldExp;
	int mGetExp;
	int mDeltaExp;
	float mTime = 0;
	int mDeltaLv;
	int mDeltaSpan;

	bool mUpdate = false;
	
	public void SetExp(int iOldExp, int iGetExp) {
		mOldExp = iOldExp;
		mGetExp = iGetExp;
		mDeltaExp = iOldExp;

		mOldLv = PlayerController.sInstance.GetLevelByExp(iOldExp);
		mTime = Time.time;
		TextLevel.text = mOldLv.ToString();
		mUpdate = true;

		mDeltaLv = PlayerController.sInstance.GetLevelByExp(mDeltaExp);
		// The step is a sixtieth of the gain, at least 1: from 100 to 700 it is 10, so the bar
		// fills in about 60 frames; a gain under 60 moves 1 a frame.
		mDeltaSpan = Mathf.Max(1, (iGetExp - iOldExp) / 60);

		Vector2 scale = Vector2.one;
		scale.x = PlayerController.sInstance.GetCurrentExpToNextLevelByExp(mOldExp) / PlayerController.sInstance.GetNextLevelExpByExp(mOldExp);
		ExpBar.transform.localScale = scale;
		TextExp.text = PlayerController.sInstance.GetCurrentExpToNextLevelByExp(mOldExp) + "/" + PlayerController.sInstance.GetNextLevelExpByExp(mOldExp);
		TextLevel.text = PlayerController.sInstance.GetLevelByExp(mOldExp) + "";
	}

	public void SetExpNow(int iOldExp) {
		mOldExp = iOldExp;
		mGetExp = iOldExp;
		mDeltaExp = iOldExp;

		mOldLv = PlayerController.sInstance.GetLevelByExp(iOldExp);

		Vector2 scale = Vector2.one;
		scale.x = PlayerController.sInstance.GetCurrentExpToNextLevel() / PlayerController.sInstance.GetNextLevelExp();
		ExpBar.transform.localScale = scale;
		TextExp.text = PlayerController.sInstance.GetCurrentExpToNextLevel() + "/" + PlayerController.sInstance.GetNextLevelExp();
		TextLevel.text = PlayerController.sInstance.GetCurrentLevel()+"";
	}

	void Update() {
		if(mUpdate) {
			mDeltaExp += mDeltaSpan;

			// Once the step overshoots, the shown total is clamped to the target and the animation
			// stops.
			if(mGetExp < mDeltaExp) {
				mUpdate = false;
				mDeltaExp = mGetExp;

				// mDeltaLv holds the level at the start of the run, so one check covers any number
				// of levels gained.
				if (mDeltaLv != PlayerController.sInstance.GetLevelByExp(mDeltaExp)) {
					LevelUp();
				}

				TextLevel.text = PlayerController.sInstance.GetCurrentLevel().ToString();
			}

			Vector2 scale = Vector2.one;
			bool isMaximum = false;
			float maxLvExp = PlayerController.sInstance.GetNextLevelExpByExp(mDeltaExp, ref isMaximum);
			// At the top level the bar stays full and the text reads max over max.
			if(isMaximum) {
				TextExp.text = maxLvExp + "/" + maxLvExp;
			} else {
				scale.x = PlayerController.sInstance.GetCurrentExpToNextLevelByExp(mDeltaExp) / maxLvExp;
				TextExp.text = PlayerController.sInstance.GetCurrentExpToNextLevelByExp(mDeltaExp) + "/" + maxLvExp;
			}
			ExpBar.transform.localScale = scale;
		}
	}

	public void LevelUp() {
		// The message goes to this object and then to each of its ancestors.
		SendMessageUpwards("OnLevelUp");
	}
}
