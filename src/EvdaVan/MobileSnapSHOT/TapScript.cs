/*
 * Handles a tap gesture. It first closes the end-of-run panel and flags an active interval message
 * for closing, then ignores taps that hit no object. With a Control key held, the tap moves the
 * airplane to the raycast hit with smoothing. Otherwise it opens the airplane menu, closes option,
 * config and other panels, moves the touch cursor and then acts on the tapped object's name or
 * tag. The isEndPointSelected flag carries over from one tap to the next.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class TapScript : MonoBehaviour
    {
        GameObject[] statusInfoButtons;

        /// <summary>
        /// Set by a tap on a StartPoint or EndPoint tagged object while adjusting a line, and
        /// cleared and logged by the next tap in that mode. That clearing runs before the tag
        /// check, so tapping an end point twice leaves it set again.
        /// </summary>
        bool isEndPointSelected = false;

        void OnTap(TapGesture gesture)
        {
            ConfigurationFilesLoader.StatusPanel_Instance.CloseEndOfRunPanel();

            // The message is flagged only when it is active and not already flagged.
            if (!ConfigurationFilesLoader.StatusPanel_Instance.IsIntervalMsgClose && ConfigurationFilesLoader.StatusPanel_Instance.IsIntervalMsgActive)
            {
                ConfigurationFilesLoader.StatusPanel_Instance.IsIntervalMsgClose = true;
            }
            // Everything below needs a hit object, so a tap on empty space stops after the message
            // handling above.
            if (gesture.Selection == null)
            {
                return;
            }

            // Either Control key turns the tap into a move: the airplane goes to the 3D hit point
            // with smoothing on, and none of the panel or selection handling below runs.
            if (Input.GetKey(KeyCode.LeftControl)  ||  Input.GetKey(KeyCode.RightControl))
            {
                ScreenRaycastData raycast = gesture.Raycast;
                ConfigurationFilesLoader.TcpInteraction_Instance.MoveAirplane(raycast.Hit3D.point);
                ConfigurationFilesLoader.AirplaneController_Instance.IsSmoothing = true;
            }
            else
            {
                // The airplane settings menu opens only when the tapped collider has that exact
                // name and run selection is off.
                if((gesture.Selection.name.Equals("Airplane Collider")) && !RunSelectButtonScript.Instance.IsRunSelection)
                {
                    StatusOptionButtonScript.Instance.EnableAirplaneSettingPanelMenu();
                }

                // If the options menu is in its reset state it is closed. Otherwise an open config
                // panel is toggled shut, but only when not over a panel and with the track-up view
                // off, because that view toggles the panel just below.
                if ((!ConfigurationFilesLoader.CameraController_Instance.OnPanel) && (StatusOptionButtonScript.IsReset))
                {
                    StatusOptionButtonScript.Instance.CloseOptionsMenu();
                }
                else if(!ConfigurationFilesLoader.CameraController_Instance.OnPanel && (UIConfigCommands.Instance.IsShow) && !ConfigurationFilesLoader.TrackupView_Instance.enabled)
                {
                    UIConfigCommands.Instance.ToggleConfigPanel();
                }

                ConfigurationFilesLoader.SnapShotPanelManager_Instance.CloseAllPanels();
                // With the track-up view enabled, the config panel is toggled on every tap that
                // reaches here, whatever the checks above decided.
                if (ConfigurationFilesLoader.TrackupView_Instance.enabled == true)
                {
                    UIConfigCommands.Instance.ToggleConfigPanel();
                }

                Vector3 mainCameraPos = Camera.main.transform.position;

                Vector3 touchPos = Camera.main.WorldToScreenPoint(gesture.Position);

                UnityEngine.Debug.Log("World To Screen Point "+touchPos+".Gesture Position "+gesture.Position);

                // The touch cursor follows every non-Control tap that hits an object, before any
                // mode checks.
                ConfigurationFilesLoader.SnapShotInteraction_Instance.SetTouchCursor(gesture.Position);
                // Selection is already known to be non-null here; Unity's implicit bool check also
                // treats a destroyed object as false.
                if (gesture.Selection)
                {
                    // The cursor moves to the hit point only with GPS active and the overview view
                    // current.
                    if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive)
                    {
                        if (ConfigurationFilesLoader.CameraController_Instance.CurrentView.Equals(camera_views.OVERVIEW))
                        {
                            ScreenRaycastData raycast = gesture.Raycast;
                            ConfigurationFilesLoader.SnapShotInteraction_Instance.MoveCursor(raycast.Hit3D.point);
                        }
                    }

                    if(ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && isEndPointSelected)
                    {
                        UnityEngine.Debug.Log("Tap collided with: " + gesture.Selection.name);
                        isEndPointSelected = false;
                    }

                    // Tap on either adjustline end point
                    if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && gesture.Selection.tag.Equals("StartPoint") || ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && gesture.Selection.tag.Equals("EndPoint"))
                    {
                        // Because && binds tighter than ||, this test reads as adjust-line mode
                        // with a StartPoint tag, or adjust-line mode with an EndPoint tag.
                        isEndPointSelected = true;
                    }

                    // Tap on strip segment while picking a sequence
                    if (gesture.Selection.name.Contains("Strip Collider") && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPickSequence)
                    {
                        // Collider names encode strip id, section id and leg id; int.Parse
                        // throws if a part is not a number.
                        string[] split = FlyPlanStrip.GetStripColliderInfo(gesture.Selection.name);
                        int stripId = int.Parse(split[0]);
                        int sectionId = int.Parse(split[1]);
                        int legId = int.Parse(split[2]);
                        ScreenRaycastData raycast = gesture.Raycast;
                        SequenceButtonScript.AddLineToSequence(stripId, raycast.Hit3D.point, legId);
                    }

                    // This branch also needs GPS active, no run started and no drag in progress.
                    // When it matches, the else-if chain below is skipped even if neither inner
                    // case applies.
                    if (gesture.Selection.name.Contains("Strip Collider") && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive && !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted && !DragScript.IsDrag)
                    {
                        string[] split = FlyPlanStrip.GetStripColliderInfo(gesture.Selection.name);
                        int stripId = int.Parse(split[0]);
                        int sectionId = int.Parse(split[1]);
                        int legId = int.Parse(split[2]);

                        // During run selection, a strip tap does nothing further.
                        if (RunSelectButtonScript.Instance.IsRunSelection)
                        {
                            return;
                        }
                        else if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPickSequence)
                        {
                            ScreenRaycastData raycast = gesture.Raycast;
                            SequenceButtonScript.AddLineToSequence(stripId, raycast.Hit3D.point, legId);
                            return;
                        }
                    }
                    else if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && gesture.Selection.tag.Equals("StartPoint") || ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && gesture.Selection.tag.Equals("EndPoint"))
                    {
                        UnityEngine.Debug.Log("Tap collided with: " + gesture.Selection.name);
                    }
                    else
                    {
                        // Any other tap on an object, including a strip tap that fails the GPS,
                        // run or drag checks, deselects the current line.
                        ConfigurationFilesLoader.SnapShotInteraction_Instance.DeselectLine();
                    }
                }
            }
        }
    }
}
