/*
 * Named enemy layout: each EnemySet places one enemy ID at a Position and Delta.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EnemyWaveSet
{
	public EnemyWaveKeys KeyName;
	public EnemySet[] EnemySet = new EnemySet[7];
}

[System.Serializable]
public class EnemySet
{
	public EnemyID ID;
	public int Position;
	public float Delta;
}
