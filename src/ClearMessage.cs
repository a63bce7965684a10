using UnityEngine;

/// <summary>
/// The battle HUD's clear banner; GUIFace.ShowClear activates it and calls Emit.
/// </summary>
[RequireComponent(typeof(Animation))]
public class ClearMessage : MonoBehaviour
{
	public void Emit()
	{
		gameObject.SetActiveRecursively(true);
		animation.Play();
	}
}
