// Stand-in for Unity's navigation (UnityEngine.AI): a navmesh covering everything, straight paths, agents walking them at their speed; no baking.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        /// <summary>
        /// The probe always succeeds and puts the hit on the source point, ignoring maxDistance and
        /// areaMask; Unity searches the baked navmesh within maxDistance and returns false when
        /// nothing is found.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static NavMeshTriangulation CalculateTriangulation() => new NavMeshTriangulation
        {
            vertices = (Vector3[])(Engine.NavMeshVertices ?? new Vector3[0]).Clone(),
            indices = (int[])(Engine.NavMeshIndices ?? new int[0]).Clone()
        };
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public Vector3 velocity { get; private set; }
        public bool hasPath { get; private set; }
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            if (!OnNavMesh("SetDestination")) return false;
            destination = target;
            hasPath = true;
            return true;
        }

        /// <summary>
        /// The path is always a straight line from the agent to the target, with no corners around
        /// obstacles or off-mesh areas, unlike Unity's pathfinding.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!OnNavMesh("CalculatePath")) return false;
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }

        bool OnNavMesh(string call)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogError("\"" + call + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        // Agents walk straight at their speed, facing where they go, until they arrive.
        internal static void EngineStep(float dt)
        {
            foreach (NavMeshAgent a in Engine.AllLive<NavMeshAgent>())
            {
                if (!a.isActiveAndEnabled) a.hasPath = false;
                if (!a.hasPath) { a.velocity = default; continue; }
                Vector3 to = a.destination - a.transform.position;
                float left = to.magnitude;
                if (a.speed * dt >= left)
                {
                    a.transform.position = a.destination;
                    a.hasPath = false;
                    a.velocity = default;
                    continue;
                }
                a.velocity = to / left * a.speed;
                a.transform.position += a.velocity * dt;
                if (to.x != 0 || to.z != 0) a.transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
            }
        }
    }
}
