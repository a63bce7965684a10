/*
 * Deactivates or destroys its object once the attached animation stops. It also does so once
 * PlayTime seconds have passed since the object was enabled.
 */
using UnityEngine;

public class AnimationHelper : MonoBehaviour
{
    public enum ANIMATION_FINISH
    {
        DEACTIVE,
        DESTROY,
    }

    private float mTime;

    public float PlayTime;

    public ANIMATION_FINISH Finish;

    void OnEnable()
    {
        // The timer restarts on every enable, so a pooled object gets its full PlayTime again.
        mTime = Time.time;
    }

	void Update () 
    {
        // A stopped animation ends the object at once, whatever PlayTime is.
        if(animation.isPlaying == false)
        {
            if (Finish == ANIMATION_FINISH.DEACTIVE)
                gameObject.SetActiveRecursively(false);
            else
                Destroy(gameObject);
        }
        else if(PlayTime != 0)
        {
            // For example, with PlayTime 2 and an enable at t=10, the finish action runs on the
            // first frame after t=12.
            if(Time.time - mTime > PlayTime)
            {
                if (Finish == ANIMATION_FINISH.DEACTIVE)
                    gameObject.SetActiveRecursively(false);
                else
                    Destroy(gameObject);
            }
        }
	}
}
