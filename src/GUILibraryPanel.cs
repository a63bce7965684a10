/*
 * Character library grid that builds one button per prefab on show, dims those beyond the unlocked
 * count and marks unseen ones New. Content scrolls by drag, keeps sliding after release and
 * springs back inside a Y range. Picking an unlocked button spawns a detail panel and disables
 * this panel's input until it closes. The panel and its generated buttons are destroyed after
 * every hide.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUILibraryPanel : GUIPanel
{
	public exSoftClip ScrollView;
	public GameObject ScrollViewContent;
	public Vector2 StartPosition;
	public Vector2 DeltaPosition;
	GUILibraryDetailPanel mDetailPanel;
	public GameObject[] CharacterButtonList;
	float mScrollZ;
	public System.Action OnStarted;
	/// <summary>
	/// Holds the buttons built in OnPreShow so OnPostHide can destroy them.
	/// </summary>
	List<GameObject> mGeneratedButtonList = new List<GameObject>();
	public GameObject newButton;
	public Vector3 newButtonPosition;
	//TrueがButtonの自動生成。falseがEditor上で配置。
	public bool CreateButtons = true;
	
	public float mScrollYMin = 0;
	
	public float mScrollYMax = 1500f;
	Vector3 mVelocity;
	
	public GameObject CharcterDisableMessage;
	
	public override void Start ()
	{
		base.Start ();
		if (OnStarted != null) {
			OnStarted ();
		}
		// The content's Z is kept so the spring-back in Update moves only X and Y.
		mScrollZ = ScrollViewContent.transform.localPosition.z;
	}
	
	// Update is called once per frame
	public override void Update ()
	{
	
		base.Update ();
		// When content is past either bound it eases back at a rate of deltaTime times 20 each
		// frame, e.g. about a third of the gap per frame at 60 fps.
		if (ScrollViewContent.transform.localPosition.y < mScrollYMin) {
			ScrollViewContent.transform.localPosition = Vector3.Lerp (ScrollViewContent.transform.localPosition, new Vector3 (0, mScrollYMin, mScrollZ), Time.deltaTime * 20f);
		}
		if (ScrollViewContent.transform.localPosition.y > mScrollYMax) {
			ScrollViewContent.transform.localPosition = Vector3.Lerp (ScrollViewContent.transform.localPosition, new Vector3 (0, mScrollYMax, mScrollZ), Time.deltaTime * 20f);
		}
		
		// Release velocity decays toward zero each frame and stops once its length is 1 or less.
		if (mVelocity.magnitude > 1f) {
			mVelocity = Vector3.Slerp (mVelocity, Vector3.zero, Time.deltaTime);
			ScrollViewContent.transform.localPosition -= new Vector3 (0, mVelocity.y, 0f);
		}
		
	}
	
	public override void OnPreShow ()
	{
	
		// Unlocked count is total star rate times button count, truncated; e.g. 0.5 with 12
		// buttons gives 6, and since only i above 6 is dimmed, indices 0 through 6 stay open.
		int l_openCount = (int)(PlayerController.GetTotalStarRate() * CharacterButtonList.Length);
		
		if (CharcterDisableMessage != null){
			CharcterDisableMessage.SetActiveRecursively(false);
		}	
		
		if (CreateButtons) {	
		
			for (int i = 0; i < CharacterButtonList.Length; i++) {
				GameObject aButton = (GameObject)Instantiate (CharacterButtonList [i]);
				// The (Clone) suffix is removed so click handling can parse the number straight
				// from the name.
				aButton.name = aButton.name.Replace ("(Clone)", string.Empty);
				aButton.transform.parent = ScrollViewContent.transform;
				// Buttons fill three columns left to right; e.g. i = 4 lands in column 1, row 1,
				// at one DeltaPosition.x right and one DeltaPosition.y down.
				Vector2 delta = new Vector2 (DeltaPosition.x * (i % 3), DeltaPosition.y * (i / 3) * -1f);
				aButton.transform.localPosition = StartPosition + delta;
				// Moved one unit toward the camera so it draws in front of the content backdrop.
				aButton.transform.localPosition -= Vector3.forward;
				mGeneratedButtonList.Add (aButton);
				
				if (i > l_openCount){
				
					exSpriteAnimation aAnimation = aButton.GetComponentInChildren<exSpriteAnimation> ();
					aAnimation.transform.renderer.material.SetColor("_Color", new Color(0, 0, 0, 0.5f));
			
				}else if(PlayerController.sInstance.LibraryFlags[i] == 0){
					GameObject aNewMarker = GameObject.Instantiate (newButton) as GameObject;
					aNewMarker.transform.parent = aButton.transform;
					aNewMarker.name = "New";
					aNewMarker.transform.localPosition = newButtonPosition;
				}
			}
			// Lets the soft clip pick up the freshly parented buttons.
			ScrollView.UpdateClipList ();
		}
	}
	
	public override void OnPostHide ()
	{
		if (CreateButtons) {
			foreach (GameObject aObject in mGeneratedButtonList) {
				Destroy (aObject);
			}
			mGeneratedButtonList.Clear ();
		}
		// The panel removes itself after hiding, so each library visit uses a fresh instance.
		GameObject.Destroy (this.gameObject);
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
	
		if (CharcterDisableMessage != null && CharcterDisableMessage.active){
		  CharcterDisableMessage.SetActiveRecursively(false);
		}
	
		if (iTransform.name == "LibraryBack") {
			Hide ();
			
		} else if (CreateButtons && iTransform.name.IndexOf("CharacterButton_") > -1){
			int l_openCount = (int)(PlayerController.GetTotalStarRate() * CharacterButtonList.Length);
			// Parses the number after CharacterButton_, e.g. CharacterButton_4 gives 4, and
			// compares it with the same unlocked count used in OnPreShow.
			int l_id = int.Parse(iTransform.name.Replace("CharacterButton_",string.Empty));
			
			if (l_id > l_openCount){
				CharcterDisableMessage.SetActiveRecursively(true);
				return;
			}
			SelectItem (iTransform);
			
			// Marks the character as seen, so no New marker is made next time.
			PlayerController.sInstance.LibraryFlags[l_id] = 1;
			
			if (iTransform.FindChild("New") != null)
			{
				Destroy (iTransform.FindChild("New").gameObject);		
			}
		}
	}
	
	public override void OnScroll (Vector2 currentPosition, Vector2 deltaPosition)
	{
		// Drag moves content opposite to the finger's Y delta.
		ScrollViewContent.transform.Translate (new Vector2(0, deltaPosition.y * -1f ));
		if (CharcterDisableMessage != null && CharcterDisableMessage.active){
		  CharcterDisableMessage.SetActiveRecursively(false);
		}
		
	}

	public override void OnScrollFinished (Vector2 deltaPosition)
	{
		// Stored for the inertia step in Update.
		mVelocity = deltaPosition;
	}

	

	public void SelectItem (Transform iSelectedItem)
	{
		// The detail panel is parented beside this panel and given a back reference so it can turn
		// this panel's input back on when it closes.
		mDetailPanel = ((GameObject)Instantiate (Resources.Load ("LibraryDetailPanel"))).GetComponent<GUILibraryDetailPanel> ();
		mDetailPanel.transform.parent = transform.parent;
		mDetailPanel.LibraryPanel = this;
		exSpriteAnimation aAnimation = iSelectedItem.GetComponentInChildren<exSpriteAnimation> ();
		int aIndex = int.Parse (iSelectedItem.name.Replace ("CharacterButton_", string.Empty).Replace ("(Clone)", string.Empty));
		InputActive = false;
		
		// Show and SetIndexAndObject wait for the detail panel's own Start, which invokes this
		// callback, so its base setup runs first.
		mDetailPanel.OnStarted = delegate() {
			mDetailPanel.Show ();
			// A copy of the button's animation is handed over, leaving the grid button intact.
			mDetailPanel.SetIndexAndObject (aIndex, (GameObject)Instantiate (aAnimation.gameObject));
		};
	}
	public override void OnEscape ()
	{
		// The detail panel destroys itself after hiding, so this reads as null again only once it
		// is closed; until then the back key is left to it.
		if (mDetailPanel == null)
		{
			base.OnEscape ();
			Hide();
		}
	}
}
