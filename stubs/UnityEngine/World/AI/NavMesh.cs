// Stand-in for Unity (UnityEngine.AI): NavMeshAgent walking straight to its destination (no mesh is baked), NavMesh, NavMeshHit, obstacles and links.
using System;

namespace UnityEngine.AI
{
    /// <summary>
    /// NavMeshAgent moves its transform straight toward its destination at speed on each engine
    /// tick, with no mesh in the way, and turns toward the level part of that direction; NavMesh
    /// queries answer without any baked mesh.
    /// </summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        private static readonly string[] areas = { "Walkable", "Not Walkable", "Jump" };

        /// <summary>
        /// Always succeeds at the source position itself, unlike Unity, which returns false when no
        /// NavMesh lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
            return true;
        }

        public static int GetAreaFromName(string areaName)
        {
            return Array.IndexOf(areas, areaName);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class OffMeshLink : Behaviour
    {
    }

    public struct OffMeshLinkData
    {
        public OffMeshLink offMeshLink { get; internal set; }
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
        public bool valid { get; internal set; }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public Vector3 velocity { get; set; }
        private Vector3 target;

        public Vector3 destination
        {
            get { return target; }
            set { SetDestination(value); }
        }

        public bool hasPath { get; private set; }

        /// <summary>
        /// True whenever the agent is active and enabled, unlike Unity, which also needs the agent
        /// to stand on a baked NavMesh.
        /// </summary>
        public bool isOnNavMesh
        {
            get { return isActiveAndEnabled; }
        }

        public bool isOnOffMeshLink
        {
            get { return false; }
        }

        public OffMeshLinkData currentOffMeshLinkData
        {
            get { return default(OffMeshLinkData); }
        }

        public Vector3 steeringTarget
        {
            get { return hasPath ? destination : transform.position; }
        }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset)
        {
            transform.position += offset;
        }

        public void CompleteOffMeshLink()
        {
        }

        internal override void EngineTick()
        {
            if (!hasPath)
            {
                return;
            }
            float dt = Time.deltaTime;
            Vector3 to = destination - transform.position;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-3f))
            {
                hasPath = dist > 1e-3f;
                velocity = Vector3.zero;
                return;
            }
            Vector3 dir = to / dist;
            velocity = dir * speed;
            transform.position += dir * Mathf.Min(speed * dt, dist);
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (flat.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            }
        }
    }
}
