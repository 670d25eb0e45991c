/*
 * Turns a one-finger drag on the flight-plan view into one of three actions, chosen by shared
 * flags: moving a strip end point while line adjustment is on, checking the strip under the finger
 * during run selection, or panning the whole flight plan. The Started phase records where the drag
 * began. Each Updated phase stores the finger's world position in the static globalDrags, and both
 * closest-object searches measure from that value. The Ended phase either applies the start-to-end
 * offset as a pan or starts the run-selection timer, then clears globalDrags, isDrag and
 * isEndPointSelected. The static flags let other scripts read the drag state, and PinchToZoom
 * clears isDrag while a pinch updates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvdaVan.MobileSnapSHOT
{
    public class DragScript : MonoBehaviour
    {
        /// <summary>
        /// Set true on every drag callback and set false only in the Ended phase here, or by
        /// PinchToZoom during a pinch update; other scripts read it through IsDrag.
        /// </summary>
        public static bool isDrag;

        /// <summary>
        /// True while a run-selection drag is over a strip. If it is still true at Ended, the drag
        /// starts the run-selection timer instead of panning.
        /// </summary>
        public static bool isLineSelected = false;

        /// <summary>
        /// Set on the first update of an end-point adjustment drag. While it is true, the Ended
        /// phase skips the pan, so moving an end point never also shifts the plan. It is reset at
        /// Ended.
        /// </summary>
        public static bool isEndPointSelected = false;

        /// <summary>
        /// World point where the drag began. Ended subtracts it from the final point to get the pan
        /// offset.
        /// </summary>
        private Vector3 startPosition = Vector3.zero;
        /// <summary>
        /// Finger position from the latest Updated phase, zeroed at Ended. GetClosestEndPoint and
        /// GetClosestStrip measure distances from it, so they need an update to have run first.
        /// </summary>
        public static Vector3 globalDrags = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Comma-separated name of the end point returned by SelectEndPoint. Its third field is the
        /// leg ID that picks the sub-plan.
        /// </summary>
        private string startOrEndPoint = null;
        /// <summary>
        /// Copy of the end point name, written only in the leg 2 and leg 3 branches.
        /// </summary>
        public static string startOrEndPointCopy = null;
        private string adjustlegID = null;
        public static string photoStringPointCopy = null;
        /// <summary>
        /// Once GetClosestEndPoint has run this is true, and nothing in this class sets it back to
        /// false. Later updates therefore reuse the tMinEnd found by the first search.
        /// </summary>
        public static bool isFoundEndPoint = false;
        /// <summary>
        /// Nearest strip collider found by GetClosestStrip; its name is parsed for strip, section
        /// and plan IDs.
        /// </summary>
        Transform tMin  = null;
        /// <summary>
        /// Nearest end point found by GetClosestEndPoint; only its name is passed on to
        /// SelectEndPoint.
        /// </summary>
        Transform tMinEnd = null;


        public static bool IsDrag
        {
            get { return isDrag; }
        }

        void Start()
        {

        }

        /// <summary>
        /// Called once for each gesture phase. The Started, Updated and Ended branches below are
        /// independent ifs, so the shared run-selection and worldPos steps run in every phase,
        /// including Started and Ended.
        /// </summary>
        void OnDragGesture(DragGesture gesture)
        {

            // Serves only as the TryParse output. The three fields are parsed again with int.Parse
            // once all of them are known to be valid.
            int intHolder;

            ContinuousGesturePhase phase = gesture.Phase;
            Vector2 delta = gesture.DeltaMove;
            Vector2 total = gesture.TotalMove;

            if (phase == ContinuousGesturePhase.Started)
            {
                // The start hit point (without a hit, the point under the finger at strip height)
                // is kept so the Ended phase can turn the whole drag into one pan offset.
                startPosition = gesture.Raycast.Hit3D.point;
                // Without a selection the raycast hit is not used, and the start point is
                // recomputed from the screen position instead.
                if (gesture.Selection == null)
                {
                    startPosition = Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, Camera.main.transform.position.y - FlyPlanStrip.Height));
                }
                // Moves the touch cursor to the drag start so the touched point is shown.
                ConfigurationFilesLoader.SnapShotInteraction_Instance.SetTouchCursor(startPosition);
                isLineSelected = false;
            }

            // Set in every phase, including Ended, where it is cleared again at the end of the
            // method.
            isDrag = true;

            if (phase == ContinuousGesturePhase.Updated)
            {
                // The Vector2 position converts to a Vector3 with z = 0, so the point is taken at
                // zero depth from the camera.
                globalDrags = Camera.main.ScreenToWorldPoint(gesture.Position);

                if (gesture.Selection != null)
                {

                    // Enters end-point mode on an update that hits something while line adjustment
                    // is on. This applies only to the older triangle display
                    // (UseNewStripEndTriangleDisplayer false). The nearest end point is searched
                    // once.
                    if (isFoundEndPoint == false && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine == true
                        && ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer == false)
                    {
                        isEndPointSelected = true;
                        GetClosestEndPoint();

                    }

                    // Because isEndPointSelected stays true until Ended, every later update of the
                    // same drag keeps moving the end point.
                    if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine == true && isEndPointSelected == true
                        && ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer == false)
                    {

                        if (isFoundEndPoint == false)
                        {
                            GetClosestEndPoint();
                        }

                        Debug.Log("Drag collided with: " + gesture.Selection.name);
                        // Only the nearest end point's name is handed over; SelectEndPoint's
                        // choice is then read back from endOrStartPoint.
                        ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectEndPoint(tMinEnd.name);
                        startOrEndPoint = ConfigurationFilesLoader.SnapShotInteraction_Instance.endOrStartPoint;

                        // Clears isCommandSent on all three sub-plans whenever an end point moves.
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.isCommandSent = false;
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.isCommandSent = false;
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.isCommandSent = false;

                        // With photo ticks turned off the ticks stay hidden; otherwise the display
                        // option decides whether they show.
                        if (FlyPlanLoader.boolRecord.photoTicksShow == false)
                        {
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.EnableStripPhotoTicks(false);
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.EnableStripPhotoTicks(false);
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.EnableStripPhotoTicks(false);
                        }
                        else
                        {
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.EnableStripPhotoTicks(DisplayOptionCommands.isPhotoTickEnabled);
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.EnableStripPhotoTicks(DisplayOptionCommands.isPhotoTickEnabled);
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.EnableStripPhotoTicks(DisplayOptionCommands.isPhotoTickEnabled);
                        }

                        Vector3 newCamPos = Camera.main.ScreenToWorldPoint(gesture.Position);
                        string SelectionName = gesture.Selection.name;
                        string[] hitInfo = SelectionName.Split(',');
                        // The end point name must have at least three comma-separated fields, or
                        // indexing field 2 below throws.
                        string[] endPointFields = startOrEndPoint.Split(',');

                        for (int i = 0; i < 10; i++)
                        {
                            // Field 2 is the leg ID. For example, a name "a,b,2" gives "2" and
                            // routes the drag to SubFlightPlan2.
                            adjustlegID = endPointFields[2];
                        }

                        if (startOrEndPoint.Contains(adjustlegID) == true)
                        {
                            // These are substring tests checked in order 1, 2, 3. A leg ID such as
                            // "12" contains "1" and so goes to sub-plan 1.
                            if (adjustlegID.Contains("1"))
                            {
                                // The end-point texture is the first child of the transform named
                                // startOrEndPoint, found under child 1 of the sub-plan's strips
                                // parent. ChangeEndPoint then moves the end point to the finger's
                                // world position.
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.endPointTexture = (ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.parentStripsGameObject.GetChildGameObject(1).FindChildTransform(startOrEndPoint)).GetChildGameObject(0);
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.ChangeEndPoint(newCamPos, SelectionName, startOrEndPoint);

                            }
                            else if (adjustlegID.Contains("2"))
                            {
                                startOrEndPointCopy = startOrEndPoint;
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.endPointTexture = (ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.parentStripsGameObject.GetChildGameObject(1).FindChildTransform(startOrEndPoint)).GetChildGameObject(0);
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan2.ChangeEndPoint(newCamPos, SelectionName, startOrEndPoint);

                            }
                            else if (adjustlegID.Contains("3"))
                            {
                                startOrEndPointCopy = startOrEndPoint;
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.endPointTexture = (ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.parentStripsGameObject.GetChildGameObject(1).FindChildTransform(startOrEndPoint)).GetChildGameObject(0);
                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan3.ChangeEndPoint(newCamPos, SelectionName, startOrEndPoint);

                            }
                        }

                    }


                }
            }

            // The run-selection check runs only when the camera may drag, GPS is active and no run
            // has started.
            if (ConfigurationFilesLoader.CameraController_Instance.CanDrag() && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive && !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                if (RunSelectButtonScript.Instance.IsRunSelection == true)
                {
                    isLineSelected = true;

                    // The strip check happens only while the run-select panel is hidden. If it is
                    // shown, the line is deselected.
                    if (!ConfigurationFilesLoader.RunSelectScript_Instance.gameObject.activeSelf)
                    {
                        // GetClosestStrip stores its result in tMin, whose name holds the collider
                        // info looked up next.
                        GetClosestStrip();

                        var keyString = tMin.gameObject.name.ToString();
                        string[] closestStripInfo = FlyPlanStrip.GetStripColliderInfo(keyString);

                        // Fields 0, 1 and 2 are the strip, section and flight-plan IDs. All three
                        // must parse as integers, otherwise the line is deselected.
                        if (closestStripInfo != null && closestStripInfo.Length > 2
                            && int.TryParse(closestStripInfo[0], out intHolder)
                            && int.TryParse(closestStripInfo[1], out intHolder)
                            && int.TryParse(closestStripInfo[2], out intHolder))
                        {
                            int stripID = int.Parse(closestStripInfo[0]);
                            int sectionId = int.Parse(closestStripInfo[1]);
                            int flightPlanId = int.Parse(closestStripInfo[2]);

                            Vector3 posOnSelectedStrip = new Vector3(0, 0, 0);
                            Transform subPlanStripsColliderParentGo = ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsCollidersParent(flightPlanId);
                            // Strip IDs count from 1 while child indexes count from 0, so strip 3
                            // is child 2.
                            GameObject stripSectionGameObject = subPlanStripsColliderParentGo.GetChildGameObject(stripID - 1);
                            // The drag point is lifted to the strip's height and converted into
                            // the strip's local space. This makes the test below a box check
                            // around the strip's center.
                            posOnSelectedStrip = stripSectionGameObject.transform.InverseTransformPoint(new Vector3(globalDrags.x, stripSectionGameObject.transform.position.y, globalDrags.z));

                            // The finger stays on the strip when the local x lies in -5..5 and the
                            // local z lies in -1..1. For example, local (3, 0, 0.5) keeps the
                            // selection. Local (6, 0, 0) with nothing hit deselects the line.
                            if (RunSelectButtonScript.Instance.IsRunSelection == true && posOnSelectedStrip.x <= 5 && posOnSelectedStrip.z <= 1f && posOnSelectedStrip.x >= -5 && posOnSelectedStrip.z >= -1)
                            {

                            }
                            else if (gesture.Selection != null)
                            {
                                if (gesture.Selection.name.Contains("Strip Collider"))
                                {
                                }
                            }
                            else
                            {
                                // Outside the box and over nothing, run selection is dropped.
                                isLineSelected = false;
                                ConfigurationFilesLoader.SnapShotInteraction_Instance.DeselectLine();
                            }
                        }
                        else
                        {
                            isLineSelected = false;
                            ConfigurationFilesLoader.SnapShotInteraction_Instance.DeselectLine();
                        }

                    }
                    else
                    {
                        isLineSelected = false;
                        ConfigurationFilesLoader.SnapShotInteraction_Instance.DeselectLine();
                    }
                }

            }

            // The point under the finger at strip height when nothing was hit.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, Camera.main.transform.position.y - FlyPlanStrip.Height));
            // A raycast hit, when there is one, replaces the screen-based point as the drag's
            // current world point.
            if (gesture.Selection != null)
            {
                worldPos = gesture.Raycast.Hit3D.point;
            }

            if (phase == ContinuousGesturePhase.Ended)
            {

                // Panning is skipped while an end point is being moved, while the finger is on a
                // panel, or when the camera may not drag.
                if (ConfigurationFilesLoader.CameraController_Instance.CanDrag() && isEndPointSelected == false && ConfigurationFilesLoader.CameraController_Instance.OnPanel == false)
                {
                    // IsPinch stays true for PinchToZoom.ReleaseTime after a pinch ends, so a drag
                    // that ends just after a pinch does not pan.
                    if (PinchToZoom.IsPinch == false)
                    {
                        if (RunSelectButtonScript.Instance.IsRunSelection == true && isLineSelected == true)
                        {
                            RunSelectButtonScript.Instance.StartRunSelectionTimer();
                        }
                        else if (ConfigurationFilesLoader.Overview_Instance.enabled == true)
                        {
                            if (isLineSelected == false)
                            {
                                // For example, a start of (10, 0, 5) and an end of (14, 0, 2) give
                                // an offset of (4, 0, -3). The y part is dropped so the plan moves
                                // only across the ground.
                                Vector3 offset = worldPos - startPosition;

                                ConfigurationFilesLoader.FlyPlanLoader_Instance.SetFlightPlanObjectOffset(new Vector3(offset.x, 0.0f, offset.z));
                            }
                        }
                    }

                }
                // These resets run at Ended whatever branch ran above, so the next drag starts in
                // pan mode with no stored position.
                globalDrags = new Vector3(0.0f, 0.0f, 0.0f);
                isDrag = false;
                isEndPointSelected = false;
            }
        }

        /// <summary>
        /// Searches the descendants of sub-plan 1's end-point parent (GetComponentsInChildren
        /// includes the parent itself) for the transform nearest globalDrags. Names containing
        /// "Triangle" are skipped. If nothing qualifies, tMinEnd keeps its earlier value. The
        /// method marks isFoundEndPoint so the search is not repeated during the drag.
        /// </summary>
        Transform GetClosestEndPoint()
        {
            Transform[] allDescendants = ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsEndPointsParent(1).GetComponentsInChildren<Transform>();

            float minDist = Mathf.Infinity;

            Vector3 currentPos = globalDrags;

            foreach (Transform t in allDescendants)
            {
                float dist = Vector3.Distance(t.position, currentPos);

                // The strict less-than keeps the first transform found among equally near ones.
                if (dist < minDist && t.name.Contains("Triangle") == false)
                {

                    tMinEnd = t;
                    minDist = dist;
                }

            }


            isFoundEndPoint = true;

            return tMinEnd;
        }
        /// <summary>
        /// Returns the nearest strip collider of sub-plans 1 to 3 to the last drag position; their
        /// parent transforms are also candidates.
        /// </summary>
        Transform GetClosestStrip()
        {

            // Candidates come from sub-plans 1, 2 and 3 in that order, so a tie goes to the lower
            // sub-plan.
            Transform[] allDescendants1 = ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsCollidersParent(1).GetComponentsInChildren<Transform>()
                .Concat(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsCollidersParent(2).GetComponentsInChildren<Transform>())
                .Concat(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsCollidersParent(3).GetComponentsInChildren<Transform>()).ToArray();

            float minDist = Mathf.Infinity;

            Vector3 currentPos = globalDrags;

            foreach (Transform t in allDescendants1)
            {
                float dist = Vector3.Distance(t.position, currentPos);
                // With no candidates tMin keeps its previous value, which may still be null.
                if (dist < minDist)
                {
                    tMin = t;
                    minDist = dist;
                }
            }

            return tMin;
        }
    }
}
