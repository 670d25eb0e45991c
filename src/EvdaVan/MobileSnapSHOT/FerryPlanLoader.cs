using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The "Ferry Plan Loader" scene object: the ferry plans, their display settings, prefabs and
    /// the parents their objects hang under.
    /// </summary>
    public class FerryPlanLoader : MonoBehaviour
    {
        /// <summary>
        /// The file of ferry plans the server sends (README, "Ferry plan files").
        /// </summary>
        public const string FerryPlanFileName = "ferryplans.txt";

        /// <summary>
        /// On when the server sent ferry plans and no flight plan strips: the pilot ferries, the
        /// overview hides the flight plan's strips, ends and ticks, and runs cannot be adjusted or
        /// sequenced.
        /// </summary>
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

        public float BorderWidth = 0.2f;
        public float PlanPositionOffset = 0.001f;
        public float CrosshairOffset = 0.01f;
        public float CrosshairScale = 50f;
        public float CrosshairWidth = 0.2f;
        public float CircleRadius = 10f;
        public float CircleRotation;
        public float Pin3DBGOffset = 0.5f;
        public Vector3 Pin3DRotOffset;
        public Vector3 Label3DOffset = new Vector3(0f, 0f, 0.01f);
        public float Labels3DScale = 1f;

        private readonly List<FerryPlan> ferryPlans = new List<FerryPlan>();

        /// <summary>
        /// Reads the ferry plans the server sent, if any: a line that cannot be read, or a plan
        /// without points, is logged and skipped. Each plan is centred on its outline, numbered in
        /// file order, displayed and listed; in ferry mode the overview is centred on the current
        /// plan. Runs after the flight plan is loaded.
        /// </summary>
        public void LoadFerryPlanFiles()
        {
            List<FerryPlan> read = new List<FerryPlan>();
            FlyPlanLoader.ReadLines(FerryPlanFileName, "FerryPlanLoader.LoadFerryPlanFiles", fields => ReadPlanLine(fields, read));
            foreach (FerryPlan plan in read)
            {
                if (plan.positions.Count == 0)
                {
                    Debug.LogError("FerryPlanLoader.LoadFerryPlanFiles (): " + FerryPlanFileName + ": ferry plan " + plan.fpName + " skipped: no points");
                    continue;
                }
                BBox box = new BBox();
                plan.positions.ForEach(box.CheckMinMax);
                plan.center = (box.min + box.max) * 0.5f;
                plan.fpIndex = ferryPlans.Count;
                ferryPlans.Add(plan);
                if (plan.isCurrent)
                {
                    CurrentPlan = plan;
                }
            }
            IsFerryMode = ferryPlans.Count > 0 && ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count == 0;
            foreach (FerryPlan plan in ferryPlans)
            {
                plan.initializeDisplay();
                plan.Set2DLabel(-plan.fpIndex * plan.fp2DLabel.GetUILabelComponent().height);
            }
            if (IsFerryMode && CurrentPlan != null)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.SetOverviewCamera(CurrentPlan.center, CurrentPlan.PlanSize);
            }
        }

        /// <summary>
        /// "ferry projectNumber projectName fpNumber fpName current" starts a plan, "point east
        /// north" adds an outline point to the last one.
        /// </summary>
        private static void ReadPlanLine(string[] fields, List<FerryPlan> plans)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (fields.Length == 0)
            {
                return;
            }
            if (fields[0] == "ferry")
            {
                plans.Add(new FerryPlan
                {
                    projectNumber = int.Parse(fields[1], invariant),
                    projectName = fields[2],
                    fpNumber = int.Parse(fields[3], invariant),
                    fpName = fields[4],
                    isCurrent = bool.Parse(fields[5])
                });
            }
            else if (fields[0] == "point" && plans.Count > 0)
            {
                Vector3 point = Position.NormlizedToVector3(fields[1], fields[2]);
                point.y = FlyPlanStrip.Height;
                plans[plans.Count - 1].positions.Add(point);
            }
            else
            {
                throw new System.FormatException(fields[0] == "point" ? "point before any ferry line" : "unknown line \"" + fields[0] + "\"");
            }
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
