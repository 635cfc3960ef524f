/*
 * Trigger component that sets playerEnter to true once a collider whose root is tagged Player
 * stays inside it; this class never clears the flag.
 */
using UnityEngine;

public class GuardTriggerComponent : MonoBehaviour
{
    [SerializeField]
    private bool playerEnter;

	public GuardTriggerComponent () {}

    void OnTriggerStay(Collider c)
    {
        if(c.transform.root.tag.Equals(Tags.Player.ToString()))
            playerEnter = true;
        
        Debug.Log(c.tag);
    }

    public bool isPlayerEnter()
    {
        return playerEnter;
    }
}
