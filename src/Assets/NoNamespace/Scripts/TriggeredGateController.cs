/*
 * Opens the attached gate after a delay once every listed pressure plate is activated and every
 * listed enemy is dead, rechecking all of them whenever a plate is pressed or an enemy dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent (typeof (GateComponent))]
public class TriggeredGateController : MonoBehaviour
{
	[SerializeField]
	private float delay;
	[SerializeField]
	private PressurePlateComponent[] pressurePlates;
	[SerializeField]
	private EnemyComponent[] enemies;
	
	private GateComponent gate;
	
	private void Awake ()
	{
		gate = GetComponent<GateComponent>();
		for(int i = 0; i < this.pressurePlates.Length; i++)
		{
			this.pressurePlates[i].OnPressed += UnlockGate;
		}
		
		for(int i = 0; i < this.enemies.Length; i++)
		{
			this.enemies[i].OnDeathAction += UnlockGate;
		}
	}
	
	public void UnlockGate ()
	{
		bool allActivated = true;
		// Every event rechecks all plates and enemies, so the order in which they are completed
		// does not matter.
		for(int i = 0; i < this.pressurePlates.Length; i++)
		{
			if(!this.pressurePlates[i].IsActivate)
				allActivated = false;
		}
		
		for(int i = 0; i < this.enemies.Length; i++)
		{
			if(!this.enemies[i].IsDead())
				allActivated = false;
		}
		
		if(allActivated)
		{
			StartCoroutine(OpenGate());
		}
	}
	
	public IEnumerator OpenGate ()
	{
		yield return new WaitForSeconds(this.delay);
		this.gate.Open();
	}
}
