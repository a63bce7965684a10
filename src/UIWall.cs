/*
 * Shows a wall's level as the sprite animation "UIWall_00" plus the level plus one, so level 0
 * plays UIWall_001; Upgrade caps the level at PlayerController.WALL_MAX_LEVEL.
 */
using UnityEngine;

public class UIWall : MonoBehaviour
{
	public int Index;
	public int Level;


	public UIWall()
	{
	}
	public void Upgrade()
	{
		if( Level < PlayerController.WALL_MAX_LEVEL ) {
			Level ++;
		}
		Reset ();
	}

	public void SetLevel( int iLevel )
	{
		Level = iLevel;
		int animNumber = iLevel + 1;
		GetComponent<exSpriteAnimation>().Play("UIWall_00" + animNumber );
	}

	public void Refresh()
	{
		// Reads the level from PlayerController by Index and leaves the Level field unchanged.
		int animNumber = PlayerController.sInstance.GetWallLevel(this.Index)+1;
		GetComponent<exSpriteAnimation>().Play("UIWall_00" + animNumber );
	}

	public void Reset()
	{
		int animNumber = Level + 1;
		GetComponent<exSpriteAnimation>().Play("UIWall_00" + animNumber );
	}
}
