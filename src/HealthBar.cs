/*
 * Each frame, moves the first child's x scale toward Health / MaxHealth, after keeping MaxHealth
 * at least 1 and Health at least 0.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	public float MaxHealth = 0;
	public float Health = 0;
	
	private void Update() {
		if(MaxHealth <= 0) {
			MaxHealth = 1;
		}
		
		if(Health < 0) {
			Health = 0;
		}
		
		// At 60 frames per second the factor is about 0.17, so each frame closes roughly a sixth
		// of the remaining gap.
		transform.GetChild(0).localScale = Vector3.Lerp(transform.GetChild(0).localScale, new Vector3(Health / MaxHealth, 1 ,1), Time.deltaTime * 10);
	}
}
