using UnityEngine;

public class GUIHonorPanel : GUIPanel {

	public exSpriteFont LabelHonor;
	public HonorName HonorNameLabel;
	
	// Use this for initialization
	public override void Start () {
		base.Start();
		HonorNameLabel = GetComponent<HonorName>();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}
	/// <summary>
	/// Resets the honor name every time the panel is shown, so it reflects the current state.
	/// </summary>
	public override void OnPreShow ()
	{
		base.OnPreShow ();
		HonorNameLabel.Reset();
	}
}
