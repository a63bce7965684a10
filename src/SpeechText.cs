/*
 * Types text onto a sprite-font label one step at a time, at most once per CharacterTimeSpan
 * seconds, and sets IsFinished after the whole text has shown.
 */
using UnityEngine;
public class SpeechText : MonoBehaviour
{
	public float CharacterTimeSpan = 0.03f;
	private exSpriteFont textLabel;
	string mText;
	private float mTimeSpan;
	int mTextIndex = 0;
	public bool IsFinished;

	void Start ()
	{
		textLabel = GetComponent<exSpriteFont>();
		mTimeSpan = Time.time;
		mTextIndex = 0;
		IsFinished = false;
	}

	public void SetText( string iText )
	{
		mText = iText;
		mTextIndex = 0;
		mTimeSpan = Time.time;
		IsFinished = false;
	}

	public void Update()
	{
		if( textLabel == null )
		{
			return;
		}
		if ( mText != null && mText.Length > 0 && Time.time - mTimeSpan > CharacterTimeSpan ) {
			// The index runs up to the full length: "abc" shows "", "a", "ab" and "abc", then
			// finishes on the next step.
			if( mTextIndex <= mText.Length ) {
				mTimeSpan = Time.time;
				textLabel.text = mText.Substring( 0, mTextIndex );
				mTextIndex++;
			}else {
				IsFinished = true;
			}
		}
	}
}
