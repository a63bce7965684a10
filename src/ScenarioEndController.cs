/*
 * Panel for the end of a scenario: it plays the win music, tints its base and shows the end
 * message for Scenario. Once the message has finished, a button press sets Phase 1, and the panel
 * then slides upward at 600 units per second. Past y 1300 it shows the speech panel with the
 * matching opening message and destroys itself.
 */
using UnityEngine;

public class ScenarioEndController : GUIPanel
{
    public int MessageIndex = 1;
    public SpeechText MaouMessageText;
    public exSpriteAnimation PlayerAnimation;
    public GameObject Base;
    public GameObject CurtainFoot;
    public int Phase = 0;
    public float mDeltaTime = 0;
    public int Scenario = 1;
    
    public Color StartColor;

    // Use this for initialization
    void Start () {
        SoundController.PlayBGM(BGMClips.WIN);

        transform.FindChild("Base").renderer.material.SetColor("_Color",StartColor);
        mDeltaTime = Time.time;
        MaouMessageText.SetText(GameString.GetString("SCENARIO_END_"+Scenario));
    }

    // Update is called once per frame
    void Update () {
        base.Update();

        // Copies the base colour to the curtain every frame so the two stay matched during the
        // slide.
        CurtainFoot.renderer.material.SetColor("_Color",Base.renderer.material.GetColor("_Color"));

        if (Phase == 1)
        {
            transform.Translate(600 * Vector3.up * Time.deltaTime);

            if (transform.position.y > 1300)
            {
                GUIMaouPanel aGui = (GUIMaouPanel) GUIPanelManager.GetPanel("SpeechPanel");
                aGui.MessageText.SetText(GameString.GetString("SCENARIO_OPEN_"+Scenario));
                aGui.IsHandUI = true;
                aGui.Show();
                Destroy(gameObject);
            }
        }


	}

    public override void OnButtonPressed(Transform iTransform)
    {
        base.OnButtonPressed(iTransform);

        // Presses before the message finishes do nothing beyond the base handling.
        if (MaouMessageText.IsFinished)
        {
            Phase = 1;
        }
    }
}
