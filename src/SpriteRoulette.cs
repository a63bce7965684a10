/*
 * A component whose only action plays the CHANGE sound effect through SoundController.
 */
using UnityEngine;

public class SpriteRoulette : MonoBehaviour
{
	public SpriteRoulette()
	{
	}

	public void PlaySound()
	{
		SoundController.PlaySE (SEClips.CHANGE);
	}
}
