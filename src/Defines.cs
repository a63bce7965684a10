/*
 * Game-wide enums and a wall-destroyed callback type shared by walls, puzzle items, the shop and
 * advice screens.
 */
using UnityEngine;

public enum WallLevel
{
	SLIME = 1,
	GOLEM = 2,
	MONOLITH = 3,
}

public delegate void WallDestory( WallController wall );

[System.Serializable]
public enum PuzzleItemType
{
	/// <summary>
	/// EnemyController casts these values to index its damage-sound table, so their order matters.
	/// </summary>
	Ice = 0,
	Wind = 1,
	Fire = 2,
	Thunder = 3,
	Poison = 4,
	Bomb = 5
}

public enum ItemType
{
	NONE = -1,
	POTION = 0,
	BOMB = 1,
	CHANGE_COLOR = 2,
	CRISTAL = 3,
	REMOVE_AD = 4,
	WARU_GET = 5
}

public enum AdviceCharacter
{
	MAOU = 0,
	RED,
	BLUE,
	YELLOW,
	GREEN,
	GRAY,
	PURPLE
}

public enum AdviceMessageType
{
	WIN = 0,
	LOSE,
	TUTORIAL
}
