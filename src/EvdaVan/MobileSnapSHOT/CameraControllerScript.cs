using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Switches between the overview, track-up and third-person cameras and places the one in use
    /// over its target. In the top-down views the distance is the camera's height above the
    /// target and the orthographic size is the distance times OrthographicSizeScaler; in third
    /// person the camera sits that far behind the target, looking at it.
    /// </summary>
    public class CameraControllerScript : MonoBehaviour
    {
        /// <summary>
        /// Set while the view animates between modes; the track-up view and the airplane read it.
        /// </summary>
        public static bool isTransition;

        public Camera OverviewCamera;
        public Camera TrackupCamera;
        public Camera ThirdPersonCamera;

        /// <summary>
        /// Set while the pointer is over a UI panel, so map gestures leave the map alone.
        /// </summary>
        public bool OnPanel;

        public float OrthographicSizeScaler = 0.5f;

        /// <summary>
        /// Height of the third-person camera above the target, as a share of its distance.
        /// </summary>
        public float ThirdPersonHeightScaler = 0.5f;

        private float distance = 1f;
        private Transform target;
        private Vector3 cameraPosition;

        public Camera CurrentCamera { get; private set; }

        public camera_views CurrentView { get; private set; }

        public bool IsTrackupMode
        {
            get { return CurrentView != camera_views.OVERVIEW; }
        }

        /// <summary>
        /// Vector lines take their widths from the camera that shows them.
        /// </summary>
        public Camera VectorLineCamera
        {
            get { return CurrentCamera; }
        }

        private void Awake()
        {
            SwitchCamera(OverviewCamera, camera_views.OVERVIEW);
        }

        private void LateUpdate()
        {
            PlaceCamera();
        }

        public Camera GetCurrentViewingCamera()
        {
            return CurrentCamera;
        }

        /// <summary>
        /// The map can be panned only in the overview; the track-up views follow the airplane.
        /// </summary>
        public bool CanDrag()
        {
            return CurrentView == camera_views.OVERVIEW;
        }

        public float GetCameraDistance()
        {
            return distance;
        }

        public void SetCameraDistance(float newDistance)
        {
            distance = newDistance;
            PlaceCamera();
        }

        /// <summary>
        /// Changes the overview distance by amount, within the overview's distance limits.
        /// </summary>
        public void Zoom(float amount)
        {
            OverviewScript overview = ConfigurationFilesLoader.Overview_Instance;
            SetCameraDistance(Mathf.Clamp(distance + amount, overview.OverviewFlightPlanDistMin, overview.OverviewFlightPlanDistMax));
        }

        public Vector3 GetCameraPosition()
        {
            return CurrentCamera.transform.position;
        }

        /// <summary>
        /// Centres the camera on a fixed point; a target set later takes over again.
        /// </summary>
        public void SetCameraPosition(Vector3 position)
        {
            target = null;
            cameraPosition = position;
            PlaceCamera();
        }

        /// <summary>
        /// The camera follows the target from now on.
        /// </summary>
        public void SetCameraTarget(Transform newTarget)
        {
            target = newTarget;
            PlaceCamera();
        }

        /// <summary>
        /// Puts the camera in use under parent and centres it there.
        /// </summary>
        public void SetCameraParent(Transform parent)
        {
            CurrentCamera.transform.parent = parent;
            SetCameraTarget(parent);
        }

        /// <summary>
        /// Moves the flight plan centre back to the middle of the plan and sets the distance that
        /// shows the whole plan.
        /// </summary>
        public void SetCameraCenterArea()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.ResetFlightPlanObject();
            SetCameraDistance(ConfigurationFilesLoader.Overview_Instance.GetFlightPlanOverviewDistance());
        }

        public void SetFlightPlanOverviewCamera()
        {
            SwitchCamera(OverviewCamera, camera_views.OVERVIEW);
        }

        public void SetTrackupCamera()
        {
            SwitchCamera(TrackupCamera, camera_views.TRACKUP);
        }

        public void SetTrackupTPCamera()
        {
            SwitchCamera(ThirdPersonCamera, camera_views.TRACKUP_TP);
        }

        /// <summary>
        /// Outside a run the view goes back to the flight plan overview, once.
        /// </summary>
        public void SetAutoOverviewViewMode()
        {
            if (CurrentView == camera_views.OVERVIEW)
            {
                return;
            }
            ConfigurationFilesLoader.Overview_Instance.enabled = true;
            ConfigurationFilesLoader.Overview_Instance.SetFlightPlanObjectOverviewCamera();
        }

        /// <summary>
        /// Only the camera in use is enabled, so Camera.main is the one on screen.
        /// </summary>
        private void SwitchCamera(Camera viewCamera, camera_views view)
        {
            OverviewCamera.enabled = viewCamera == OverviewCamera;
            TrackupCamera.enabled = viewCamera == TrackupCamera;
            ThirdPersonCamera.enabled = viewCamera == ThirdPersonCamera;
            CurrentCamera = viewCamera;
            CurrentView = view;
            PlaceCamera();
        }

        /// <summary>
        /// The top-down views look straight down; the track-up view turns with the run so that the
        /// run points up on screen.
        /// </summary>
        private void PlaceCamera()
        {
            Transform cameraTransform = CurrentCamera.transform;
            Vector3 center = target != null ? target.position : cameraPosition;

            if (CurrentView == camera_views.TRACKUP_TP)
            {
                Vector3 forward = target != null ? target.forward : Vector3.forward;
                forward.y = 0;
                float behind = Mathf.Abs(distance);
                cameraTransform.position = center - forward.normalized * behind + Vector3.up * behind * ThirdPersonHeightScaler;
                cameraTransform.LookAt(center);
                return;
            }

            float yaw = 0;
            if (CurrentView == camera_views.TRACKUP)
            {
                yaw = ConfigurationFilesLoader.AirplaneController_Instance.TrackupObjectTransform.eulerAngles.y;
            }
            cameraTransform.position = center + Vector3.up * distance;
            cameraTransform.rotation = Quaternion.Euler(90, yaw, 0);
            CurrentCamera.orthographicSize = distance * OrthographicSizeScaler;
        }
    }
}
