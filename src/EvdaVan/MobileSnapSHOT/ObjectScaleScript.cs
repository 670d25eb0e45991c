using System.Collections;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Sizes the flight plan's objects to the camera's zoom. Sits on the scene object "Object
    /// Scaler".
    /// </summary>
    public class ObjectScaleScript : MonoBehaviour
    {
        /// <summary>
        /// How far the old-style end point markers sit beyond the strip ends, in scene units.
        /// </summary>
        public float StartEndOffset = 0.1f;

        /// <summary>
        /// The objects' size in scene units per unit of camera distance, so that they keep their
        /// size on screen; the strip numbers are NumberScaler times that size, NumberOffset sizes
        /// beyond the strip ends. LineWidth is the old-style strip lines' width in pixels.
        /// </summary>
        public float DistanceScaler = 0.03f;
        public float NumberScaler = 1f;
        public float NumberOffset = 1f;
        public float LineWidth = 2f;

        private float scaledDistance = -1f;

        private void LateUpdate()
        {
            if (scaledDistance != ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance())
            {
                ScaleFlightPlan();
            }
        }

        /// <summary>
        /// Sizes the strip numbers and, with the old displayers, the strip lines, colliders, end
        /// points and preselect numbers to the camera's current distance.
        /// </summary>
        public void ScaleFlightPlan()
        {
            scaledDistance = ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance();
            float scale = scaledDistance * DistanceScaler;
            foreach (FlyPlanStrip strip in ConfigurationFilesLoader.FlyPlanLoader_Instance.strips)
            {
                strip.ScaleStripLineWidth(LineWidth);
                strip.ScaleCollider(scale);
                strip.ScaleStripEndPoints(scale, 0f);
                strip.ScaleStripNumbers(scale, NumberScaler, NumberOffset, 0f);
                strip.ScalePreselectNumber(scale);
            }
        }

        public float GetStartEndOffset()
        {
            return StartEndOffset;
        }

        /// <summary>
        /// Rescales once more after the delay, when the objects switched on just before have
        /// settled.
        /// </summary>
        public IEnumerator DelayForceRedraw(float delay)
        {
            yield return new WaitForSeconds(delay);
            ScaleFlightPlan();
        }
    }
}
