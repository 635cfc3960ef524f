/*
 * Debug tap handling: a tap on the ground spawns the selected enemy prefab there or warps the
 * player there, each armed for one tap.
 */
using UnityEngine;

namespace Ui
{
    public partial class UIDebugWindow
    {
        private void OnSimpleTap(Gesture gesture)
        {
            if (!canCreateObject && !canSwitchPosition)
                return;

            Vector3 point = TouchMoveListener.GetWorldPositionHitOnGround(gesture);

            // Spawning wins when both are armed; the switch flag then stays set for the next tap.
            if (canCreateObject)
            {
                canCreateObject = false;
                GameObject enemy = Instantiate(enemyPrefabs[currentEnemyPrefab], point, Quaternion.identity);
                Debug.Log("[UIDebugWindow] Spawned " + enemy.name + " at " + point);
            }
            else
            {
                canSwitchPosition = false;
                PlayerController.Instance.NavMeshAgent.Warp(point);
                PlayerController.Instance.StopMovement();
                Debug.Log("[UIDebugWindow] Player moved to " + point);
            }
        }
    }
}
