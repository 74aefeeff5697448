// Stand-in for Unity's camera and physics: a camera looking straight down on the table, sphere colliders and raycasts.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        /// <summary>
        /// World units from the screen's centre to its top edge.
        /// </summary>
        public float orthographicSize = 1;

        public static Camera main
        {
            get { return Object.FindObjectOfType<Camera>(); }
        }

        private float UnitsPerPixel
        {
            get { return orthographicSize / (Screen.height / 2f); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, 0, position.y - Screen.height / 2f) * UnitsPerPixel;
            return new Ray { origin = transform.position + offset, direction = new Vector3(0, -1, 0) };
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x / UnitsPerPixel, Screen.height / 2f + offset.z / UnitsPerPixel, -offset.y);
        }
    }

    /// <summary>
    /// A sphere of the given radius about its object's position.
    /// </summary>
    public class Collider : Component
    {
        public float radius;
    }

    public static class Physics
    {
        /// <summary>
        /// Finds the nearest active collider that the ray passes through.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float inside = collider.radius * collider.radius - (Vector3.Dot(toCentre, toCentre) - along * along);
                float distance = along - MathF.Sqrt(Math.Max(inside, 0));
                if (inside >= 0 && distance >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
