using UnityEngine;

/// <summary>
/// Counts a number up on its label, stepping once per frame, and fires OnCalculated once when the
/// count reaches its end.
/// </summary>
public class CountupText : MonoBehaviour
{
	public exSpriteFont textLabel;
	public System.Action OnCalculated;
	int mValue;
	int mTo;
	int mDeltaSpan;
	bool mUpdate = false;

	public void SetText(int iFrom, int iTo)
	{
		mValue = iFrom;
		mTo = iTo;
		// Aims to finish in about 60 frames, at least 1 a frame.
		mDeltaSpan = Mathf.Max(1, (iTo - iFrom) / 60);
		textLabel.text = iFrom.ToString();
		mUpdate = true;
	}

	void Update()
	{
		if (mUpdate) {
			mValue += mDeltaSpan;
			if (mValue >= mTo) {
				mValue = mTo;
				mUpdate = false;
			}
			textLabel.text = mValue.ToString();
			if (!mUpdate && OnCalculated != null) {
				OnCalculated();
			}
		}
	}
}
