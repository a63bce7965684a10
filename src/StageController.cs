/*
 * Drives enemy waves by turn. Each IncrementStageIndex advances the turn counter mStageIndex,
 * optionally moves enemies, then emits the next pending wave of the current stage, or of the
 * Tutorial stage in tutorial mode. Waves go out in list order once their EmitTurn is reached,
 * looked up in WaveController's key table and spawned through EnemyGenerator. Reset picks the
 * stage and zeroes both counters.
 */
using UnityEngine;

public enum EnemyWaveKeys
{
	LINE_3_001,
	LINE_5_001,
	LINE_7_001,
	ARROWDOWN_3_001,
	ARROWDOWN_5_001,
	ARROWDOWN_7_001,
	ARROWDOWN_8_001,
	BOX_9_001,
	BOX_13_001,
	BOX_21_001,
	LEFT_STEP_3_001,
	RIGHT_STEP_3_001,
	LEFT_STEP_4_001,
	RIGHT_STEP_4_00,
	ONE_1,
	CIRCLE_13_001,
	MONO_7_001,
	LINE_2_001,
	LINE_4_001,
	BOX_2_001,
	LINE_6_001,
} ;

[System.Serializable]
public class EnemyWave
{
	public EnemyID Default;
	public EnemyWaveKeys EnemyWaveKey;
	public Vector3 Offset;
	/// <summary>
	/// The minimum value makes the wave due on any turn.
	/// </summary>
	public int EmitTurn = System.Int32.MinValue;
}

[System.Serializable]
public class Stage
{
	public string StageName = "0";
	public int PuzzleCount;
	public EnemyWave[] waveList;
}


public class StageController : MonoBehaviour
{
	public Stage[] stageList;
	public int Stage;
	public Stage Tutorial;
	public static StageController sInstance;
	private EnemyGenerator mGenerator;
	public int mWaveIndex = 0;
	public int mStageIndex = 0;
	public GameObject StageBackgroundObject;
	EnemyWaveSet mCurrentWave;
	public UIStageSelectorGroup[] StageSelectorGroups;

	void Awake ()
	{
		sInstance = this;
	}

	void Start ()
	{
		mGenerator = GetComponent<EnemyGenerator> ();
	}

	void GenerateNextWave ()
	{
		if( GameManager.sInstance.Tutorial ) {
			if (mWaveIndex < Tutorial.waveList.Length ) {
				CreateEnemy( Tutorial );
			}
		}else {
			// With no enemies left, one extra wave may go out first, so up to two waves can go out
			// in one turn.
			if ( mGenerator.EnemyList.Count == 0 && HasNextWave ) {
				CreateEnemy( stageList[this.Stage] );
			}
			if ( HasNextWave ) {
				CreateEnemy ( stageList[this.Stage] );
			}
		}
	}

	void CreateEnemy( Stage stage )
	{
		// Example: EmitTurn 3 waits until the turn counter reaches 3, and every later wave waits
		// behind it.
		if( stage.waveList[mWaveIndex].EmitTurn <= mStageIndex )
		{
			// A key with no table entry yields null, and the wave then stays pending.
			EnemySet[] set = (EnemySet[])WaveController.sWaveSetList[stage.waveList[mWaveIndex].EnemyWaveKey];
			if( set != null )
			{
                // 即死溜まりアリバイ作りのため全部生成不能の場合　1Turn空ける
                if( mGenerator.GetOnSceneEnemy().Count + set.Length > mGenerator.MaxOnSceneEnemyNumber )
                {
                    // Example: 8 enemies on scene, a 7-enemy set and a limit of 12 give 15 > 12;
                    // the decrement cancels the next increment, so the counter holds until there
                    // is room.
                    mStageIndex --;
                }else
                {
                    foreach( var itr in set )
                    {
                        mGenerator.Generate( itr, stage.waveList[mWaveIndex] );
                    }
                    mWaveIndex ++;
                }
			}
		}
    }
	
	public bool HasNextWave
	{
		get {
			return mWaveIndex < stageList[this.Stage].waveList.Length;
		}
	}
	public void IncrementStageIndex( bool iMoveEnemies = true )
	{
		if( GameManager.sInstance.Tutorial )
		{
			// In tutorial mode, turns count only while the puzzle generator is in its tutorial
			// state.
			if( PlayerController.sInstance.PuzzleGenerator.IsTutorial == false )
			{
				return;
			}
		}
		mStageIndex ++;
		if( iMoveEnemies ) {
			mGenerator.MoveEnemies ();
		}
		GenerateNextWave ();
	}

	public void Reset( int iStage )
	{
		if( stageList.Length <= iStage || iStage < 0 ) {
			iStage = 0;
		}
		mGenerator.DestroyEnemies ();
		this.Stage = iStage;
		mStageIndex = 0;
		mWaveIndex = 0;
	}

	public int GetStageIndex()
	{
		return mStageIndex;
	}
}
