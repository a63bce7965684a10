/*
 * Spawns enemy prefabs into columns of emit points, keeps the live list of them, and reports
 * victory when the last one goes with no wave left. Generate instantiates an enemy, parents it to
 * its column's emit point and subscribes OnEnemyDestroy, which pays out exp and waru and removes
 * the enemy from EnemyList. MoveEnemies sorts that list lowest first and lets each enemy advance.
 * GetBeforeEnemy finds the nearest lower enemy in the same column. Awake must run before Generate,
 * since it creates the list and spaces the columns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyGenerator : MonoBehaviour {
	public GameObject[] EmitPoints;
	public WallGenerator WallGenerator;
	public List< EnemyController > EnemyList;
	float mZindex = 0f;
	public bool Stop = false;
	StageController mStageController;
	public GameObject Coin;
	public GameObject GUIFaceCoin;
	public Vector2 EnemySize;
	public Color IceColor;
	
	public GameObject IceSpritePrefab;
	public GameObject PoisonParticlePrefab;
	
	public int MaxOnSceneEnemyNumber = 21;
	
	EnemyMinDistanceComparer<EnemyController> mEnemyMinDistanceComparer;

	public void Awake() {
		EnemyList = new List<EnemyController>();
		mEnemyMinDistanceComparer = new EnemyMinDistanceComparer<EnemyController>();
		mStageController = GetComponent<StageController>();
		
		// Spreads the emit points into columns one enemy width apart; with EnemySize.x of 64,
		// point 2 moves 128 right of where it was placed.
		for(int i = 0; i < EmitPoints.Length; i++) {
			EmitPoints[i].transform.position += Vector3.right * (float)i * EnemySize.x;
		}
	}

	public void Generate(EnemySet aEnemySet, EnemyWave wave) {
		// A nonzero set ID wins; otherwise wave.Default is used, with 0 becoming 1 and MIGAWARI
		// becoming 0.
		int enemyNo = (int)aEnemySet.ID == 0 ? (int)wave.Default == 0 ? 1 : wave.Default == EnemyID.MIGAWARI ? 0 : (int)wave.Default : (int)aEnemySet.ID;
		// Position is 1-based and shifted by the wave's x offset, so Position 3 with Offset.x 2
		// lands in column index 4; only the upper bound is checked.
		if (aEnemySet.Position + (int)wave.Offset.x - 1 > EmitPoints.Length - 1) {
			Debug.LogError("Offset over flow OffsetX:" + wave.Offset.x + " EnemySet:" + aEnemySet.ID + " StageIndex:" + StageController.sInstance.GetStageIndex());
			return;
		}
		GameObject enemyObject = Instantiate(SystemController.sEnemyList[enemyNo]) as GameObject;
		enemyObject.transform.position = EmitPoints[aEnemySet.Position + (int)wave.Offset.x - 1].transform.position + Vector3.up * aEnemySet.Delta * EnemySize.y + Vector3.forward * mZindex;
		enemyObject.transform.parent = EmitPoints[aEnemySet.Position + (int)wave.Offset.x - 1].transform;
		enemyObject.transform.position += Vector3.down * wave.Offset.y;
		// Each spawn sits 0.01 further along z than the one before, so spawned enemies keep
		// distinct depths.
		mZindex += 0.01f;
		EnemyController ec = enemyObject.GetComponent<EnemyController>();
		SystemController.OverWriteEnemyInfo(ec);
		ec.Column = aEnemySet.Position + (int)wave.Offset.x - 1;
		ec.OnDestroy += OnEnemyDestroy;
		ec.transform.localScale = Vector3.one;
		ec.Offset = wave.Offset;
		EnemyList.Add(ec);
	}

	void OnEnemyDestroy(EnemyController enemy) {
		PlayerController.AddStageExp(enemy.Exp);
		PlayerController.AddStageWaru(enemy.Waru);
		GUIFace.SyncStageWaru();
		
		EnemyList.Remove(enemy);
		// Victory needs both an empty list and no wave left to come.
		if(!mStageController.HasNextWave && EnemyList.Count == 0) {
			PlayerController.sInstance.OnVictory();
		}
	}
	
	public List<EnemyController> GetOnSceneEnemy() {
		List<EnemyController> onSceneEnemyList = new List<EnemyController>();
		
		foreach(EnemyController enemy in EnemyList) {
			// Skips destroyed entries, which compare equal to null in Unity, and enemies not on
			// the scene.
			if(enemy != null && enemy.IsOnTheScene) {
				onSceneEnemyList.Add(enemy);
			}
		}
		
		return onSceneEnemyList;
	}

	public void MoveEnemies() {
		// The comparer orders by y ascending and, on equal y, by x descending, so lower enemies
		// advance first.
		EnemyList.Sort(mEnemyMinDistanceComparer);
		foreach(EnemyController cont in EnemyList) {
			cont.Advance(this);
		}
	}

	public EnemyController GetBeforeEnemy(EnemyController iEnemy) {
		//最も近い前の相手を返す
		float nearY = float.MinValue;
		EnemyController nearEnemy = null;
		foreach(EnemyController cont in EnemyList) {
			if(cont == null || cont.transform.parent != iEnemy.transform.parent || iEnemy.Equals(cont)) {
				continue;
			}
			// Only enemies below iEnemy in the same column count; the highest of them is kept, and
			// on equal y the later one in EnemyList wins. Null comes back when none is below.
			if((iEnemy.transform.position.y > cont.transform.position.y)) {
				nearY = Mathf.Max(nearY, cont.transform.position.y);
				if(nearY == cont.transform.position.y) {
					nearEnemy = cont;
				}
			}
		}
		return nearEnemy;
	}

	public void DestroyEnemies() {
		foreach(EnemyController cont in EnemyList) {
			Destroy(cont.gameObject);
		}
		EnemyList.Clear();
	}

	public class EnemyMinDistanceComparer<T> : IComparer<T> {
		public int Compare(T aEnemyObject, T bEnemyObject) {
			EnemyController aEnemyController = aEnemyObject as EnemyController;
			EnemyController bEnemyController = bEnemyObject as EnemyController;
			int result = 0;

			// Nulls sort before any enemy.
			if(aEnemyController == null && bEnemyController == null) {
				return 0;
			}

			if(aEnemyController != null && bEnemyController == null) {
				return 1;
			}
			else if(aEnemyController == null && bEnemyController != null) {
				return -1;
			}

			if(aEnemyController.transform.position.y > bEnemyController.transform.position.y) {
				result = 1;
			} else if(aEnemyController.transform.position.y < bEnemyController.transform.position.y) {
				result = -1;
			} else if(aEnemyController.transform.position.x > bEnemyController.transform.position.x) {
					result = -1;
			} else if(aEnemyController.transform.position.x < bEnemyController.transform.position.x) {
					result = 1;
			} else {
				result = 0;
			}

			return result;
		}
	}
}
