using UnityEngine;
using System;

/// <summary>
/// A detail panel created for one selected character; it destroys itself and its character copy
/// after hiding.
/// </summary>
public class GUILibraryDetailPanel : GUIPanel
{
	int mIndex = 0;
	public SpeechText Name;
	public SpeechText Description;
	public GameObject EnemyBack;
	GameObject mEnemyObject;
	[HideInInspector]
	public GUILibraryPanel LibraryPanel;
	public System.Action OnStarted;
	
	/// <summary>
	/// OnStarted runs after Start, so a caller can Show the panel and fill it only once it has been
	/// set up.
	/// </summary>
	public override void Start ()
	{
		base.Start ();
		if (OnStarted != null) {
			OnStarted ();
		}
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();
	}
	public override void OnPreShow ()
	{
	}
	
	public override void OnPostHide ()
	{
		if (mEnemyObject != null) {
			GameObject.Destroy (mEnemyObject);
		}
		GameObject.Destroy (this.gameObject);
	}
	
	/// <summary>
	/// The index only picks the text keys. The copy
	/// is shown at double scale, one unit in front of the backdrop.
	/// </summary>
	public void SetIndexAndObject(int iIndex, GameObject imageObject){
		Name.SetText (GameString.GetString ("CHAR_NAME_" + iIndex));
		Description.SetText (GameString.GetString ("CHAR_DESC_" + iIndex));
		
		mEnemyObject = imageObject;
		imageObject.transform.localScale = new Vector3 (2f, 2f, 1f);
		imageObject.transform.parent = EnemyBack.transform;
		imageObject.transform.localPosition = Vector3.back;
		
		imageObject.GetComponent<exSpriteAnimation>().PlayDefault();
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		// Input goes back to the gallery here, because the gallery turned it off while opening
		// this panel.
		if (iTransform.name == "LibraryDetailBack") {
			Hide ();
			LibraryPanel.InputActive = true;
		}
	}
	public override void OnEscape ()
	{
		Hide ();
		LibraryPanel.InputActive = true;
	}
}
