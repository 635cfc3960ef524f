using UnityEngine;

public class FollowCursorComponent : MonoBehaviour
{
	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
         
        // The mouse position has z 0, so the point is taken at zero depth from the camera that
        // renders layer 0.
        transform.position = NGUITools.FindCameraForLayer(0).ScreenToWorldPoint(Input.mousePosition);
    }
}
