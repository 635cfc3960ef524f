/*
 * Turns off the animator, capsule collider, audio source, optional behavior tree and child
 * colliders while IsFarAwayFromCamera reports true, and turns them back on once it doesn't.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class OtimizationComponent : CoreBehaviour {
	
	bool inactiveComponents;
	Animator anim;
	CapsuleCollider col;
	AudioSource audioSource;
    BehaviorTree behaviorTree;
	List<Collider> collidersInChildren;
    
	private void Start () {
		inactiveComponents = false;
		anim = this.GetComponent<Animator>();
		col = this.GetComponent<CapsuleCollider>();
		audioSource = this.GetComponent<AudioSource>();
        behaviorTree = this.GetComponent<BehaviorTree>();
		
		// GetComponentsInChildren also returns this object's own colliders, so the capsule
		// collider is in this list as well.
		collidersInChildren = new List<Collider>(transform.GetComponentsInChildren<Collider>());
	}
	
	private void FixedUpdate() {
		if(IsFarAwayFromCamera()) {
			// The flag means components are toggled only when the state changes, not on every
			// physics step.
			if(!inactiveComponents) {
				inactiveComponents = true;
								
				anim.enabled = false;
				col.enabled = false;
				audioSource.enabled = false;
                if(behaviorTree != null) {
				    behaviorTree.enabled = false;
                }
				
				foreach(Collider c in collidersInChildren) {
					c.enabled = false;
				}
			}
		} else {
			if(inactiveComponents) {
				inactiveComponents = false;
								
				anim.enabled = true;
				col.enabled = true;
				audioSource.enabled = true;
			    if(behaviorTree != null) {
                    behaviorTree.enabled = true;
                }

			    foreach (Collider c in collidersInChildren) {
					c.enabled = true;
				}
			}
		}
	}
		
}
