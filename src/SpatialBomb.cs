/*
 * A bomb held over the enemy grid. BombMove works only after Initialize has created its lists; it
 * picks direct hits within one grid cell and splash targets next to them, and tints both groups
 * red. Explode only starts the appear clip. OnExploded then deals full Strength to direct hits and
 * half to splash targets, spawns the effect, plays the bomb sound and destroys the bomb.
 */
using UnityEngine;
using System.Collections.Generic;
public class SpatialBomb : MonoBehaviour
{
	public float Strength = 2.0f;
	List<EnemyController> mColliders;
	List<EnemyController> mCasted;
	public GameObject EffectOnDestroy;
	public void Initialize ()
	{
		mColliders = new List<EnemyController> ();
		mCasted = new List<EnemyController> ();
		// Keeps the material's color but sets alpha to 0.5, so the bomb is half transparent while
		// placed.
		renderer.material.SetColor("_Color",new Color( renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 0.5f ) );
	
		GetComponent<exSpriteAnimation> ().Play ("PuzzleStayLarge");
	}

	public void Explode ()
	{
		animation.Play ("AnimateAppear");
	}

	public void OnAppeared ()
	{
		GetComponent<exSpriteAnimation> ().Play ("SpatialBombEmit");
	}

	public void OnExploded ()
	{
		foreach (EnemyController itr in mColliders) {
			// Clears the red tint; an enemy whose HP reaches zero starts dying and stops taking
			// collisions.
			if (itr != null) {
				itr.mSprite.color = Color.white;
				itr.HP -= Strength;
				if( itr.HP <= 0.0f )
				{
					itr.PlayAnimation( EnemyAnimations.Death );
					itr.CanCollide = false;
				}
			}
		}
		if (EffectOnDestroy != null) {
			Instantiate (EffectOnDestroy, transform.position, Quaternion.identity);
		}

		SoundController.PlaySE (SEClips.BOMB);
		foreach (EnemyController itr in mCasted) {
			if(itr != null) {
				itr.mSprite.color = Color.white;
				// Example with Strength 2: a direct hit loses 2 HP and a splash target loses 1.
				itr.HP -= Strength*0.5f;
				if( itr.HP <= 0.0f )
				{
					itr.PlayAnimation( EnemyAnimations.Death );
					itr.CanCollide = false;
				}
			}
		}
		Destroy (gameObject);
	}

	public void BombMove ()
	{	
		// Targets are rebuilt on every call, so the bomb's latest position decides who is hit.
		mColliders.Clear ();
		mCasted.Clear ();
		List<EnemyController> lastColliders = new List<EnemyController> ();
		float gridSize = PlayerController.sInstance.PuzzleGenerator.GridSize;
		foreach (var inner in PlayerController.sInstance.EnemyGenerator.EnemyList) {
			inner.mSprite.color = Color.white;
			// The bounds are strict: an enemy exactly one grid size away on either axis is not a
			// direct hit.
			if (inner.transform.position.x < transform.position.x + gridSize&&
			   inner.transform.position.x > transform.position.x - gridSize &&
			   inner.transform.position.y < transform.position.y + gridSize &&
			   inner.transform.position.y > transform.position.y - gridSize) {
				   lastColliders.Add (inner);
				   mColliders.Add (inner);
			}
		}
		float width = PlayerController.sInstance.EnemyGenerator.EnemySize.x;
		float height = PlayerController.sInstance.EnemyGenerator.EnemySize.y;
		
		foreach (var outer in PlayerController.sInstance.EnemyGenerator.EnemyList) {
			foreach (var inner in mColliders) {
				try {
					if (outer != null && inner != null) {
						// Splash reaches one enemy height and width from any direct hit; enemies
						// already listed are skipped, so no one is damaged twice.
						if (outer.transform.position.y >= inner.transform.position.y - height &&
						    outer.transform.position.y <= inner.transform.position.y + height) {
							if (outer.transform.position.x == inner.transform.position.x ||
							    (outer.transform.position.x >= inner.transform.position.x - width &&
								 outer.transform.position.x <= inner.transform.position.x + width)) {
								 	if (!mColliders.Contains (outer) && !mCasted.Contains (outer)) {
									lastColliders.Add (outer);
									mCasted.Add (outer);
								}
							}
						}
					}
				} catch (MissingReferenceException) {
				}
			}
		}
		foreach (var enemy in lastColliders)
			enemy.mSprite.color = new Color (1.0f, .4f, .4f, 1.0f);
	}
}
