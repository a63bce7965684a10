using UnityEngine;


public class SampleGameString : MonoBehaviour
{
   

    // Use this for initialization
    void Start()
    {

       // Selects string table index 1 when this object starts.
       GameString.SetIndex(1);

    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
