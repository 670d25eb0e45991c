using System;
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

        public void ScaleFlightPlan()
        {
            throw new NotImplementedException(); // issue 5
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
