/*
 * A column wall with hit points that reacts to damage with a tint flash, a sound chosen by Level
 * and sprite states chosen by remaining life. When HP runs out it plays Dead and may show the
 * potion tutorial hint. OnDeadFinished marks the wall broken and Recovery restores it.
 * WallGenerator sets Column and Level and subscribes to OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class WallController : MonoBehaviour {
    public float MaxHP;

    public float CurrentHP;

    public int Level;

    public bool IsBroken;

    public int Column;

    private exSpriteAnimation mSpriteAnimation;

    public event WallDestory OnDestroy;

	// Use this for initialization
	void Start () 
    {
        // HP is filled here, so MaxHP must already be set when the wall starts.
        CurrentHP = MaxHP;
        mSpriteAnimation = GetComponent<exSpriteAnimation>();
        mSpriteAnimation.Play("State001");
	}

    public void Damage(float iStrength)
    {
        CurrentHP -= iStrength;
        // The ratio is taken after the subtraction. With MaxHP 100, 25 HP left gives 0.25 and
        // plays Damage002, and 50 left plays Damage001. At 0.7 or above the sprite is unchanged.
        float LifeRatio = CurrentHP / MaxHP;
        // Flashes a pink tint. FixColor sets the colour to grey 0.2 seconds later.
        renderer.material.SetColor("_Color", new Color(1f, 0.7f, 0.7f, 1f));
        StartCoroutine(FixColor());
        SoundController.Vibe();
        if (CurrentHP <= 0)
        {
            // IsBroken is only set by OnDeadFinished. Until then the death sound can play again,
            // but the IsPlaying("Dead") check below stops the animation and hint from repeating.
            if(!IsBroken)
            {
                if (Level == 1)
                    SoundController.PlaySE(SEClips.SLIME_END);
                else if (Level == 2)
                    SoundController.PlaySE(SEClips.GOLEM_END);
                else if (Level == 3)
                    SoundController.PlaySE(SEClips.MONOLITH_END);

                if (!mSpriteAnimation.IsPlaying("Dead"))
                {                    
                    mSpriteAnimation.Play("Dead");
                    GUIFace.ShowWarning();

                    // The potion hint appears only while no arrow exists. It blocks the puzzle
                    // colliders, removes the message after 5 seconds and attaches a clicking hand
                    // to this wall.
                    if (GameManager.sInstance.ShowPotion && PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow == null)
                    {
                        Debug.Log("ShowPotion");
                        PlayerController.sInstance.PuzzleGenerator.MessageBox = (GameObject)Instantiate(Resources.Load("StepMessage"));
                        PlayerController.sInstance.PuzzleGenerator.MessageBox.GetComponentInChildren<exSpriteFont>().text = GameString.GetString("TUTO_21");
                        PlayerController.sInstance.PuzzleGenerator.SetItemCollider(false);
                        PlayerController.sInstance.PuzzleGenerator.Invoke("DestoryMessageBox", 5f);
                        PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow = (GameObject)Instantiate(Resources.Load("Hand"));
                        PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.parent = transform;
                        // The hand is placed at a fixed world position, not relative to the wall.
                        PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.position = new Vector3(-180, 330, -700);
                        PlayerController.sInstance.PuzzleGenerator.ShowPotionArrow.transform.GetChild(0).animation.Play("AnimateArrowClick");
                    }
                }
            }
        }
        else
        {
            if (Level == 1)
                SoundController.PlaySE(SEClips.SLIME_DAMAGE);
            else if (Level == 2)
                SoundController.PlaySE(SEClips.GOLEM_DAMAGE);
            else if (Level == 3)
                SoundController.PlaySE(SEClips.MONOLITH_DAMAGE);

            if (LifeRatio < 0.3f)
            {
                mSpriteAnimation.Play("Damage002");
            }
            else if (LifeRatio < 0.7f)
            {
                mSpriteAnimation.Play("Damage001");
            }
        }
    }

    public void Recovery()
    {
        CurrentHP = MaxHP;
        renderer.material.SetColor("_Color", new Color(1f, 0.7f, 0.7f, 1f));
        StartCoroutine(FixColor());
        mSpriteAnimation.Play("State001");
        // Moving back to the local origin undoes the z offset of 100 set by OnDeadFinished.
        transform.localPosition = Vector3.zero;
        IsBroken = false;

        // Every enemy is told which column has been restored.
        foreach (EnemyController enemy in PlayerController.sInstance.EnemyGenerator.EnemyList)
        {
            enemy.BackToWall(Column);
        }
        SoundController.PlaySE(SEClips.HEAL_WALL);
    }

    private IEnumerator FixColor()
    {
        yield return new WaitForSeconds(0.2f);
        renderer.material.SetColor("_Color", Color.gray);
    }

    public void OnDeadFinished()
    {
        // Marks the wall broken and pushes it 100 along z; Recovery undoes both.
        IsBroken = true;
        transform.localPosition = new Vector3(0, 0, 100);
    }
}
