// Stand-in for A* Pathfinding Project (Pathfinding): an agent moving straight toward its
// AIDestinationSetter target at maxSpeed while canMove; no graph, no path search.
using UnityEngine;

namespace Pathfinding
{
    public interface IAstarAI
    {
        float maxSpeed { get; set; }
        bool canMove { get; set; }
        bool reachedEndOfPath { get; }
    }

    public class AIPath : MonoBehaviour, IAstarAI
    {
        public float maxSpeed = 1;
        public bool canMove = true;
        public bool reachedEndOfPath;

        float IAstarAI.maxSpeed { get { return maxSpeed; } set { maxSpeed = value; } }
        bool IAstarAI.canMove { get { return canMove; } set { canMove = value; } }
        bool IAstarAI.reachedEndOfPath { get { return reachedEndOfPath; } }

        void Update()
        {
            AIDestinationSetter setter = GetComponent<AIDestinationSetter>();
            if (setter == null || setter.target == null)
                return;
            Vector3 target = setter.target.position;
            if (canMove) {
                Vector3 toTarget = target - transform.position;
                float step = maxSpeed * Time.deltaTime;
                transform.position = toTarget.magnitude <= step ? target : transform.position + toTarget.normalized * step;
            }
            // A fixed 0.2 here; the library's AIPath compares against its settable
            // endReachedDistance field instead.
            reachedEndOfPath = Vector3.Distance(transform.position, target) <= 0.2f;
        }
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }
}
