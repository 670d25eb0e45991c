using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A UI camera that steps through a row of targets; it stops at the first and the last.
    /// </summary>
    public class UICamera3D : MonoBehaviour
    {
        public Transform[] Targets;

        private int targetIndex;

        public void MoveToNextTarget()
        {
            MoveToTarget(Mathf.Min(targetIndex + 1, Targets.Length - 1));
        }

        public void MoveToPreviousTarget()
        {
            MoveToTarget(Mathf.Max(targetIndex - 1, 0));
        }

        private void MoveToTarget(int index)
        {
            targetIndex = index;
            transform.position = Targets[index].position;
            transform.rotation = Targets[index].rotation;
        }
    }
}
