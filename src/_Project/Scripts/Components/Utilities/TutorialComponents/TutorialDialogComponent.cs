/*
 * Fades a tutorial label in with TweenAlpha and schedules its fade-out after 4 seconds, or after a
 * given time in openNew.
 */
using UnityEngine;
using System;

public class TutorialDialogComponent : MonoBehaviour {

	[SerializeField]
	private UILabel label;
	private TweenAlpha alpha;

	// Use this for initialization
	private void Start () 
	{
		// Assigned in Start, so open, openNew and close only work after Start has run.
		alpha = GetComponent<TweenAlpha>();
	}

	public void open(string text)
	{
        // Text that already contains NGUI's [-] colour terminator is used as is; any other text is
        // wrapped in a colour tag.
        label.text = (!text.Contains("[-]")) ? "[000000]" + text + "[-]": text;
        alpha.enabled = true;
        alpha.PlayForward();

        TransformUtils.waitForSeconds(close, 4, this);
	}

    public void openNew(string text, float time)
    {
        label.text = (!text.Contains("[-]")) ? "[000000]" + text + "[-]" : text;
        alpha.enabled = true;
        alpha.PlayForward();

        TransformUtils.waitForSeconds(close, time, this);
    }

	public void close()
	{
		alpha.enabled = true;
		alpha.PlayReverse();
	}
}
