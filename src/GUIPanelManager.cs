/*
 * Scene-wide panel registry reached through static methods, set from Awake; panels are looked up
 * by transform name.
 */
using UnityEngine;


public class GUIPanelManager : MonoBehaviour
{
	//Instance variable
	public GUIPanel CurrentPanel;
	public GUIPanel[] Panels;

	//static variable
	static GUIPanelManager sInstance;
	void Awake ()
	{
		sInstance = this;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public static void Show (string iPanelName)
	{
		foreach (GUIPanel aPanel in sInstance.Panels) {
			
			// Every panel with a matching name is shown; CurrentPanel ends as the last match.
			if (aPanel.transform.name == iPanelName) {
				aPanel.Show ();
				sInstance.CurrentPanel = aPanel;
			}
		}
	}
	
	/// <summary>
	/// Returns the first panel with that transform name, or null when none matches.
	/// </summary>
	public static GUIPanel GetPanel(string iPanelName){
		foreach (GUIPanel aPanel in sInstance.Panels) {
			if (aPanel.transform.name == iPanelName) {
				return aPanel;
			}
		}	
		return null;
	}

	public static void Hide ()
	{
		// Only the panel last opened through Show is hidden; it is then forgotten.
		if (sInstance.CurrentPanel != null) {
			sInstance.CurrentPanel.Hide ();
			sInstance.CurrentPanel = null;
		}
	}
}
