/*
 * Serializable per-step tutorial data: a border size, a message ID, the next step's index and
 * positions for the icon, message and arrow.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialInfo  {
	
	public Vector2 BoderSize;
	public string MessageID;
	public int NextIndex;
	public Vector3 IconPosition;
	public Vector3 MessagePosition;
	public Vector3 ArrowPosition;
}
