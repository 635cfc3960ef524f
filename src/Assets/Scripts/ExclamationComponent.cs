/*
 * Shows an exclamation sprite that scales in and follows a target transform through init, and
 * scales back out through finish; inUse keeps either step from running twice in a row.
 */
using System.Collections;
using UnityEngine;

public class ExclamationComponent : MonoBehaviour
{
    /// <summary>
    /// Set by init and cleared by finish; finish only reverses the scale tween and leaves the
    /// sprite enabled.
    /// </summary>
    public bool inUse = false;
    public TweenScale tweenScale;
    public UIFollowTargetCustom followTarget;
    public UISprite sprite;

	// Use this for initialization
	private void Start () {
        tweenScale = GetComponent<TweenScale>();
        followTarget = GetComponent<UIFollowTargetCustom>();
        sprite = GetComponent<UISprite>();
	}

    // Update is called once per frame
    private void Update () {
		
	}

    public void init(Transform target)
    {
        if (!inUse)
        {
            tweenScale.PlayForward();
            followTarget.target = target;
            followTarget.enabled = true;
            this.inUse = true;
            this.sprite.enabled = true;
        }
       
    }
    public void finish()
    {
        if (inUse == true)
        {
            tweenScale.PlayReverse();
            inUse = false;
        }
    }
    private IEnumerator destroyAfterAnimation()
    {
        yield return new WaitForSeconds(tweenScale.duration);
     sprite.enabled = false;
    }
}
