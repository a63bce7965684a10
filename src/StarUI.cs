/*
 * Emit shows its first child and plays its animation; Reset hides that child again.
 */
using UnityEngine;

public class StarUI : MonoBehaviour
{
	public StarUI()
	{
	}

	public void Emit()
	{
		gameObject.transform.GetChild (0).gameObject.SetActiveRecursively (true);
		animation.Play ();
	}

	public void Reset()
	{
		gameObject.transform.GetChild (0).gameObject.SetActiveRecursively (false);
	}
}
