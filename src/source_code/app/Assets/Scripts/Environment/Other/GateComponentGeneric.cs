/*
 * A gate like GateComponent, but it has no NavMeshObstacle and uses a fixed tag set. Any Player,
 * Enemy or NPC collider entering the trigger opens both leaves. Exiting closes them only when
 * closeAutomatically is set; otherwise close does nothing and the gate remains open.
 */
using UnityEngine;

public class GateComponentGeneric : MonoBehaviour
{
	[SerializeField]
	private bool closeAutomatically;

	private bool opened;

	[SerializeField]
	private GameObject rightGate;

	[SerializeField]
	private GameObject leftGate;

	[SerializeField]
	private AnimationClip rightGateAnimationName;

	private Animation rightGateAnimation;

	[SerializeField]
	private AnimationClip leftGameAnimationName;

	private Animation leftGateAnimation;

	private void Start()
	{
		// If either leaf is missing, both are found by child name, overwriting any assigned leaf.
		if (this.rightGate == null || this.leftGate == null)
		{
			this.leftGate = this.transform.FindChild("Str_Portal_Left_Model").gameObject;
			this.rightGate = this.transform.FindChild("Str_Portal_Right_Model").gameObject;
		}
		this.rightGateAnimation = this.rightGate.GetComponent<Animation>();
		this.leftGateAnimation = this.leftGate.GetComponent<Animation>();
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.tag == Tags.Player.ToString() || col.tag == Tags.Enemy.ToString() || col.tag == Tags.NPC.ToString())
		{
			this.open();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.tag == Tags.Player.ToString() || col.tag == Tags.Enemy.ToString() || col.tag == Tags.NPC.ToString())
		{
			this.close();
		}
	}

	/// <summary>
	/// Speed 1 undoes the -1 left by close. The opened flag is set even when an animation is
	/// missing and only logged.
	/// </summary>
	private void open()
	{
		if (!this.isOpen())
		{
			if (this.rightGateAnimation != null && this.rightGateAnimationName != null)
			{
				this.rightGateAnimation[this.rightGateAnimationName.name].speed = 1f;
				this.rightGateAnimation.CrossFade(this.rightGateAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponentGeneric] rightGateAnimation or rightGateAnimationName is null!", this);
			}
			if (this.leftGateAnimation != null && this.leftGameAnimationName != null)
			{
				this.leftGateAnimation[this.leftGameAnimationName.name].speed = 1f;
				this.leftGateAnimation.CrossFade(this.leftGameAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponentGeneric] leftGateAnimation or leftGameAnimationName is null!", this);
			}
			this.opened = true;
		}
	}

	/// <summary>
	/// The closeAutomatically check sits here rather than in OnTriggerExit. The reverse is done by
	/// starting at the clip's end with speed -1.
	/// </summary>
	private void close()
	{
		if (this.isOpen() && this.closeAutomatically)
		{
			if (this.rightGateAnimation != null && this.rightGateAnimationName != null)
			{
				this.rightGateAnimation[this.rightGateAnimationName.name].time = this.rightGateAnimation[this.rightGateAnimationName.name].length;
				this.rightGateAnimation[this.rightGateAnimationName.name].speed = -1f;
				this.rightGateAnimation.CrossFade(this.rightGateAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponentGeneric] rightGateAnimation or rightGateAnimationName is null!", this);
			}
			if (this.leftGateAnimation != null && this.leftGameAnimationName != null)
			{
				this.leftGateAnimation[this.leftGameAnimationName.name].time = this.leftGateAnimation[this.leftGameAnimationName.name].length;
				this.leftGateAnimation[this.leftGameAnimationName.name].speed = -1f;
				this.leftGateAnimation.CrossFade(this.leftGameAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponentGeneric] leftGateAnimation or leftGameAnimationName is null!", this);
			}
			this.opened = false;
		}
	}

	public bool isOpen()
	{
		return this.opened;
	}
}
