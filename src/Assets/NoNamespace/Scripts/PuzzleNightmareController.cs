/*
 * Moves the RocksNightmareComponent children of this object between their starting local positions
 * and an offset position, one axis group at a time. Awake records each rock's base position. Move
 * then starts, per rock on the given axis, a coroutine that walks the rock toward base plus its
 * offset, or back to base. Each axis remembers its last direction, and a restarted movement stops
 * the rock's previous coroutine first.
 */
using System.Collections;
using UnityEngine;

public class PuzzleNightmareController : MonoBehaviour
{
    public enum MovementAxis
    {
        Y,
        Z
    }

    /// <summary>
    /// The arrays below share indices: rocks[i] has basePositions[i] and the coroutine
    /// movements[i].
    /// </summary>
    private RocksNightmareComponent[] rocks;
    private Vector3[] basePositions;
    private Coroutine[] movements;
    /// <summary>
    /// Indexed by (int)MovementAxis: Y is 0, Z is 1. Both start false, so a first Move(axis, false)
    /// returns without moving anything.
    /// </summary>
    private readonly bool[] axisMovedForward = new bool[2];

    private void Awake()
    {
        rocks = GetComponentsInChildren<RocksNightmareComponent>();
        basePositions = new Vector3[rocks.Length];
        movements = new Coroutine[rocks.Length];
        for (int i = 0; i < rocks.Length; i++)
        {
            basePositions[i] = rocks[i].transform.localPosition;
        }
    }

    public void Move(MovementAxis axis, bool playForward)
    {
        // A repeated request in the same direction does nothing, which keeps running movements
        // from being restarted.
        if (axisMovedForward[(int)axis] == playForward)
        {
            return;
        }

        axisMovedForward[(int)axis] = playForward;
        Debug.Log("[PuzzleNightmareController] Rocks on axis " + axis + (playForward ? " move forward." : " move back."), this);

        for (int i = 0; i < rocks.Length; i++)
        {
            if (rocks[i].move == axis)
            {
                // Y rocks rise by moveAmountY along local up; Z rocks shift by moveAmountZ along
                // forward.
                Vector3 offset = axis == MovementAxis.Y ? Vector3.up * rocks[i].moveAmountY : Vector3.forward * rocks[i].moveAmountZ;
                if (movements[i] != null)
                {
                    // Stops the rock's earlier movement so two coroutines never pull it toward
                    // different targets.
                    StopCoroutine(movements[i]);
                }
                movements[i] = StartCoroutine(MoveRock(rocks[i], playForward ? basePositions[i] + offset : basePositions[i]));
            }
        }
    }

    private IEnumerator MoveRock(RocksNightmareComponent rock, Vector3 target)
    {
        while (rock != null && rock.transform.localPosition != target)
        {
            // Steps at most moveSpeed units per second; for example, moveSpeed 2 at a deltaTime of
            // 0.02 moves 0.04 a frame. MoveTowards lands exactly on the target, which ends the
            // loop. A destroyed rock also ends it.
            rock.transform.localPosition = Vector3.MoveTowards(rock.transform.localPosition, target, rock.moveSpeed * Time.deltaTime);
            yield return null;
        }
    }
}
