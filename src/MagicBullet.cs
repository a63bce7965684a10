/*
 * Plays the fire sound on start, moves down at speed units per second, and destroys itself once
 * its world y drops below 32 (-64/2 + 64).
 */
using UnityEngine;

public class MagicBullet : MonoBehaviour
{
	public float speed = 3;
	
	private void Start() {
		SoundController.PlaySE(SEClips.FIRE);
	}
	
	private void Update() {
		transform.Translate(Vector3.down * Time.deltaTime * speed);
		
		if(transform.position.y < -64/2 + 64) {
			Destroy(gameObject);
		}
	}
}
