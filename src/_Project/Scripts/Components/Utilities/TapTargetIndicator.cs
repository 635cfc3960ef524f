/*
 * Drives the tap-target cursor's Animator through two bools. cursor_dodge is cleared when
 * SetNormalColor gets true and set otherwise. cursor_fadeout plays the end animation, which also
 * starts when the player's object enters this trigger.
 */
using UnityEngine;


public class TapTargetIndicator : MonoBehaviour {

	private Animator animator;
	
	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void SetNormalColor(bool normal)
	{
		if(normal)
		{
			animator.SetBool("cursor_dodge", false);
		}
		else
		{
			animator.SetBool("cursor_dodge", true);
		}
	}

	public void PlayStartAnimation()
	{
		animator.SetBool("cursor_fadeout", false);
	}
	public void PlayEndAnimation()
	{
		animator.SetBool("cursor_fadeout", true);
	}

	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == PlayerController.Instance.gameObject )
		{
			PlayEndAnimation();
		}
	}
}
