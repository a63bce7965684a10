/*
 * Moves a particle effect toward targetPosition each frame, with a Slerp step scaled by Speed and
 * frame time. Once it is close, it switches the emitter to burst settings, stops emission, spawns
 * MagicHealChild there and disables itself.
 */
using UnityEngine;

public class MagicHeal : MonoBehaviour {
	
	/**
	* パーティクル挙動
	*/
	public Vector3 targetPosition;
	public Vector3 MoveParticleVelocity;
	public Vector3 EmitParticleVelocity;
	public float Speed = 1.0f;
	
	/**
	* 子エフェクト 
	*/
	public GameObject MagicHealChild;
	
	//--------------------------//

	void Start () {

		particleEmitter.emit = true;
		particleEmitter.rndVelocity = MoveParticleVelocity;
	}
	
	void Update () {
		transform.position = Vector3.Slerp(transform.position, targetPosition, Time.deltaTime*Speed );
		
		// The distance uses localPosition, not position, against a threshold of 10 units.
		if( (transform.localPosition - targetPosition).magnitude < 10.0f )
		{
			particleEmitter.rndVelocity = EmitParticleVelocity;
			particleEmitter.minEnergy = 1;
			particleEmitter.maxEnergy = 1;
			particleEmitter.worldVelocity = Vector3.up*32;
			particleEmitter.emit = false;
			GameObject.Instantiate(MagicHealChild , transform.position , Quaternion.identity );
			// Disabling the component stops Update, so the child is spawned only once.
			enabled = false;
		}
	}
}
