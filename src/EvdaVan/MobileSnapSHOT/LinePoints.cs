/*
 * Builds and tracks the two end-point markers of one flight-plan strip. InitStartEndPoints picks a
 * material pair by the strip's leg. Unless the newer triangle displayer is enabled in
 * configuration, it also generates a start and an end marker, places each at a flat original strip
 * end plus the leg offset, turns it toward the flat current midpoint and gives it a disabled box
 * collider. The Scale and Reset methods enlarge a marker on selection and restore it from one
 * shared remembered scale.
 */
using UnityEngine;
using DRALAVO.Core;

namespace EvdaVan.MobileSnapSHOT
{
    public class LinePoints
    {
        public GameObject StartPoint;
        public BoxCollider StartCollider;
        public GameObject StartFootprint;
        public GameObject EndPoint;
        public BoxCollider EndCollider;
        public GameObject EndFootprint;

		public Material BottomMaterial;
		public Material TopMaterial;

        public FlyPlanStrip Strip;

        /// <summary>
        /// The generated marker's first child, drawn with TopMaterial while the root uses
        /// BottomMaterial.
        /// </summary>
        public GameObject StartSubMesh;

        public GameObject EndSubMesh;

        private Vector3 _prevScale; // Memorize the original end point scale to restore it

        private float _selectedScale = 2; // The strip's end points scale when we select them

        /// <summary>
        /// Call this before any Scale or Reset method. When the newer displayer flag is set,
        /// StartPoint and EndPoint stay null, and those methods return early instead of touching
        /// them.
        /// </summary>
        public void InitStartEndPoints(FlyPlanStrip strip)
        {
            Strip = strip;

            // Only leg ids 1, 2 and 3 pick a pair. Any other id leaves both materials as they
            // were, which is null on a fresh instance.
            switch ((int)strip.legId)
            {
                case 1:
                    BottomMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointOnMaterial;
                    TopMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointBlueMaterial;
                    break;
                case 2:
                    BottomMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointOnRedMaterial;
                    TopMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointRedMaterial;
                    break;
                case 3:
                    BottomMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointOnBlackMaterial;
                    TopMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.EndPointBlackMaterial;
                    break;
            }

            if (!ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                StartPoint = FlightPlanMeshGenerator.GenerateEndPoint(BottomMaterial, TopMaterial);
				
                StartPoint.GetComponent<Renderer>().sharedMaterial = BottomMaterial;

                StartPoint.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsEndPointsParent(strip.legId));

				StartPoint.name = "Start Point id:" + Strip.id + ",sectionId:" + Strip.sectionId + ",legId:" + Strip.legId + ",userId:" + Strip.userId;

                StartPoint.tag = "StartPoint";
                StartPoint.transform.position = Strip.GetFlatOriginalStartPosition() + Strip.LegOffset;
                StartPoint.transform.LookAt(Strip.GetFlatCurrentMidPoint());
                // The -90 on x and -180 on y are applied on top of the LookAt result, in local
                // angles, so the generated mesh is turned relative to the midpoint facing. The end
                // point gets the same adjustment.
                StartPoint.transform.localEulerAngles = new Vector3(StartPoint.transform.localEulerAngles.x - 90, StartPoint.transform.localEulerAngles.y - 180, StartPoint.transform.localEulerAngles.z);

                // The markers' collider size, the same as FlyPlanStrip.ScaleStripEndPoints gives
                // them.
                float _bcSizeX = 2;
                float _bcSizeY = 2;
                float _bcSizeZ = 0.2f;

                //add Box Collider size to Start and End point
                StartPoint.AddComponent<BoxCollider>();
                StartCollider = StartPoint.GetComponent<BoxCollider>();
                StartCollider.size = new Vector3(_bcSizeX, _bcSizeY, _bcSizeZ);
                // The collider starts disabled, so the marker can't be hit until something enables
                // it.
                StartCollider.enabled = false;

                // GetChild(0) throws if the generated marker has no child. Tagging the child as
                // well means a hit on either part reads as the start point.
                StartSubMesh = StartPoint.transform.GetChild(0).gameObject;
                StartSubMesh.GetComponent<Renderer>().sharedMaterial = TopMaterial;
                StartSubMesh.tag = "StartPoint";

                EndPoint = FlightPlanMeshGenerator.GenerateEndPoint(BottomMaterial, TopMaterial);
				
                EndPoint.GetComponent<Renderer>().sharedMaterial = BottomMaterial;
                EndPoint.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsEndPointsParent(strip.legId));

				EndPoint.name = "End Point id:" + Strip.id + ",sectionId:" + Strip.sectionId + ",legId:" + Strip.legId + ",userId:" + Strip.userId;

				EndPoint.tag = "EndPoint";
                EndPoint.transform.position = Strip.GetFlatOriginalEndPosition() + Strip.LegOffset;
                EndPoint.transform.LookAt(Strip.GetFlatCurrentMidPoint());
                EndPoint.transform.localEulerAngles = new Vector3(EndPoint.transform.localEulerAngles.x - 90, EndPoint.transform.localEulerAngles.y - 180, EndPoint.transform.localEulerAngles.z);

                EndPoint.AddComponent<BoxCollider>();
                EndCollider = EndPoint.GetComponent<BoxCollider>();
                // The end collider takes the same size as the start's.
                EndCollider.size = new Vector3(_bcSizeX, _bcSizeY, _bcSizeZ);
                EndCollider.enabled = false;

                EndSubMesh = EndPoint.transform.GetChild(0).gameObject;
                EndSubMesh.GetComponent<Renderer>().sharedMaterial = TopMaterial;
                EndSubMesh.tag = "EndPoint";
            }
        }

        public void ScaleStartSelected()
        {
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                return; // Scaling should be taken care of internally
            }
            
            // _prevScale is shared with ScaleEndSelected, so selecting the end after the start
            // overwrites what ResetStartScale restores. For example, (1,1,1) becomes (2,2,2).
            // Calling this twice stores (2,2,2) and gives (4,4,4), so one reset lands on (2,2,2).
            _prevScale = StartPoint.transform.localScale;
            StartPoint.transform.localScale *= _selectedScale;
        }

        public void ScaleEndSelected()
        {
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                return; // Scaling should be taken care of internally
            }
            
            _prevScale = EndPoint.transform.localScale;
            EndPoint.transform.localScale *= _selectedScale;
        }

        public void ResetStartScale()
        {
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                return; // Scaling should be taken care of internally
            }
            
            // Restores the scale stored by the last Scale call on either point. Before any such
            // call, _prevScale is Vector3.zero, and the marker shrinks to nothing.
            StartPoint.transform.localScale = _prevScale;
        }

        public void ResetEndScale()
        {
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                return; // Scaling should be taken care of internally
            }
            
            EndPoint.transform.localScale = _prevScale;
        }
    }
}
