// Stand-in for AR Foundation and the phone's AR camera: the host adds the level planes that the camera finds.
using System.Collections.Generic;

namespace UnityEngine.XR.ARSubsystems
{
    public enum TrackableType
    {
        Planes
    }
}

namespace UnityEngine.XR.ARFoundation
{
    using UnityEngine.XR.ARSubsystems;

    public class ARSessionOrigin : Component
    {
    }

    public class ARPlaneManager : Component
    {
        public readonly TrackableCollection trackables = new TrackableCollection();

        /// <summary>
        /// The phone's camera finds a level plane through the point.
        /// </summary>
        public void AddPlane(Vector3 point)
        {
            trackables.planes.Add(point);
        }
    }

    public class TrackableCollection
    {
        internal List<Vector3> planes = new List<Vector3>();

        public int count
        {
            get { return planes.Count; }
        }
    }

    public struct ARRaycastHit
    {
        public Pose pose;
        internal float distance;
    }

    public class ARRaycastManager : Component
    {
        /// <summary>
        /// Casts Camera.main's ray onto the found planes; hits are sorted nearest first.
        /// </summary>
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes)
        {
            hitResults.Clear();
            Ray ray = Camera.main.ScreenPointToRay(screenPoint);
            foreach (Vector3 plane in GetComponent<ARPlaneManager>().trackables.planes)
            {
                float distance = (plane.y - ray.origin.y) / ray.direction.y;
                if (distance > 0)
                {
                    hitResults.Add(new ARRaycastHit { pose = new Pose { position = ray.origin + ray.direction * distance }, distance = distance });
                }
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }
}
