using System;
using UnityEngine;


public enum EnemyAnimations
{
	Stay,
	Walk,
	Attack,
	Damage,
	Death
}

/// <summary>
/// Values that expose a comparable ID.
/// </summary>
public interface EL_IDMapValue<T_ID> where T_ID : System.IComparable
{
	T_ID GetID();
}

public enum EnemyDamageState
{
	None,
	Freeze,
	Poison
}

public delegate void EnemyDestory( EnemyController enemy );

/// <summary>
/// Stats of one enemy kind, as SystemController.OverWriteEnemyInfo copies them onto a spawned enemy.
/// </summary>
[System.Serializable]
public class EnemyInfo
{
	public string Name;
	public int MoveDistance;
	public float HP;
	public float Strength;
	public int Exp;
	public int Waru;
	public float HealStrength;
	public int HealCount;
}

/// <summary>
/// One enemy: it walks down its column a turn at a time, attacks the column's wall, takes bullet
/// damage, and raises OnDestroy once its death animation ends.
/// </summary>
[RequireComponent(typeof(Animation))]
public class EnemyController : MonoBehaviour
{
	public int Column;
	public Vector3 Offset;
	public float HP = 1;
	public float Strength = 1;
	public int MoveDistance = 1;
	public int Exp;
	public int Waru;
	public float HealStrength;
	public int HealCount;
	public bool CanCollide = true;
	public exSprite mSprite;

	/// <summary>
	/// Sent to each healed enemy when HealCount is above 0.
	/// </summary>
	public GameObject MagicHealPrefab;
	/// <summary>
	/// Cast at the wall on each attack when set.
	/// </summary>
	public GameObject MagicBulletPrefab;

	public event EnemyDestory OnDestroy;

	// Sound of each PuzzleItemType, in the enum's order.
	static readonly SEClips[] sDamageSE = { SEClips.ICE, SEClips.WIND, SEClips.FIRE, SEClips.THUNDER, SEClips.POISON, SEClips.BOMB };

	float mMaxHP;
	bool mDying;
	bool mBrokeThrough;
	EnemyDamageState mDamageState = EnemyDamageState.None;
	float mPoisonDamage;
	GameObject mStateEffect;

	void Awake()
	{
		mSprite = GetComponentInChildren<exSprite>();
	}

	void Start()
	{
		// HP is overwritten from the enemy table right after Instantiate, so the full HP is taken here.
		mMaxHP = HP;
	}

	/// <summary>
	/// True while the enemy's position is inside the main camera's view.
	/// </summary>
	public bool IsOnTheScene
	{
		get {
			Vector3 screen = Camera.main.WorldToScreenPoint(transform.position);
			return screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
		}
	}

	/// <summary>
	/// The y where the enemy stands in front of its column's wall: one enemy height above the wall point.
	/// </summary>
	float WallLine
	{
		get {
			return WallGenerator.sInstance.WallPoints[Column].transform.position.y + PlayerController.sInstance.EnemyGenerator.EnemySize.y;
		}
	}

	/// <summary>
	/// One turn. A frozen enemy thaws instead, a poisoned one loses HP first, a healer heals instead
	/// of walking when someone is hurt. The walk is MoveDistance enemy heights down, stopped by the
	/// enemy in front and by a standing wall, which it then attacks. Past a broken wall's point the
	/// stage is lost (the first enemy through calls OnGameOver).
	/// </summary>
	public void Advance(EnemyGenerator iGenerator)
	{
		if (mDying || HP <= 0) {
			return;
		}
		if (mDamageState == EnemyDamageState.Freeze) {
			SetDamageState(EnemyDamageState.None);
			return;
		}
		if (mDamageState == EnemyDamageState.Poison) {
			HP -= mPoisonDamage;
			if (HP <= 0) {
				PlayAnimation(EnemyAnimations.Death);
				CanCollide = false;
				return;
			}
		}
		if (HealCount > 0 && Heal(iGenerator)) {
			return;
		}

		float step = iGenerator.EnemySize.y;
		float wallLine = WallLine;
		WallController wall = WallGenerator.sInstance.GetWall(Column);
		bool wallStands = wall != null && !wall.IsBroken;

		float targetY = transform.position.y - MoveDistance * step;
		EnemyController before = iGenerator.GetBeforeEnemy(this);
		if (before != null) {
			targetY = Mathf.Max(targetY, before.transform.position.y + step);
		}
		targetY = Mathf.Min(targetY, transform.position.y);
		bool atWall = false;
		if (wallStands && targetY <= wallLine) {
			targetY = wallLine;
			atWall = true;
		}

		if (targetY != transform.position.y) {
			transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
			PlayAnimation(EnemyAnimations.Walk);
		}

		if (atWall) {
			PlayAnimation(EnemyAnimations.Attack);
			wall.Damage(Strength);
			if (MagicBulletPrefab != null) {
				Instantiate(MagicBulletPrefab, transform.position + Vector3.back, Quaternion.identity);
			}
		} else if (!wallStands && !mBrokeThrough && targetY < wallLine - step) {
			bool first = true;
			foreach (EnemyController enemy in iGenerator.EnemyList) {
				if (enemy != null && enemy.mBrokeThrough) {
					first = false;
				}
			}
			mBrokeThrough = true;
			if (first) {
				PlayerController.sInstance.OnGameOver();
			}
		}
	}

