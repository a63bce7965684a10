/*
 * At start, fills the attached sprite-font label with the game string looked up by StringID.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteFont))]
public class TextImporter : MonoBehaviour
{
	public string StringID;
	exSpriteFont mExSpriteFont;

	// Use this for initialization
	void Start ()
	{
		mExSpriteFont = GetComponent<exSpriteFont>();
		mExSpriteFont.text = GameString.GetString( StringID );
	}
}
