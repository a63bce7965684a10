using UnityEngine;


/// <summary>
/// Empty marker behaviour for a locked world.
/// </summary>
public class UIWorldLock : MonoBehaviour
{
	public UIWorldLock()
	{
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
