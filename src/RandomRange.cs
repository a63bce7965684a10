/*
 * Serializable integer range; membership includes start but excludes end.
 */
using UnityEngine;
using System;
[System.Serializable]
public class RandomRange
{
	public int start = 0;
	public int end = 0;

	public RandomRange()
	{
	}

	public bool Contains(int i)
	{
		// Defaults of zero and zero match no value.
		if (i >= start && i < end)
			return true;
		return false;
	}
}
