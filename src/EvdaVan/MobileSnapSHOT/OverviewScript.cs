/*
 * Drives the overview camera of a flight plan display by reading and setting shared instances held
 * by ConfigurationFilesLoader. On start the camera is parented to the flight plan centre object at
 * the plan's default camera height. Each frame, Update rescales the zoom speed from the camera
 * distance (outside track-up mode or inside the track-up overview) and clears the overview flag
 * whenever no run is active. LateUpdate enters the run overview when a run has started, the start
 * and end points are shown and the flag is set, then hides those points and shows the first and
 * last photos on every frame of the run.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;


namespace EvdaVan.MobileSnapSHOT
{
    public class OverviewScript : MonoBehaviour
    {
        /// <summary>
        /// Filled from the plan's DefaultCameraHeight before it is passed to the camera controller.
        /// </summary>
        public float OverviewDistance = 1f;
        /// <summary>
        /// Holds the orthographic size, not the camera distance, as captured by
        /// SetPreviousOverviewValues.
        /// </summary>
        public float PrevOverviewDistance = 0f;
        public Vector3 PrevOveriewPosition;

        public bool IsTrackupOverviewMode = false;

        public GameObject TrackupOverviewMarker;

        public float OverviewFlightPlanDistMin = 0.2f;
        public float OverviewFlightPlanDistMax = 1000f;

        public float OverviewFlightPlanScaler = 0.25f;

        bool IsZooming = false;

        public float ZoomSpeed = 0.5f;
        public float OverviewZoomSpeedScaler = 0.1f;
        public float OverviewZoomSpeedMin = 0.01f;
        public float OverviewZoomSpeedMax = 1000f;

        public float ZoomDelay = 0.5f;

        /// <summary>
        /// The last camera distance ZoomSpeed was computed from. Starting at 0 makes the first
        /// frame with a nonzero distance recompute it.
        /// </summary>
        private float prevPreferredDistance = 0;


        void Start()
        {
            SetFlightPlanObjectOverviewCamera();
        }

        void Update()
        {
            if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == false || IsTrackupOverviewMode)
            {
                if (prevPreferredDistance != ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance())
                {
                    // For example, a distance of 200 times 0.1 gives 20, which is inside [0.01,
                    // 1000]. A distance of 0.05 gives 0.005, which is raised to 0.01.
                    ZoomSpeed = Mathf.Clamp((ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance() * OverviewZoomSpeedScaler), OverviewZoomSpeedMin, OverviewZoomSpeedMax);
                    prevPreferredDistance = ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance();
                }
            }
 
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted == false)
            {
                // Leaving a run always drops the overview flag, so LateUpdate cannot re-enter the
                // run overview until it is set again.
                IsTrackupOverviewMode = false;
            }
        }

        void LateUpdate()
        {
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted && ConfigurationFilesLoader.FlyPlanLoader_Instance.IsStartEndEnabled == true && IsTrackupOverviewMode == true)
            {
                // EnterOverviewRunView turns the start and end points off, which clears
                // IsStartEndEnabled, so it runs again only when they are turned back on.
                EnterOverviewRunView();
            }


            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                // This runs after the check above, so a re-enable of the points earlier in this
                // frame is seen before they are hidden again here.
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
                ConfigurationFilesLoader.FlyPlanLoader_Instance.TurnOnFirstLastPhotos();
            }
        }

        public float GetFlightPlanOverviewDistance()
        {
            return ConfigurationFilesLoader.FlyPlanLoader_Instance.DefaultCameraHeight;
        }

        #region Functions

        public void SetFlightPlanObjectOverviewCamera()
        {
            OverviewDistance = GetFlightPlanOverviewDistance();
            
            ConfigurationFilesLoader.CameraController_Instance.SetFlightPlanOverviewCamera();
            ConfigurationFilesLoader.CameraController_Instance.SetCameraParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterObject.transform);
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(OverviewDistance);
        }

        /// <summary>
        /// Centres the overview on the aircraft by moving the flight plan centre object to the
        /// aircraft's world position and then parenting the camera to it at the default height.
        /// </summary>
        public void SetRunOverviewCamera()
        {
            ConfigurationFilesLoader.CameraController_Instance.SetFlightPlanOverviewCamera();
            OverviewDistance = GetFlightPlanOverviewDistance();
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(OverviewDistance);
            // The centre is moved before the camera is reparented, so the camera attaches at the
            // new position.
            ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterObject.transform.position = ConfigurationFilesLoader.AirplaneController_Instance.transform.position;
            ConfigurationFilesLoader.CameraController_Instance.SetCameraParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterObject.transform);
        }

        public void SetAirplaneOverviewCamera()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.ResetFlightPlanObject();
            // With the aircraft at (0,0,0) and the centre at (100,0,0), the midpoint is (50,0,0),
            // and the distance below then measures 50.
            Vector3 intermediatePos = Vector3.Lerp(ConfigurationFilesLoader.AirplaneController_Instance.transform.position, FlyPlanLoader._flightPlanCenterObjectStatic.transform.localPosition, 0.5f);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.SetFlightPlanObjectPosition(intermediatePos);
            // The camera distance is the gap from the aircraft to the new midpoint, half the
            // aircraft-to-centre span.
            float distance = Vector3.Distance(ConfigurationFilesLoader.AirplaneController_Instance.transform.localPosition, FlyPlanLoader._flightPlanCenterObjectStatic.transform.localPosition);
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(distance);
            ConfigurationFilesLoader.CameraController_Instance.SetCameraParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterObject.transform);
        }

        /// <summary>
        /// Sets up the camera, strips, photo ticks and markers for viewing a run, then sets the
        /// flag that Update and LateUpdate test.
        /// </summary>
        public void EnterOverviewRunView()
        {
            SetRunOverviewCamera();
            // Replaces the default-height distance just set by SetRunOverviewCamera with the
            // Distance held by the overview camera's OverviewCameraScript.
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(ConfigurationFilesLoader.CameraController_Instance.OverviewCamera.GetComponent<OverviewCameraScript>().Distance);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.SetStripsColor(Color.black);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.TurnOnSelectStrip();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnablePlannedPhotoTicks(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.TurnOnSelectedPhotoTicks();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.TurnOnFirstLastPhotos();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStripSeqNumbers(false);
            // The flag is set before ScaleFlightPlan, so any scaling that reads it sees the
            // overview state.
            IsTrackupOverviewMode = true;
            ConfigurationFilesLoader.ObjectScaler_Instance.ScaleFlightPlan();
            // The coroutine runs on this component, so Unity stops it if this object is disabled
            // or destroyed.
            StartCoroutine(ConfigurationFilesLoader.FlyPlanLoader_Instance.DrawOverviewRunPhotos());
        }

        /// <summary>
        /// Restores the strip colours and planned photo views and clears the flag. The camera
        /// parent and distance are left as they are.
        /// </summary>
        public void ExitOverviewRunView()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.SetStripsDefaultColor();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.SetAllPlannedPhotoNormalView();
            IsTrackupOverviewMode = false;
        }

        public void SetPreviousOverviewValues()
        {
            // Reads the current camera's orthographic size and the centre object's world position
            // so they can be restored later.
            PrevOverviewDistance = ConfigurationFilesLoader.CameraController_Instance.CurrentCamera.orthographicSize;
            PrevOveriewPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterObject.transform.position;
        }

        void CheckTrackupOverviewStatus()
        {

        }

        #endregion
    }
}
