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
