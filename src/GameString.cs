/*
 * Holds strings set in the inspector and serves them through a static lookup by ID. Start builds
 * the map from the column at sIndex, which it resets to 0 first. GetString returns null before any
 * instance has started, and also for an ID that is not in the map.
 */
using UnityEngine;
using System.Collections;

public class GameString : MonoBehaviour {

	[System.Serializable]
	public class String{
		public string ID;
		public string[] Strings;
	}
	
	private static Hashtable sStringMap = null;
	private static int sIndex;
	
	public float[] characterSpacings;
	public float[] lineSpacings;
	
	public String[] Strings;
	
	/// <summary>
	/// Changing the index does not rebuild the map.
	/// </summary>
	public static void SetIndex(int iIndex){
		sIndex = iIndex;
	}
	
	public static int GetIndex(){
		return sIndex;
	}
	
	public static string GetString(string iID){
		return sStringMap == null ? null : (string)sStringMap[iID];
	}
	
	// Use this for initialization
	void Start () {
		
		sStringMap = new Hashtable();
		sIndex = 0;
		
		foreach(String _string in Strings) {
			// If IDs repeat, the later entry overwrites the earlier one.
			sStringMap[_string.ID] = _string.Strings[sIndex];
		}
	}
}
