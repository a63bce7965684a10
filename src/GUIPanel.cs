/*
 * Base for sliding panels: Show and Hide only set a moving state and call the pre hook, and Update
 * eases the panel toward its resting or off-screen position. When close enough it snaps or
 * deactivates, settles into a STAY state and calls the post hook. The off-screen point is the
 * start position moved MoveDelta against the transition direction.
 */
using UnityEngine;

public class GUIPanel : GUIController
{
	public enum GUIMoveDeltaMode{
		SCREEN,
		VALUE,
	
	}
	
	public enum GUIPanelState{
		STAY_SHOW, //静止状態
		STAY_HIDE,
		HIDE, //移動中
		ANIMATE_HIDE,
		SHOW,
		ANIMATE_SHOW,
	}

	//Instance variable
	public GUIPanelTransition transition;
	public GUIMoveDeltaMode MoveDeltaMode = GUIMoveDeltaMode.SCREEN;
	public float MoveDelta 	= 0;
	public bool InputActive = true;
	public float MoveSpeed 	= 1f;
	public float Threshold 	= 10f;
	public bool DeactiveOnHide = true;
	private float mTime;
	/// <summary>
	/// Resting on-screen position, recorded in Start before any offset.
	/// </summary>
	Vector3 mStartPosition;

	public GUIPanelState InitialState = GUIPanelState.STAY_SHOW;

	public GUIPanelState mPanelState = GUIPanelState.STAY_SHOW;

	public virtual void Start(){
		mStartPosition = transform.localPosition;
		// A panel whose InitialState is HIDE starts off-screen and, if DeactiveOnHide, inactive.
		if (InitialState == GUIPanelState.HIDE) {
			// Uses the inspector MoveDelta, since the screen-size value is only assigned further
			// down.
			transform.localPosition = mStartPosition + GetDirection() * MoveDelta * -1f;
			if (DeactiveOnHide) {
				gameObject.SetActiveRecursively(false);
			}
			mPanelState = GUIPanelState.STAY_HIDE;
		}
		
		if (MoveDeltaMode == GUIMoveDeltaMode.SCREEN) {
			if (transition == GUIPanelTransition.DOWN || transition == GUIPanelTransition.UP) {
				// In SCREEN mode the slide distance is a full screen height or width, depending on
				// the axis.
				MoveDelta = Screen.height;
			}
			if (transition == GUIPanelTransition.LEFT || transition == GUIPanelTransition.RIGHT) {
				MoveDelta = Screen.width;
			}
		}
	}

	public virtual void OnShow(){

	}

	public void Hide ()
	{
		mPanelState = GUIPanelState.HIDE;
		OnPreHide();
	}
	public void Show ()
	{
		// Activated first, because an inactive object gets no Update to animate the slide.
		gameObject.SetActiveRecursively(true);
		mPanelState = GUIPanelState.SHOW;
		OnPreShow ();
	}
	
	public virtual void OnPreShow ()
	{
		
	}
	public virtual void OnPostShow ()
	{
		
	}
	
	public virtual void OnPreHide ()
	{
		
	}
		public virtual void OnPostHide ()
	{
		
	}
	public void Toggle ()
	{
		// Panels still sliding ignore Toggle; only the two STAY states react.
		if (mPanelState == GUIPanelState.STAY_SHOW) {
			Hide ();
		} else if (mPanelState == GUIPanelState.STAY_HIDE) {
			Show ();
		}
	}

	public Vector3 GetDirection(){
		if (transition == GUIPanelTransition.DOWN)  return Vector3.down;
		if (transition == GUIPanelTransition.UP)    return Vector3.up;
		if (transition == GUIPanelTransition.LEFT)  return Vector3.left;
		if (transition == GUIPanelTransition.RIGHT) return Vector3.right;
		return Vector3.zero;
	}

	public override void Update ()
	{
		// Input handling is skipped while InputActive is false, but the slide animation still
		// runs.
		if (InputActive) base.Update ();
		

		if (mPanelState == GUIPanelState.HIDE) {
			
			Vector3 aOverScreenPosition = mStartPosition + GetDirection() * MoveDelta * -1f;
			// Each frame covers deltaTime times MoveSpeed of the remaining gap, e.g. about 1.6
			// percent at 60 fps with speed 1, so it never arrives exactly and Threshold ends the
			// slide.
			gameObject.transform.localPosition = Vector3.Lerp (transform.localPosition, aOverScreenPosition, Time.deltaTime * MoveSpeed);
			
			if (gameObject.active) {
				if ((gameObject.transform.localPosition - aOverScreenPosition).magnitude < Threshold) {
					if (DeactiveOnHide) {
						gameObject.SetActiveRecursively(false);
					}
					mPanelState = GUIPanelState.STAY_HIDE;
					OnPostHide();
				}
			}
		} else if (mPanelState == GUIPanelState.SHOW) {

			gameObject.transform.localPosition = Vector3.Lerp (transform.localPosition, mStartPosition, Time.deltaTime * MoveSpeed);
			
			if ((gameObject.transform.localPosition - mStartPosition).magnitude < Threshold) {
				// Snapped to the exact start so repeated shows do not drift.
				gameObject.transform.localPosition = mStartPosition;
				mPanelState = GUIPanelState.STAY_SHOW;
				OnPostShow ();
			}
		}
	}
}
