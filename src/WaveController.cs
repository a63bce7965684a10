/*
 * Builds a static table from each wave key to its enemy layout at start and checks each layout as
 * it is added; StageController looks waves up in that table.
 */
using System;
using UnityEngine;
using System.Collections;

public enum EnemyID
{
	MIGAWARI = -1,
	META = 0,
	PAWN_1,
	ARMOR_1,
	HERO_1,
	MAGE_1,
	PRIEST_1,
	PAWN_2,
	ARMOR_2,
	HERO_2,
	MAGE_2,
	PRIEST_2,
	PAWN_3,
	ARMOR_3,
	HERO_3,
	MAGE_3,
	PRIEST_3
}


public class WaveController : MonoBehaviour
{
	public EnemyWaveSet[] WaveSetList;
	public static System.Collections.Hashtable sWaveSetList;


	// Use this for initialization
	void Start ()
	{
		sWaveSetList = new System.Collections.Hashtable();
		foreach( var itr in WaveSetList ) {
			// A repeated KeyName overwrites the earlier entry; a layout that fails its check
			// throws out of Start, so later keys are never registered.
			sWaveSetList[itr.KeyName] = itr.EnemySet;
			DebugEnemySets(itr.KeyName, itr.EnemySet);
		}
	}

	void DebugEnemySets( EnemyWaveKeys iKeyName, EnemySet[] iEnemySet )
	{
		int[,] field = new int[5, 7];
		// -1 : empty
		//  n : enemy
		for( int x = field.GetLowerBound(0); x <= field.GetUpperBound(0); ++x )
		{
			for( int z = field.GetLowerBound(1); z <= field.GetUpperBound(1); ++z)
			{
				field[x,z] = -1;
			}
		}
		foreach( EnemySet itr in iEnemySet ) {
			// The truncated Delta picks the row counted from the far end and Position picks the
			// 1-based column: Delta 0 with Position 1 fills cell [4,0].
			int xValue = 4-(int)itr.Delta;
			int zValue = itr.Position-1;
			try {
				// Two enemies in one cell throw, and a Delta outside 0–4 or a Position outside 1–7
				// throws an index error.
				if( field[xValue,zValue] != -1 ) 
				{
					throw new Exception("duplicate key");
				}else {
					field[xValue,zValue] = (int)itr.ID;
				}
			}catch( Exception e ) {
				throw e;
			}
		}
	}
}
