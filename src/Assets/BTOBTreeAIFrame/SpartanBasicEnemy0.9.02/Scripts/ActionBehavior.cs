/*
 * Base for enemy action behaviours: setTarget stores a target object and caches the Character and
 * controller components of both this object and the target.
 */
using UnityEngine;


[RequireComponent(typeof(AbstractCharacterController))]
public abstract class ActionBehavior : CoreBehaviour {
    #region Fields
    public Character character;
    protected AbstractCharacterController characterController;
    public GameObject target;
    protected AbstractCharacterController targetController;
	#endregion

	#region Methods
	public void setTarget(GameObject tgt)
	{
		this.target = tgt;
		character = gameObject.GetComponent<Character>();
		characterController = gameObject.GetComponent<CharacterBaseController>();
		
		// tgt must not be null, since its controller is read here.
		targetController = target.GetComponent<CharacterBaseController>();
	}
	
	#endregion
}
