/*
 * Holds an ExpList array set in the inspector; Awake does nothing.
 */
using UnityEngine;

public class LevelController : MonoBehaviour
{
	public int[] ExpList;
	
	public void Awake() {
	}
}
