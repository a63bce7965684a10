/*
 * Supplies a random localized message for the lose screen. LoseAdvices is set up in the inspector,
 * and other code reaches this component through the static sInstance.
 */
using UnityEngine;

[System.Serializable]
public class AdviceMessage
{
    public int OpenStage;
    public string MessageID;
    public AdviceMessageType Type;
    public AdviceCharacter Character;
    public string Message;
}

public class AdviceMessages : MonoBehaviour
{
    /// <summary>
    /// This is assigned in Awake, so it can only be used after this component has woken, and the
    /// most recently woken instance wins.
    /// </summary>
    public static AdviceMessages sInstance;

    public AdviceMessage[] LoseAdvices;

    void Awake()
    {
        sInstance = this;
    }

	void Start ()
    {
	    
	}

    public AdviceMessage GetLoseMessage()
    {
        // Random.Range with int arguments excludes the maximum, so any index from 0 to Length-1
        // can be chosen. This requires LoseAdvices to hold at least one entry.
        AdviceMessage adviceMessage = LoseAdvices[UnityEngine.Random.Range(0, LoseAdvices.Length)];
        // The localized text is written into the stored array element itself, so the returned
        // object is that same shared entry.
        adviceMessage.Message = GameString.GetString(adviceMessage.MessageID);

        return adviceMessage;
    }

}
