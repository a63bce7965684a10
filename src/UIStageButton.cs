/*
 * Sets up one stage-select button. It shows the stage number counting from one and adds StarCount
 * star sprites in a row, or it marks itself disabled and adds a lock image.
 */
using System;
using UnityEngine;

public class UIStageButton : MonoBehaviour
{
	public int Stage;
	public exSpriteFont StageNumber;
	public GameObject StarPrefab;
	public GameObject LockImagePrefab;
	public Vector3 StarFirstPosition;
	public float StarDeltaX;

	public UIStageButton()
	{
	}


	public void SetStage( int iStage )
	{
		SetStage( iStage, 0 );
	}

	public void SetLock ()
	{
		// The lock image sits one unit back on z and 20 units below the button's origin.
		gameObject.tag = "ButtonDisable";
		GameObject lockedImage = (GameObject)UnityEngine.Object.Instantiate (LockImagePrefab);
		lockedImage.transform.parent = this.transform;
		lockedImage.transform.localPosition = 
			Vector3.back + Vector3.down * 20f;
	}

	public void SetStage( int iStage, int StarCount )
	{
		Stage = iStage;
		StageNumber.text = (Stage+1).ToString ();
		for (int i = 0; i < StarCount; ++i) {
			GameObject star = (GameObject)UnityEngine.Object.Instantiate (StarPrefab);
			// Stars render with the button's camera and sit StarDeltaX apart: 3 stars at
			// StarDeltaX 20 sit at offsets 0, 20 and 40 from StarFirstPosition.
			star.GetComponent<exSprite> ().renderCamera = GetComponent<exSprite> ().renderCamera;
			star.transform.parent = this.transform;
			star.transform.localPosition = 
				StarFirstPosition + Vector3.right * StarDeltaX * i;
		}
	}
}
