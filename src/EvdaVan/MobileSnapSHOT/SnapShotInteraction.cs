using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The interaction state of the map: the selected line and its direction, the run in
    /// progress, and the modes (adjust line, pick sequence, preselect, flag) the buttons switch.
    /// </summary>
    public class SnapShotInteraction : MonoBehaviour
    {
        public static bool IsAbortLineFromServer;

        public GameObject CursorObject;

        public FlyPlanStrip SelectedStrip;
        public VectorLine SelectedVectorStrip;
        /// <summary>
        /// Where the selected line was hit; the trackup background marks the nearer end.
        /// </summary>
        public Vector3 SelectLineHitPoint;
        /// <summary>
        /// True when the run is flown from the strip's start towards its end.
        /// </summary>
        public bool IsStartPointSelected;
        /// <summary>
        /// Name of the strip end point last picked for adjustment.
        /// </summary>
        public string endOrStartPoint;
        public Vector3 TouchCursor;

        public bool IsGPSActive;
        public bool IsRunStarted;
        public bool IsAdjustLine;
        public bool IsPickSequence;
        public bool IsPreselectActive;
        public bool IsFlag;

        public bool HasSelectedLine
        {
            get { return SelectedStrip != null; }
        }

        /// <summary>
        /// Records the last touch: a screen point for taps, a world point for drags.
        /// </summary>
        public void SetTouchCursor(Vector3 position)
        {
            TouchCursor = position;
        }

        public void MoveCursor(Vector3 point)
        {
            CursorObject.transform.position = point;
        }

        public void SelectEndPoint(string endPointName)
        {
            endOrStartPoint = endPointName;
        }

        /// <summary>
        /// The line being flown stays selected.
        /// </summary>
        public void DeselectLine()
        {
            if (IsRunStarted)
            {
                return;
            }
            SelectedStrip = null;
        }

        /// <summary>
        /// Leaves the run and its track-up view for the overview; the strip stays selected for the
        /// end-of-run messages.
        /// </summary>
        public void ExitRun()
        {
            if (!IsRunStarted)
            {
                return;
            }
            IsRunStarted = false;
            ConfigurationFilesLoader.CameraController_Instance.SetAutoOverviewViewMode();
            ConfigurationFilesLoader.TrackupView_Instance.ExitTrackUpView();
        }

        /// <summary>
        /// The photos of the selected strip between its current first and last photo, in strip
        /// order, as a new list.
        /// </summary>
        public List<FlightPlanPhotoPosition> GetSelectedPhotos()
        {
            List<FlightPlanPhotoPosition> photos = new List<FlightPlanPhotoPosition>();
            for (int i = SelectedStrip.displayedFirstPhotoIndex; i <= SelectedStrip.displayedLastPhotoIndex; i++)
            {
                photos.Add(SelectedStrip.getPhotoAtIndex(i));
            }
            return photos;
        }

        /// <summary>
        /// The current first and last photo of the selected strip.
        /// </summary>
        public List<FlightPlanPhotoPosition> GetFirstLastPhotos()
        {
            return new List<FlightPlanPhotoPosition> { SelectedStrip.GetFirstPhoto(), SelectedStrip.GetLastPhoto() };
        }
    }
}
