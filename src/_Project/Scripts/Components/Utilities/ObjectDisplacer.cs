/*
 * Moves each configured transform toward its own target every frame while playing, and raises
 * OnCompletedMovement once all of them have arrived. Playback starts through Play, called directly
 * or by a trigger entry from a layer in collisionLayerMask when playByCollision is set. Leaving
 * that trigger, or calling ForceStop, halts it unless oneShot is set.
 */
using UnityEngine;
using System;

public class ObjectDisplacer : MonoBehaviour
{
  [SerializeField]  private MovementsInspectorStruct[] movements;
  [SerializeField]  private bool oneShot;
  [SerializeField]  private bool playByCollision;
  [SerializeField]  private LayerMask collisionLayerMask;


  /// <summary>
  /// Each entry pairs a transform with the target it moves to and a speed in units per second.
  /// </summary>
  [Serializable]
  private struct MovementsInspectorStruct
  {
    public Transform transformToMove;
    public Transform target;
    public float speed;
  }

  private bool isPlaying;
  public Action OnCompletedMovement;



  private void Update()
  {
    if(isPlaying)
    {
      bool ended = true;

      for(int i = 0; i < movements.Length; ++i)
      {
        // MoveTowards never overshoots, so at speed 2 and deltaTime 0.02 each frame moves 0.04
        // units and the final step lands exactly on the target.
        movements[i].transformToMove.position = Vector3.MoveTowards(movements[i].transformToMove.position,
                                                                    movements[i].target.position,
                                                                    Time.deltaTime * movements[i].speed);

        // Any transform still short of its target keeps playback running for another frame.
        if(movements[i].transformToMove.position != movements[i].target.position)
          ended = false;
      }

      if(ended)
      {
        // Play after completion sets isPlaying again, and since every transform is already at its
        // target the callback fires again on the next frame.
        isPlaying = false;

        if(OnCompletedMovement != null)
          OnCompletedMovement();
      }
    }
  }



  private void OnTriggerEnter( Collider other)
  {
    // The layer becomes a bit: layer 8 gives 1 << 8 = 256, which must be set in the mask.
    if(playByCollision && ((1 << other.gameObject.layer) & collisionLayerMask.value) != 0)
      Play();
  }
  public void OnTriggerExit( Collider other)
  {
    if(playByCollision && isPlaying && !oneShot
    && ((1 << other.gameObject.layer) & collisionLayerMask.value) != 0)
      ForceStop();
  }

  public void Play()
  {
    if(!isPlaying)
      isPlaying = true;
  }
  public void ForceStop()
  {
    if(!oneShot && isPlaying)
      isPlaying = false;
  }
}
