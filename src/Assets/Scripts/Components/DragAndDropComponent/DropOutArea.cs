using UnityEngine;

/// <summary>
/// Component with no behaviour of its own; onRelease is a public entry point others can call.
/// </summary>
public class DropOutAreaComponent : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void onRelease()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
