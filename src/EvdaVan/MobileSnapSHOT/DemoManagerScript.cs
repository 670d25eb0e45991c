using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The "Demo Manager" scene object: the demo flight's settings and the waypoint objects the
    /// airplane circles on.
    /// </summary>
    public class DemoManagerScript : MonoBehaviour
    {
        public static bool IsDemoColliderSet;

        public float DemoPhotoDelay;
        public int DemoRunCount;
        public float DemoRunStartOffset;
        public float DemoSZWidth;
        public float DemoTPLineWidthMin;
        public float DemoTPLineWidthMax;
        public float DemoTPLineWidthScale;
        public float DemoTurnRadius;
        public float DemoTurnRadiusOffset;
        public float DemoTurnOffsetMin;
        public float DemoTurnOffsetMax;
        public float DemoWPDistance;
        public Transform WaypointParent;
        public GameObject WaypointPrefab;

        /// <summary>
        /// Where the flight plan files received in a live session are kept for demo mode.
        /// </summary>
        public static string DemoFolder
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "Demo"); }
        }

        public void InitDemoMode()
        {
            throw new System.NotImplementedException(); // issue 9
        }

        public static void SaveDemoFlightPlanFiles()
        {
            throw new System.NotImplementedException(); // issue 4
        }
    }
}
