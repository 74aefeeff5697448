// Stand-in for Unity's NavMesh package: agents walk straight to their destination once a surface is baked.
namespace UnityEngine.AI
{
    public class NavMeshSurface : Component
    {
        internal static bool baked;

        public void BuildNavMesh()
        {
            baked = true;
        }
    }

    public class NavMeshAgent : Component
    {
        public float speed;

        public Vector3 destination { get; set; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        private void Update()
        {
            if (NavMeshSurface.baked)
            {
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            }
        }
    }
}
