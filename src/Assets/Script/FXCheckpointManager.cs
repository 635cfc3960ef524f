/*
 * Tracks progress through an ordered list of FX checkpoints and which one the player should reach
 * next. Awake builds a lookup from each checkpoint to its index, neighbours and distance to the
 * previous one. Start selects the first entry, trigger reports advance to the entry after the one
 * triggered, and SetAsNewCheckpoint jumps straight to a given entry. Every change goes through
 * SetCurrentCheckpoint, which updates checkpoint states and raises OnNewFXCheckpoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FXCheckpointManager : MonoBehaviour {

	/// <summary>
	/// Per-checkpoint neighbour data; distanceToPreviousCheckpoint is 0 for the first entry.
	/// </summary>
	private struct FXCheckpointData {
		public FXCheckpoint previousCheckpoint;
		public FXCheckpoint nextCheckpoint;
		public float distanceToPreviousCheckpoint;

		public int index;
	}

	private static FXCheckpointManager instance;

	#region Exposed variables on inspector

	[SerializeField]
	private FXCheckpoint[] fxCheckpoints;

	#endregion

	#region Cached Variables
	
	private FXCheckpoint currentFXCheckpoint;

	private int currentIndex;

	#endregion

	#region Arrow Finder - Optimization Variables

	Dictionary<FXCheckpoint, FXCheckpointData> fxCheckpointDictionary;

	#endregion

	#region Events

	/// <summary>
	/// Listeners receive previous, new and next checkpoints; when the sequence ends they receive
	/// the old current one followed by two nulls.
	/// </summary>
	public Action<FXCheckpoint, FXCheckpoint, FXCheckpoint> OnNewFXCheckpoint;

	#endregion

	#region Property

	public static FXCheckpointManager Instance {
		get {
			return instance;
		}
	}

	public FXCheckpoint CurrentFXCheckpoint {
		get {
			return currentFXCheckpoint;
		}
	}

	#endregion

	#region Unity Functions

	void Awake() {
		// The first instance to wake becomes Instance; OnDestroy clears it only if it still points
		// here.
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning ("[FXCheckpointManager] FXCheckpointManager has multiple instances and it should have only one.", this);
		}

		// Optimization arrow finder
		fxCheckpointDictionary = new Dictionary<FXCheckpoint, FXCheckpointData> ();
		if (fxCheckpoints != null) {
			for(int i = 0; i < fxCheckpoints.Length; i++){
				FXCheckpointData currentData = new FXCheckpointData ();

				currentData.index = i;

				if (i == 0) {
					currentData.previousCheckpoint = null;
					currentData.distanceToPreviousCheckpoint = 0;
				} else {
					currentData.previousCheckpoint = fxCheckpoints[i-1];
					// Distance is between transform positions, so checkpoints at (0,0,0) and
					// (6,0,8) are 10 apart.
					currentData.distanceToPreviousCheckpoint = (fxCheckpoints[i].transform.position-fxCheckpoints[i-1].transform.position).magnitude;
				}
				
				if (i < (fxCheckpoints.Length - 1)) {
					currentData.nextCheckpoint = fxCheckpoints[i+1];
				} else {
					currentData.nextCheckpoint = null;
				}

				// A checkpoint listed twice keeps only its first index and neighbours.
				if (!fxCheckpointDictionary.ContainsKey(fxCheckpoints[i])) {
					fxCheckpointDictionary.Add(fxCheckpoints[i], currentData);
				} else {
					Debug.LogWarning ("[FXCheckpointManager] Trying to add duplicate FXCheckpoint on Dictionary.", this);
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		currentIndex = 0;
		SetCurrentCheckpoint (GetFXCheckpoint (currentIndex));		
	}
	
	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	#endregion

	#region FX Checkpoint Functions

	private FXCheckpoint GetFXCheckpoint(int index)
	{
		FXCheckpoint result;
		if (fxCheckpoints != null) {
			// Indexes at or past the array length log an error and return null.
			if (index < fxCheckpoints.Length) {
				result = fxCheckpoints[index];
			} else {
				Debug.LogError("[FXCheckpointManager] Invalid index given: " + index, this);
				result = null;
			}
		} else {
			Debug.LogError ("[FXCheckpointManager] No FXCheckpoints assigned! Can't get current one.", this);
			result = null;
		}		
		
		return result;
	}

	private void SetCurrentCheckpoint(FXCheckpoint newCheckpoint)
	{
		if (currentFXCheckpoint != newCheckpoint) {		

			if (currentFXCheckpoint != null) {
				FXCheckpointData currentData = fxCheckpointDictionary[currentFXCheckpoint];

				// A checkpoint behind the new index becomes CLOSED; one at or after it, as when
				// SetAsNewCheckpoint moves backward, returns to OPEN.
				if (currentData.index < currentIndex) {
					currentFXCheckpoint.SetState(FXCheckpoint.FXCheckpointState.CLOSED);
				} else {
					currentFXCheckpoint.SetState(FXCheckpoint.FXCheckpointState.OPEN);
				}
			}
			
			// The event fires before currentFXCheckpoint changes, so a handler reading
			// CurrentFXCheckpoint still sees the old one.
			if (OnNewFXCheckpoint != null) {
				if (newCheckpoint != null) {
					FXCheckpointData newData = fxCheckpointDictionary[newCheckpoint];
					OnNewFXCheckpoint(newData.previousCheckpoint, newCheckpoint, newData.nextCheckpoint);
				} 
				// Call event with null reference to new and next FXCheckpoints.
				else {
					OnNewFXCheckpoint(currentFXCheckpoint, null, null);
				}
			} 
			
			currentFXCheckpoint = newCheckpoint;

			if (currentFXCheckpoint != null) {
				currentFXCheckpoint.SetState(FXCheckpoint.FXCheckpointState.CURRENT_TARGET);
			}
		}
	}
	
	public void OnTriggerOfCheckPoint(FXCheckpoint checkpointTriggered)
	{
		// The triggered checkpoint must be in the dictionary, since the indexer throws otherwise.
		// Triggering index 2 makes index 3 current, and triggering an earlier checkpoint moves
		// progress back to the one after it.
		FXCheckpointData currentData = fxCheckpointDictionary[checkpointTriggered];
		currentIndex = currentData.index + 1;		
		
		if (currentIndex < fxCheckpoints.Length) {
			SetCurrentCheckpoint(GetFXCheckpoint(currentIndex));
		} else {			
			Debug.Log("[FXCheckpointManager] All FX checkpoint done.", this);
			SetCurrentCheckpoint(null);
		}		
	}

	/// <summary>
	/// Unlike a trigger, this makes the given checkpoint itself current; unknown ones only log an
	/// error.
	/// </summary>
	public void SetAsNewCheckpoint(FXCheckpoint newCheckpoint)
	{
		int index;
		if (fxCheckpointDictionary.ContainsKey(newCheckpoint)) {
			index = fxCheckpointDictionary[newCheckpoint].index;
		} else {
			index = -1;
		}

		if (index >= 0) {
			currentIndex = index;
			SetCurrentCheckpoint(fxCheckpoints[currentIndex]);
		} else {
			Debug.LogError("[FXCheckpointManager] Could not find FX checkpoint given.", newCheckpoint);
		}
	}

	/// <summary>
	/// Returns 0 for the first checkpoint and for unknown ones, which FXCheckpointController treats
	/// as full progress.
	/// </summary>
	public float GetDistanceToPreviousCheckpoint(FXCheckpoint checkpoint)
	{
		float result;
		if (fxCheckpointDictionary.ContainsKey(checkpoint)) {
			result = fxCheckpointDictionary[checkpoint].distanceToPreviousCheckpoint;		
		} else {
			Debug.LogError("[FXCheckpointManager] Could not find FX checkpoint given on dictionary.", this);
			result = 0;
		}
		return result;
	}

	#endregion
}
