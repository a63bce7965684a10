/*
 * Game-over panel that sends the player back to the status screen through GameManager.BackToStatus
 * when either ButtonBack or ButtonNext is pressed.
 */
using UnityEngine;

public class GUIGameOverPanel : GUIPanel
{
	public bool IsWin;
	public AdviceMessages mAdvieMessages;
	public exSprite GaugeExp;
	public exSpriteAnimation MessageChar;
	public StarUI[] Stars;
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update ();
	}
	public override void OnButtonPressed (Transform iTransform)
	{
		string l_name = iTransform.name.Replace( "Button", string.Empty );
		// The match uses the full transform name, not the stripped one, so the buttons must be
		// named exactly ButtonBack or ButtonNext.
		if( iTransform.name == "ButtonBack" )
		{
			GameManager.BackToStatus( this );
		}
		if( iTransform.name == "ButtonNext" )
		{
			GameManager.BackToStatus( this );
		}
	}
	public override void OnPreShow ()
	{

	}
	public override void OnPostShow ()
	{

	}

}
