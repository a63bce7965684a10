/*
 * Serializable settings for one group of stage buttons: start index, objects, title and music.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UIStageSelectorGroup
{
	public int StartIndex;
	public GameObject StageButton;
	public GameObject StageBackGround;
	public string Title;
	public BGMClips BGM;

	public UIStageSelectorGroup()
	{
	}
}

