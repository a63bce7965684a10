/*
 * Speech bubble panel kept as a static instance, with an optional pointing hand that appears only
 * after the slide-in ends. Any tap hides it.
 */
using UnityEngine;

public class GUIMaouPanel : GUIPanel {

	public static GUIMaouPanel sInstance;
	public SpeechText MessageText;
	
	public GameObject HandUI;
	public bool IsHandUI;
	
	public override void OnPreShow ()
	{
		base.OnPreShow ();
		HandUI.SetActiveRecursively(false);
	}
	
	public override void OnPostShow ()
	{
		base.OnPostShow ();
		if (IsHandUI)
		{
			// IsHandUI is a one-shot request: it is reset here so later shows stay without the
			// hand.
			IsHandUI = false;
			HandUI.SetActiveRecursively(true);
		}
	}
	
	void Awake(){
		sInstance = this;
	}
	
	public override void OnButtonPressed (Transform iTransform)
	{
		Hide();
	}
}
