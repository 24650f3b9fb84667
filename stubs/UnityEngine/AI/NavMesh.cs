// Stand-in for the Unity engine (UnityEngine.AI): agents walk straight to their destination; links and obstacles keep their settings.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum OffMeshLinkType { LinkTypeManual = 0, LinkTypeDropDown = 1, LinkTypeJumpAcross = 2 }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct OffMeshLinkData
    {
        public bool activated { get; internal set; }
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
        public OffMeshLinkType linkType { get; internal set; }
        public OffMeshLink offMeshLink { get; internal set; }
    }

    public static class NavMesh
    {
        static readonly List<string> areas = new List<string> { "Walkable", "Not Walkable", "Jump" };
        public static int GetAreaFromName(string areaName)
        {
            if (!areas.Contains(areaName) && areas.Count < 32) areas.Add(areaName);
            return areas.IndexOf(areaName);
        }
    }

    public class NavMeshAgent : Behaviour
    {
        readonly Dictionary<int, float> areaCosts = new Dictionary<int, float>();
        static NavMeshAgent()
        {
            StandIn.Engine.AfterUpdate += () =>
            {
                // Agents move in a straight line toward the destination at their speed, ignoring
                // areas, obstacles, acceleration and stopping distance, unlike Unity, which
                // follows a path over the baked NavMesh.
                foreach (var a in FindObjectsOfType<NavMeshAgent>())
                    if (a.enabled && a.hasPath && a.updatePosition)
                        a.transform.position = Vector3.MoveTowards(a.transform.position, a.destination, a.speed * Time.deltaTime);
            };
        }
        public float speed { get; set; } = 3.5f;
        public bool updatePosition { get; set; } = true;
        public int areaMask { get; set; } = -1;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public NavMeshPath path { get; private set; } = new NavMeshPath();
        public NavMeshPathStatus pathStatus => path.status;
        public OffMeshLinkData nextOffMeshLinkData => default;
        public void SetAreaCost(int areaIndex, float areaCost) { areaCosts[areaIndex] = areaCost; }
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            path = new NavMeshPath { corners = new[] { transform.position, target }, status = NavMeshPathStatus.PathComplete };
            // Always succeeds here with a complete two-corner path, while Unity returns false when
            // no NavMesh lies near the target.
            return true;
        }
        public void ResetPath() { hasPath = false; path = new NavMeshPath(); }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class OffMeshLink : Component
    {
        public bool activated { get; set; } = true;
    }
}
