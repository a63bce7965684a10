using UnityEngine;

/// <summary>
/// Empty base for UI panels.
/// </summary>
public class UIPanelBase : MonoBehaviour
{
	public UIPanelBase()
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
