/*
 * Picks an honor title and a badge animation from the player's total star rate.
 */
using UnityEngine;

public class HonorName : MonoBehaviour
{
	private exSpriteFont mHonorName;
	private exSpriteAnimation mAnimation;	
	
	private void Start() {
		mAnimation = GetComponent<exSpriteAnimation>();
		mHonorName = GetComponentInChildren<exSpriteFont>();
		
		Reset();
	}
	
	public void Reset() {
		// For a rate of 0.5 the title is HONOR_15 and the badge is ceil(2.5) = 3, which plays
		// "Honor_03"; a rate of 0 clamps both to 1.
		int _HonorIndex = Mathf.Clamp(Mathf.FloorToInt(PlayerController.GetTotalStarRate() * 30), 1, 30);
		mHonorName.text = GameString.GetString(string.Format("HONOR_{0}", _HonorIndex));
		
		int _Index = Mathf.Clamp(Mathf.CeilToInt(PlayerController.GetTotalStarRate() * 5), 1, 5);
		mAnimation.Play(string.Format("Honor_{0:00}", _Index));
	}
}
