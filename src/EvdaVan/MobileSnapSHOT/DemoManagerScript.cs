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

        /// <summary>
        /// Demo mode has no server: the flight plan a live session kept in DemoFolder is loaded
        /// (FlyPlanLoader reads it from there in demo mode) where a live start loads the received
        /// one.
        /// </summary>
        public void InitDemoMode()
        {
            IsDemoColliderSet = false;
            MidMeridianPosition.initializeCenter();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.LoadFlyPlanFiles();
        }

        /// <summary>
        /// Keeps the flight plan files received from the server in DemoFolder; nothing is received
        /// in demo mode, so nothing is saved then.
        /// </summary>
        public static void SaveDemoFlightPlanFiles()
        {
            TcpFileRequester requester = ConfigurationFilesLoader.TcpFileRequester_Instance;
            if (ConfigurationFilesLoader.IsDemoMode || requester == null || requester.ReceivedFiles.Count == 0)
            {
                return;
            }
            System.IO.Directory.CreateDirectory(DemoFolder);
            foreach (string fileName in FlyPlanLoader.FlightPlanFileNames)
            {
                byte[] bytes;
                if (requester.ReceivedFiles.TryGetValue(fileName, out bytes))
                {
                    System.IO.File.WriteAllBytes(System.IO.Path.Combine(DemoFolder, fileName), bytes);
                }
            }
        }
    }
}
