using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turns single touches or left-mouse input into button presses and scroll events for objects under
/// this transform.
/// </summary>
public class GUIController : MonoBehaviour {
	public LayerMask GUILayerMask;
	public bool ScrollDetect;
	Transform mTouchStartObject;
	Vector2 mTouchStartPosition;
	Stack<Vector2> mTouchPositionList;
	
	static int SCROLL_SAMPLING_RATE = 20;

	//入力
	public virtual void Update () {
		//TouchPhase:
		//Begin 最初に触ったフレーム
		//Stationary 触ってるけど移動なし
		//Moved 移動
		//Ended したときのフレーム
		
		const TouchPhase NotFound = TouchPhase.Stationary;
		// Stationary stands for "no input this frame", so a real stationary touch looks the same
		// as no touch.
		TouchPhase touchState = NotFound;
		Vector2 touchPosition = Vector2.zero;
		// Multi-touch is ignored. Mouse input below overrides the touch when both happen.
		if(Input.touchCount == 1) {//タッチの押下
			touchState = Input.GetTouch(0).phase;
			touchPosition = Input.GetTouch(0).position;
		}
		//タッチ入力(エディタ用)
		if(Input.GetMouseButtonDown(0)) {
			touchState = TouchPhase.Began;
			touchPosition = Input.mousePosition;
		}
		else if(Input.GetMouseButtonUp(0)) {
			touchState = TouchPhase.Ended;
			touchPosition = Input.mousePosition;
		}
		else if(Input.GetMouseButton(0)) {
			touchState = TouchPhase.Moved;
			touchPosition = Input.mousePosition;
		}
		
		if(touchState == TouchPhase.Ended || touchState == TouchPhase.Began) {
			// A new press forgets the object of the last one.
			if(touchState == TouchPhase.Began) mTouchStartObject = null;
			RaycastHit hit;
			Ray ray = Camera.mainCamera.ScreenPointToRay(touchPosition);
			if(Physics.Raycast(ray, out hit, float.MaxValue, GUILayerMask)) {	
				if(touchState == TouchPhase.Began) {
					// A press counts only when Began and Ended hit the same child of this panel,
					// and the object is not tagged ButtonDisable.
					if(hit.transform.IsChildOf(transform)){
						mTouchStartObject = hit.transform;
						
						if(mTouchStartObject.gameObject.tag == "Button"){
							// Button tint while pressed. Release restores 0.5 grey.
							mTouchStartObject.renderer.material.SetColor("_Color",new Color(0.75f,0.75f,0.75f,1.0f));
						}
					}
				}
				else if(mTouchStartObject != null
					 && mTouchStartObject.gameObject.tag != "ButtonDisable"
					 && mTouchStartObject == hit.transform) {
					OnButtonPressed(hit.transform);
				}
			}
			
			if(touchState == TouchPhase.Ended && mTouchStartObject != null && mTouchStartObject.gameObject.tag == "Button"){
				mTouchStartObject.renderer.material.SetColor("_Color",new Color(0.5f,0.5f,0.5f,1.0f));
			}
		}
		
		if(ScrollDetect) {
			if(mTouchPositionList == null) {
				mTouchPositionList = new Stack<Vector2>();
			}
			
			// With no input the start position resets, so the first move after a press begins from
			// the Began position. A touch held still moves by zero.
			if(touchState == TouchPhase.Stationary && Input.touchCount != 1) {
				mTouchStartPosition = Vector2.zero;
			} else if(touchState == TouchPhase.Began) {
				mTouchStartPosition = touchPosition;
				// A new touch reports a zero scroll first, which ends any scroll still running.
				OnScrollFinished(Vector2.zero);
			} else if(touchState == TouchPhase.Ended) {
				Vector2 mean = Vector2.zero;
				foreach(Vector2 pos in mTouchPositionList) {
					mean += pos;
				}
				if(mTouchPositionList.Count > 0) {
					// The release velocity is the average of all deltas sampled during the drag,
					// and the count is always checked above zero first.
					mean = mean / mTouchPositionList.Count;
				}
				
				OnScrollFinished(mean);
				mTouchPositionList.Clear();
			} else {
				float offsetDistance = 30f;
				// Dragging more than 30 pixels in one frame cancels the pending button press and
				// restores its grey.
				if((mTouchStartPosition - touchPosition).magnitude > offsetDistance) {
					if(mTouchStartObject != null && mTouchStartObject.gameObject.tag == "Button"){
						mTouchStartObject.renderer.material.SetColor("_Color",new Color(0.5f,0.5f,0.5f,1.0f));
					}
					mTouchStartObject = null;
				}
				Vector2 delta = mTouchStartPosition - touchPosition;
				OnScroll(touchPosition, delta);
				mTouchStartPosition = touchPosition;
			
				mTouchPositionList.Push(delta);
				if(mTouchPositionList.Count > SCROLL_SAMPLING_RATE) {
					Vector2 v = mTouchPositionList.Peek();
				}
			}
		}
		
		// GetKeyDown fires once a press, however long the key is held.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnEscape();
		}
	}

	public virtual void OnButtonPressed(Transform iTransform) {
	}

	public virtual void OnEscape() {
	}
	
	public virtual void OnScroll(Vector2 currentPosition, Vector2 deltaPosition) {
	}

	public virtual void OnScrollFinished(Vector2 deltaPosition) {
	}
}
