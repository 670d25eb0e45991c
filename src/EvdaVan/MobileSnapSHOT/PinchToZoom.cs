/*
 * Turns pinch gestures into camera zoom and keeps the static IsPinch flag true from the start of a
 * pinch until ReleaseTime seconds after it ends. DragScript reads IsPinch to skip panning. Started
 * records the camera position and the zoom direction. Each Updated phase outside track-up mode
 * scales the zoom step by camera distance and calls Zoom. Ended starts the release timer that
 * Update checks every frame.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class PinchToZoom : MonoBehaviour
    {
        public bool IsZoomIn;

        /// <summary>
        /// Set true in Start, so the zoom step is always negated before it is applied.
        /// </summary>
        private bool isInverseZoom;

        public static bool IsPinch = false;

        public float ReleaseTime = 1.0f;

        public float ZoomSpeed = 2.0f;

        public float ZoomSpeedScaler = 0.01f;

        public float ZoomSpeedMin = 0.01f;

        public float ZoomSpeedMax = 100.0f;

        /// <summary>
        /// Time at which the pinch ended. Update compares against it to clear IsPinch.
        /// </summary>
        private float prevReleaseTime;

        private bool isReleased;

        public float PinchScale;

        public float PinchScaler;

        private Vector3 pinchPosition;

        void Start()
        {
            isInverseZoom = true;
        }

        void Update()
        {
            if (isReleased)
            {
                // For example, with ReleaseTime 1.0 and a pinch that ended at 10.0 s, IsPinch
                // clears on the first frame after 11.0 s.
                if (Time.time - prevReleaseTime > ReleaseTime)
                {
                    isReleased = false;
                    PinchToZoom.IsPinch = false;

                }
            }
        }

        void OnPinch(PinchGesture gesture)
        {

            ContinuousGesturePhase phase = gesture.Phase;

            if (phase == ContinuousGesturePhase.Started)
            {
                PinchToZoom.IsPinch = true;
                isReleased = false;
                pinchPosition = Camera.main.transform.position;
                // The sign of Delta in the first phase fixes the zoom direction for the whole
                // pinch.
                if (gesture.Delta > 0)
                {
                    IsZoomIn = true;
                }
                else
                {
                    IsZoomIn = false;
                }
            }

            if (phase == ContinuousGesturePhase.Updated)
            {
                DragScript.isDrag = false;
                if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == false)
                {

                    if (IsZoomIn)
                    {
                        // When zooming in, the flight plan is placed at the camera's x and z from
                        // pinch start, at strip height.
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.SetFlightPlanObjectPosition(new Vector3(pinchPosition.x, FlyPlanStrip.Height, pinchPosition.z));
                    }
                    // The step grows with distance. At distance 500 it is 500 × 0.01 = 5, within
                    // the 0.01..100 clamp; after inversion it is -5, so a Delta of 2 zooms by -10.
                    ZoomSpeed = Mathf.Clamp(ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance() * ZoomSpeedScaler, ZoomSpeedMin, ZoomSpeedMax);

                    if (isInverseZoom == true)
                    {
                        ZoomSpeed = ZoomSpeed * (-1);
                    }

                    ConfigurationFilesLoader.CameraController_Instance.Zoom(ZoomSpeed * gesture.Delta);

                    PinchScale = PinchScaler * gesture.Delta;

                }

            }

            if (phase == ContinuousGesturePhase.Ended)
            {
                isReleased = true;
                prevReleaseTime = Time.time;
            }
        }
    }
}
