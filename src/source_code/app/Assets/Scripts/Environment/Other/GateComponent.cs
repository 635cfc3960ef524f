/*
 * Drives a two-leaf gate through legacy Animation clips. It opens when a collider with a
 * configured tag enters the trigger, if openAutomatically is set. It closes when such a collider
 * exits, if closeAutomatically is set. Open and Close are public and also toggle the
 * NavMeshObstacle, so navigation agents are blocked only while the gate is shut. The opened flag
 * makes repeated Open or Close calls do nothing.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshObstacle))]
public class GateComponent : MonoBehaviour
{
	[SerializeField]
	private bool openAutomatically = true;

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

	private NavMeshObstacle navMeshObstacle;

	/// <summary>
	/// Defaults to one entry holding the enum's first value; entries are compared by their enum
	/// names.
	/// </summary>
	[SerializeField]
	private Tags[] tags = new Tags[1];

	private void Start()
	{
		// If either leaf is unassigned, both are looked up by child name, which replaces any leaf
		// that was already set.
		if (this.rightGate == null || this.leftGate == null)
		{
			this.leftGate = this.transform.FindChild("Str_Portal_Left_Model").gameObject;
			this.rightGate = this.transform.FindChild("Str_Portal_Right_Model").gameObject;
		}
		this.navMeshObstacle = base.GetComponent<NavMeshObstacle>();
		this.rightGateAnimation = this.rightGate.GetComponent<Animation>();
		this.leftGateAnimation = this.leftGate.GetComponent<Animation>();
	}

	private void OnTriggerEnter(Collider col)
	{
		if (this.CheckTags(col.tag) && this.openAutomatically)
		{
			this.Open();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (this.CheckTags(col.tag) && this.closeAutomatically)
		{
			this.Close();
		}
	}

	/// <summary>
	/// Matches the collider's tag against each configured enum name; an empty array matches
	/// nothing.
	/// </summary>
	private bool CheckTags(string tag)
	{
		for (int i = 0; i < this.tags.Length; i++)
		{
			if (tag == this.tags[i].ToString())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Speed is reset to 1 because Close leaves it at -1. Missing clips or animations are only
	/// logged, and the gate still counts as open with its obstacle off.
	/// </summary>
	public void Open()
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
				Debug.LogError("[GateComponent] rightGateAnimation or rightGateAnimationName is null!", this);
			}
			if (this.leftGateAnimation != null && this.leftGameAnimationName != null)
			{
				this.leftGateAnimation[this.leftGameAnimationName.name].speed = 1f;
				this.leftGateAnimation.CrossFade(this.leftGameAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponent] leftGateAnimation or leftGameAnimationName is null!", this);
			}
			if (this.navMeshObstacle != null)
			{
				this.navMeshObstacle.enabled = false;
			}
			this.opened = true;
		}
	}

	/// <summary>
	/// Closing plays the opening clip backwards: time jumps to the clip's end and speed becomes -1.
	/// The leaves therefore retrace the open motion over the same 0.5 s crossfade.
	/// </summary>
	public void Close()
	{
		if (this.isOpen())
		{
			if (this.rightGateAnimation != null && this.rightGateAnimationName != null)
			{
				this.rightGateAnimation[this.rightGateAnimationName.name].time = this.rightGateAnimation[this.rightGateAnimationName.name].length;
				this.rightGateAnimation[this.rightGateAnimationName.name].speed = -1f;
				this.rightGateAnimation.CrossFade(this.rightGateAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponent] rightGateAnimation or rightGateAnimationName is null!", this);
			}
			if (this.leftGateAnimation != null && this.leftGameAnimationName != null)
			{
				this.leftGateAnimation[this.leftGameAnimationName.name].time = this.leftGateAnimation[this.leftGameAnimationName.name].length;
				this.leftGateAnimation[this.leftGameAnimationName.name].speed = -1f;
				this.leftGateAnimation.CrossFade(this.leftGameAnimationName.name, 0.5f);
			}
			else
			{
				Debug.LogError("[GateComponent] leftGateAnimation or leftGameAnimationName is null!", this);
			}
			if (this.navMeshObstacle != null)
			{
				this.navMeshObstacle.enabled = true;
			}
			this.opened = false;
		}
	}

	public bool isOpen()
	{
		return this.opened;
	}
}
