/*
 * Runs the opening sequence as a phase counter, advanced partly by Update and partly by button
 * presses. Update carries the opening speech through a three-second wait and the AnimateOpening
 * animation to phase 3, then shows the first boss message once the post-logo animation ends.
 * OnButtonPressed leaves phase 3, steps through boss messages in phases 5 to 8, and at phase 9
 * starts the tutorial. Phase 10 scrolls the panel up and destroys it. Outside the tutorial, any
 * press jumps straight to phase 10.
 */
using UnityEngine;
using ex;
using ex2D;
using ex2D.Detail;


/// <summary>
/// オープニングのコントローラ
/// </summary>
public class OpeningController : GUIPanel
{
    /// <summary>
    /// 王様のメッセージ
    /// </summary>
    public SpeechText OpeningSpeechText;

    /// <summary>
    /// 魔王のメッセージ
    /// </summary>
    public SpeechText MaouMessageText;

    /// <summary>
    /// 主人公
    /// </summary>
    public exSpriteAnimation PlayerAnimation;

    /// <summary>
    /// 上の黒背景
    /// </summary>
    public GameObject Base;

    /// <summary>
    /// 下の床
    /// </summary>
    public GameObject CurtainFoot;

    /// <summary>
    /// 現在のフェーズ
    /// </summary>
    public int Phase;

    /// <summary>
    /// フェーズ開始時刻
    /// </summary>
    public float mDeltaTime;

    /// <summary>
    /// メッセージインデックス
    /// </summary>
    public int MessageIndex = 1;

    /// <summary>
    /// Start this instance.
    /// 初期化
    /// </summary>
    private void Start()
    {
        SoundController.PlayBGM(BGMClips.MAOU);
        Transform bg = base.transform.FindChild("Base");
        bg.renderer.material.SetColor("_Color", Color.black);
        OpeningSpeechText.SetText(GameString.GetString("OPENING_000"));
        this.mDeltaTime = Time.time;
    }

    /// <summary>
    /// Update this instance.
    /// 
    /// Phase 説明
    /// 0 : 背景が展開した後テキスト表示はじめ
    /// 1 : 3秒のウェイト
    /// 2 : カーテンを上にあげる
    /// 3 : 主人公の待機完了
    /// 4 : ウェイト
    /// 5 : 魔王の説明文
    /// 6 : 主人公をひっぱる(床と一緒に上にあげる)
    /// 7 : ウェイトなし魔王の説明文
    /// 8 : 主人公をひっぱる(床と一緒に上にあげる)
    /// 9 : あげるやつ完了
    /// 10 : 終わり
    /// </summary>
    private void Update()
    {
        base.Update();
        // Copies the background's current colour onto the floor each frame, so colour changes on
        // Base also show on the floor.
        this.CurtainFoot.renderer.material.SetColor("_Color", this.Base.renderer.material.GetColor("_Color"));

        // The phases are checked in separate ifs in ascending order, so a phase advanced in one
        // block is tested by the later blocks in the same frame.
        if (this.Phase == 0)
        {
            if (this.OpeningSpeechText.IsFinished)
            {
                this.Phase++;
                this.mDeltaTime = Time.time;
            }
        }
        if (this.Phase == 1)
        {
            if ((Time.time - this.mDeltaTime) > 3.0f)
            {
                this.OpeningSpeechText.active = false;
                base.animation.Play("AnimateOpening");
                this.Phase++;
                this.mDeltaTime = Time.time;
            }
        }
        if (this.Phase == 2)
        {
            if (!base.animation.isPlaying)
            {
                SoundController.PlaySE(SEClips.BOYOYON);
                SoundController.PlayBGM(BGMClips.STATUS);
                this.Phase++;
            }
        }
        if (this.Phase == 4)
        {
            if (!base.animation.isPlaying)
            {
                // MessageIndex starts at 1 because Start uses OPENING_000, and {0:000} pads it, so
                // index 1 reads OPENING_001.
                this.MaouMessageText.SetText(GameString.GetString(string.Format("OPENING_{0:000}", this.MessageIndex)));
                this.Phase++;
                this.MessageIndex++;
            }
        }

        if( this.Phase == 10 )
        {
            // Rises 600 units per second and is destroyed once its world y passes 1300.
            this.transform.Translate( 600f * Vector3.up*Time.deltaTime );
            if( this.transform.position.y > 1300)
            {
                GameObject.Destroy(this.gameObject);
            }
        }
    }

    public override void OnButtonPressed(Transform iTransform)
    {
        base.OnButtonPressed(iTransform);

        // Outside the tutorial, a press sets phase 10 and returns to status, and the later checks
        // then find phase 10 and do nothing.
        if( !GameManager.sInstance.Tutorial )
        {
            this.Phase = 10 ;
            GameManager.BackToStatus(null);
        }

        // Phase 3 is left only by a button press, and the phase 4 block in Update waits for this
        // animation to finish.
        if (this.Phase == 3)
        {
            this.Phase++;
            base.animation.Play("AnimateOpeningAfterLogo");
            this.PlayerAnimation.Play("Back");
            this.MaouMessageText.SetText(string.Empty);
        }
        //以下メッセージ送り
        if( 5 <= this.Phase && this.Phase < 9 )
        {
            // A press while a message is still being revealed is ignored, so each line must finish
            // first.
            if( this.MaouMessageText.IsFinished )
            {
                this.MaouMessageText.SetText(GameString.GetString(string.Format("OPENING_{0:000}", this.MessageIndex)));
                this.Phase++;
                this.MessageIndex++;
            }
            // The press that moves phase from 8 to 9 also moves it to 10 and starts the tutorial
            // in the same call.
            if( this.Phase == 9 )
            {
                this.Phase++;
                GameManager.sInstance.StartTutorial();
            }
        }
    }
}
