using System.Collections.Generic;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The "Ferry Plan Loader" scene object: the ferry plans, their display settings, prefabs and
    /// the parents their objects hang under.
    /// </summary>
    public class FerryPlanLoader : MonoBehaviour
    {
        public bool IsFerryMode;
        public FerryPlan CurrentPlan;

        public GameObject Ferry2DLabelPrefab;
        public GameObject Ferry3DPinPrefab;
        public GameObject FerryLoadPanel;
        public GameObject parentFerryList;
        public GameObject parent2DLabels;
        public GameObject parent3DPins;
        public GameObject parentBorders;
        public GameObject parentCocentricCircles;
        public GameObject parentCrosshairLines;

        public float BorderWidth;
        public float PlanPositionOffset;
        public float CrosshairOffset;
        public float CrosshairScale;
        public float CrosshairWidth;
        public float CircleRadius;
        public float CircleRotation;
        public float Pin3DBGOffset;
        public Vector3 Pin3DRotOffset;
        public Vector3 Label3DOffset;
        public float Labels3DScale;

        private readonly List<FerryPlan> ferryPlans = new List<FerryPlan>();

        public void LoadFerryPlanFiles()
        {
            throw new System.NotImplementedException(); // issue 10
        }

        /// <summary>
        /// The centre of the plan shown under this name ("N. name"), zero when none is.
        /// </summary>
        public Vector3 GetFerryPlanCenter(string displayName)
        {
            foreach (FerryPlan plan in ferryPlans)
            {
                if (plan.displayName == displayName)
                {
                    return plan.center;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// The crosshair's centre: the current plan's centre raised by CrosshairOffset.
        /// </summary>
        public Vector3 GetCrosshairOffset()
        {
            Vector3 center = CurrentPlan.center;
            return new Vector3(center.x, center.y + CrosshairOffset, center.z);
        }
    }
}
