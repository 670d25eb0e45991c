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
        public GameObject overviewTickGo;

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
            throw new NotImplementedException(); // issue 9
        }

        public void SetNormalView(float lineWidth)
        {
            throw new NotImplementedException(); // issue 7
        }

        public void SetTrackUpView(float scale, float lineWidth, Color color)
        {
            throw new NotImplementedException(); // issue 7
        }

        public void ScalePhotoPosition(float scale, float lineWidthScale)
        {
            throw new NotImplementedException(); // issue 7
        }

        public void ScaleTrackupPhotoPosition(float scale, float lineWidthScale)
        {
            throw new NotImplementedException(); // issue 7
        }

        public void DisplayTrackupXPhotoPosition()
        {
            throw new NotImplementedException(); // issue 7
        }

        public void HideTrackupXPhotoPosition()
        {
            throw new NotImplementedException(); // issue 7
        }

        public void UpdateTrackupPhotoXLine()
        {
            throw new NotImplementedException(); // issue 7
        }

        public void HideUpdatedPhoto()
        {
            throw new NotImplementedException(); // issue 7
        }
    }
}
