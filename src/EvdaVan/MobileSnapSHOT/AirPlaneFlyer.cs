using System.Collections.Generic;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Flies this object through the points of a path at Speed units a second, facing the next
    /// point and keeping its own height. IsComplete is set on reaching the last point; after that,
    /// or with no path, it flies straight ahead.
    /// </summary>
    public class AirPlaneFlyer : MonoBehaviour
    {
        public static bool IsComplete;
        public float Speed = 1.0f;

        private List<Vector3> path = new List<Vector3>();
        private int pathIndex;

        public void SetTrackupPath(List<Vector3> trackupPath)
        {
            path = trackupPath;
            pathIndex = 0;
            IsComplete = false;
        }

        private void Update()
        {
            float step = Speed * Time.deltaTime;
            if (pathIndex >= path.Count)
            {
                transform.Translate(0, 0, step);
                return;
            }
            Vector3 target = path[pathIndex];
            target.y = transform.position.y;
            if (transform.position != target)
            {
                transform.LookAt(target);
            }
            transform.position = Vector3.MoveTowards(transform.position, target, step);
            if (transform.position == target)
            {
                pathIndex++;
                if (pathIndex == path.Count)
                {
                    IsComplete = true;
                }
            }
        }
    }
}
