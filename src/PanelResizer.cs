/*
 * Once at wake, sets the root camera's orthographic size to half the screen height, using integer
 * division (1080 gives 540). It scales the object by the aspect ratio plus 0.4, shifts it up by
 * that size times one less than the factor, then removes itself.
 */
using UnityEngine;

/// <summary>
/// ウィンドウサイズに応じてウィンドウのサイズをリサイズする
/// </summary>
public class PanelResizer : MonoBehaviour {

    public float AdjustMentSize = 0.05f;

	// Use this for initialization
	void Awake () {
        this.transform.root.camera.orthographicSize = Screen.height / 2;
		float aspect = (float)Screen.width / (float)Screen.height;
        aspect += 0.4f;
        var scale = gameObject.transform.localScale;
        gameObject.transform.localScale = new Vector3(aspect*scale.x, aspect*scale.y, 1);

        var offsetY = this.transform.root.camera.orthographicSize*(aspect-1);
        this.transform.Translate(0, offsetY , 0);
		
        Destroy(this);
	}
}