	/// <summary>
	/// Heals up to HealCount hurt, living enemies (front ones first) by HealStrength, up to their full HP.
	/// </summary>
	bool Heal(EnemyGenerator iGenerator)
	{
		int count = 0;
		foreach (EnemyController enemy in iGenerator.EnemyList) {
			if (count >= HealCount) {
				break;
			}
			if (enemy != null && enemy.CanCollide && enemy.HP > 0 && enemy.HP < enemy.mMaxHP) {
				enemy.HP = Mathf.Min(enemy.HP + HealStrength, enemy.mMaxHP);
				if (MagicHealPrefab != null) {
					GameObject heal = Instantiate(MagicHealPrefab, transform.position, Quaternion.identity) as GameObject;
					heal.GetComponent<MagicHeal>().targetPosition = enemy.transform.position;
				}
				count++;
			}
		}
		if (count > 0) {
			SoundController.PlaySE(SEClips.HEAL_ENEMY);
			PlayAnimation(EnemyAnimations.Attack);
		}
		return count > 0;
	}

	/// <summary>
	/// A bullet hurts an enemy once (its Colliders list remembers whom it hit) and spends one HP per
	/// enemy; a spent bullet shows its effect here and is destroyed.
	/// </summary>
	public void OnDamage(GameObject iBullet)
	{
		PuzzleItem bullet = iBullet.GetComponent<PuzzleItem>();
		if (!CanCollide || bullet.HP <= 0 || bullet.Colliders.Contains(this)) {
			return;
		}
		bullet.Colliders.Add(this);
		HP -= bullet.Strength;
		SoundController.PlaySE(sDamageSE[(int)bullet.PuzzleType]);
		if (HP <= 0) {
			PlayAnimation(EnemyAnimations.Death);
			CanCollide = false;
		} else {
			PlayAnimation(EnemyAnimations.Damage);
			if (bullet.PuzzleType == PuzzleItemType.Ice) {
				SetDamageState(EnemyDamageState.Freeze);
			} else if (bullet.PuzzleType == PuzzleItemType.Poison) {
				// Poison takes half the bullet's strength on each advance.
				mPoisonDamage = bullet.Strength * 0.5f;
				SetDamageState(EnemyDamageState.Poison);
			}
		}

		bullet.HP -= 1;
		if (bullet.HP <= 0) {
			bullet.EmitEffect(transform.position);
			bullet.DestroyBullet();
		}
	}

	void SetDamageState(EnemyDamageState iState)
	{
		EnemyGenerator generator = PlayerController.sInstance.EnemyGenerator;
		mDamageState = iState;
		if (mStateEffect != null) {
			Destroy(mStateEffect);
		}
		mSprite.color = iState == EnemyDamageState.Freeze ? generator.IceColor : Color.white;
		GameObject prefab = iState == EnemyDamageState.Freeze ? generator.IceSpritePrefab : iState == EnemyDamageState.Poison ? generator.PoisonParticlePrefab : null;
		if (prefab != null) {
			mStateEffect = Instantiate(prefab, transform.position + Vector3.back, Quaternion.identity) as GameObject;
			mStateEffect.transform.parent = transform;
		}
	}

	/// <summary>
	/// Plays the clip named after iAnimation; a dying enemy keeps its Death clip.
	/// </summary>
	public void PlayAnimation(EnemyAnimations iAnimation)
	{
		if (mDying) {
			return;
		}
		animation.Play(iAnimation.ToString());
	}

	/// <summary>
	/// After a wall's recovery, an enemy of that column standing past the wall goes back in front of it.
	/// </summary>
	public void BackToWall(int iColumn)
	{
		float wallLine = WallLine;
		if (iColumn == Column && transform.position.y < wallLine) {
			transform.position = new Vector3(transform.position.x, wallLine, transform.position.z);
		}
	}

	void Update()
	{
		if (HP > 0 && !mDying) {
			if (!animation.isPlaying) {
				PlayAnimation(EnemyAnimations.Stay);
			}
			return;
		}
		// Whoever took the last HP (bullet, splash, bomb, poison) may have started Death already.
		if (!mDying) {
			PlayAnimation(EnemyAnimations.Death);
			CanCollide = false;
			mDying = true;
		} else if (!animation.IsPlaying(EnemyAnimations.Death.ToString())) {
			if (OnDestroy != null) {
				OnDestroy(this);
			}
			Destroy(gameObject);
		}
	}
}
