using System;
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// One photo: a planned photo of the flight plan (FlyPlanLoader.photoPositions, where id is its
    /// index) or a photo taken in flight (FlyPlanLoader.photoUpdatePositions).
    /// </summary>
    [Serializable]
    public class FlightPlanPhotoPosition
    {
        public enum Type
        {
            Planned,
            Update
        }

        public enum UpdateStatus
        {
            Current,
            Previous
        }

        public int id;
        /// <summary>
        /// The server's id of a taken photo; 0 until the server has assigned one.
        /// </summary>
        public long idServerAssigned;
        public Vector3 position;
        public Type type;
        public UpdateStatus updateStatus;
        /// <summary>
        /// 0 regular, -1 marked, -3 steady track, anything else flagged.
        /// </summary>
        public int flagValue;
        public bool flagged;
        /// <summary>
        /// The run (ConfigurationFilesLoader.TotalRuns) in which the photo was taken.
        /// </summary>
        public int takeRunIndex;
        public bool shown = true;
        public bool IsDisablePhotoTick;

        /// <summary>
        /// The tick line of a planned photo, made when the photo is first styled for track-up.
        /// </summary>
        public VectorLine photoLine;
        /// <summary>
        /// The X of a taken photo in the track-up view, under "Updated Photos Xs".
        /// </summary>
        public VectorLine trackupXLine;
        public GameObject overviewTickGo;
        /// <summary>
        /// The demo run's trigger at a planned photo (FlyPlanLoader.EnableDemoPhotoColliders).
        /// </summary>
        public GameObject tickColliderGo;

        /// <summary>
        /// The square of a taken photo in the overview, made by OverviewPhotoTriggerDisplayer while
        /// triggerGoNeedUpdate is set.
        /// </summary>
        public GameObject triggerGo;
        public Renderer triggerGoRenderer;
        public MeshFilter triggerGoMeshFilter;
        public bool triggerGoNeedUpdate = true;

        /// <summary>
        /// The position at the strips' height.
        /// </summary>
        public Vector3 GetFlatPosition()
        {
            return new Vector3(position.x, FlyPlanStrip.Height, position.z);
        }

        public void EnablePhotoTick(bool enable)
        {
            if (photoLine != null)
            {
                photoLine.active = enable;
            }
        }

        public void EnablePhotoTickCollider(bool enable)
        {
            if (tickColliderGo != null)
            {
                tickColliderGo.SetActive(enable);
            }
        }

        /// <summary>
        /// The overview look: the overview ticks are OverviewPhotoTickDisplayer's, so the track-up
        /// tick is put away.
        /// </summary>
        public void SetNormalView(float lineWidth)
        {
            if (photoLine != null)
            {
                photoLine.lineWidth = lineWidth;
                photoLine.active = false;
            }
        }

        /// <summary>
        /// The track-up look of a planned photo, while the track-up view shows: a tick in color
        /// across the selected run, scale to either side of the photo.
        /// </summary>
        public void SetTrackUpView(float scale, float lineWidth, Color color)
        {
            if (!ConfigurationFilesLoader.CameraController_Instance.IsTrackupMode)
            {
                return;
            }
            if (photoLine == null)
            {
                FlyPlanLoader plan = ConfigurationFilesLoader.FlyPlanLoader_Instance;
                photoLine = new VectorLine("Trackup Photo " + id, new Vector3[2], plan.LineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
                photoLine.vectorObject.transform.SetParent(plan.GetSubFlightPlanPlannedPhotosParent(ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.legId), false);
            }
            photoLine.color = color;
            photoLine.active = true;
            ScalePhotoPosition(scale, lineWidth);
        }

        public void ScalePhotoPosition(float scale, float lineWidthScale)
        {
            if (photoLine != null)
            {
                Vector3 across = Quaternion.Euler(0f, 90f, 0f) * AlongRun() * scale;
                photoLine.points3 = new[] { GetFlatPosition() - across, GetFlatPosition() + across };
                photoLine.lineWidth = lineWidthScale;
                photoLine.Draw3D();
            }
        }

        /// <summary>
        /// The X of a taken photo: its arms reach scale along and across the run from the photo.
        /// </summary>
        public void ScaleTrackupPhotoPosition(float scale, float lineWidthScale)
        {
            if (trackupXLine != null)
            {
                Vector3 along = AlongRun() * scale;
                Vector3 across = Quaternion.Euler(0f, 90f, 0f) * along;
                Vector3 p = GetFlatPosition();
                // One line through both diagonals, back over the centre in between.
                trackupXLine.points3 = new[] { p - along - across, p + along + across, p, p + along - across, p - along + across };
                trackupXLine.lineWidth = lineWidthScale;
                trackupXLine.Draw3D();
            }
        }

        /// <summary>
        /// Shows the X of a taken photo in the track-up view, red when flagged, at the view's
        /// taken-photo size.
        /// </summary>
        public void DisplayTrackupXPhotoPosition()
        {
            if (trackupXLine == null)
            {
                trackupXLine = new VectorLine("Trackup Photo X " + idServerAssigned, new Vector3[5], ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, 1f, LineType.Continuous, Joins.Weld);
                trackupXLine.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.UpdatedPhotosXsParent, false);
            }
            trackupXLine.color = (flagged ? custom_colors.RED_4 : custom_colors.GREEN_4).GetColor32();
            trackupXLine.active = true;
            ScaleTrackupPhotoPosition(ConfigurationFilesLoader.TrackupView_Instance.TakenPhotoScale, ConfigurationFilesLoader.TrackupView_Instance.TakenLineWidthScale);
        }

        public void HideTrackupXPhotoPosition()
        {
            if (trackupXLine != null)
            {
                trackupXLine.active = false;
            }
        }

        /// <summary>
        /// Redraws the X, whose photo may have been flagged since.
        /// </summary>
        public void UpdateTrackupPhotoXLine()
        {
            DisplayTrackupXPhotoPosition();
        }

        /// <summary>
        /// Hides the taken photo's own line; its overview square is OverviewPhotoTriggerDisplayer's.
        /// </summary>
        public void HideUpdatedPhoto()
        {
            EnablePhotoTick(false);
        }

        /// <summary>
        /// The flat unit direction of the selected run's strip.
        /// </summary>
        private static Vector3 AlongRun()
        {
            return ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatDirection().normalized;
        }
    }
}
