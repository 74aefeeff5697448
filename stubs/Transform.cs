// Stand-in for Unity's Transform: positions compose by translation alone, the table being level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position
        {
            // The world position is the parent's position plus the local one, ignoring the
            // parent's rotation and scale, which Unity's Transform applies.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get
            {
                return parentTransform;
            }
            set
            {
                Vector3 world = position;
                SetParent(value);
                position = world;
            }
        }

        internal void SetParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(child => child.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            float level = MathF.Sqrt(direction.x * direction.x + direction.z * direction.z);
            rotation = Quaternion.Euler(-MathF.Atan2(direction.y, level) * 180 / MathF.PI, MathF.Atan2(direction.x, direction.z) * 180 / MathF.PI, 0);
        }
    }
}
