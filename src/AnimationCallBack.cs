/*
 * Calls a configured method on a target object when Callback is invoked with an index into the
 * CallBack array.
 */
using UnityEngine;

public class AnimationCallBack : MonoBehaviour 
{
    public AnimationCallBackParameters[] CallBack;

    public void Callback(int index)
    {
        // When the parameter is empty, the method is sent with no argument. Otherwise the string
        // is passed as the single argument.
        if(string.IsNullOrEmpty(CallBack[index].Parameter))
        {
            CallBack[index].Target.SendMessage(CallBack[index].Method);
        }
        else
        {
            CallBack[index].Target.SendMessage(CallBack[index].Method, CallBack[index].Parameter);
        }
    }
}

[System.Serializable]
public class AnimationCallBackParameters
{
    public GameObject Target;
    public string Method;
    public string Parameter;
}
