/*
 * Each frame, sets the local position to the position captured in Awake plus the LocalPosition
 * offset.
 */
using UnityEngine;

public class AnimateLocalPosition : MonoBehaviour 
{
    public Vector3 LocalPosition;

    public Vector3 mInitPosition;

	void Awake()
    {
        mInitPosition = transform.localPosition;
	}
	
	void Update ()
    {
        transform.localPosition = mInitPosition + LocalPosition;
	}
}
