/*
 * Saves and restores the position, scale and visibility of five gage panels through PlayerPrefs,
 * each under a fixed panel name. Saving writes one space-separated string per panel in invariant
 * culture. Loading parses those strings and places each panel through the container of the current
 * panel layout. It then copies the resulting scales and visibility into GagePanelScript and
 * UIConfigCommands, so their size fields and toggles match what is shown.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Keeps the gage panels' layout in PlayerPrefs, one key per panel name of the panel layout:
    /// "x y z scale active" of the panel's local position, scale and visibility.
    /// </summary>
    public static class SaveLoadSettings
    {
        /// <summary>
        /// Builds a new map on each call from the panels GagePanel_Instance holds at that moment,
        /// so saving and loading go through the same keys.
        /// </summary>
        private static Dictionary<string, GameObject> GagePanels()
        {
            GagePanelScript gage = ConfigurationFilesLoader.GagePanel_Instance;
            return new Dictionary<string, GameObject>
            {
                { "Heading Panel", gage.HeadingPanel },
                { "Cross Track Panel", gage.CrossTrackPanel },
                { "Altitude Deviation Panel", gage.AltitudeDeviationPanel },
                { "Course Deviation Panel", gage.CourseDeviationPanel },
                { "Cross Course Panel", gage.CrossCoursePanel }
            };
        }

        public static void SaveMobileSettings()
        {
            foreach (KeyValuePair<string, GameObject> panel in GagePanels())
            {
                Transform t = panel.Value.transform;
                // Only localScale.x is stored, so each panel is treated as uniformly scaled.
                // Example: position (10, -20, 0), scale 0.8 and active give "10 -20 0 0.8 True",
                // which bool.Parse reads back.
                PlayerPrefs.SetString(panel.Key, string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}",
                    t.localPosition.x, t.localPosition.y, t.localPosition.z, t.localScale.x, panel.Value.activeSelf));
            }
        }

        /// <summary>
        /// Applies the saved layout over the current one; panels without a saved value keep theirs.
        /// </summary>
        public static void LoadMobileSettings()
        {
            ConfigPanelInfoContainer container = ConfigurationFilesLoader.Instance.CurrentPanelSetting.PanelInfoContainer;
            foreach (KeyValuePair<string, GameObject> panel in GagePanels())
            {
                string saved = PlayerPrefs.GetString(panel.Key);
                // PlayerPrefs.GetString returns an empty string for a missing key, so a panel that
                // was never saved keeps its current layout.
                if (string.IsNullOrEmpty(saved))
                {
                    continue;
                }
                string[] f = saved.Split(' ');
                // Parsing with the invariant culture matches how the values were saved, so the
                // decimal point parses the same on every device locale.
                CultureInfo invariant = CultureInfo.InvariantCulture;
                Vector3 position = new Vector3(float.Parse(f[0], invariant), float.Parse(f[1], invariant), float.Parse(f[2], invariant));
                container.SetupPanel(panel.Value, position, float.Parse(f[3], invariant), bool.Parse(f[4]));
            }
            // Runs after the loop, so the size fields and toggles follow the shown panels whether
            // or not a saved value was applied.
            GagePanelScript gage = ConfigurationFilesLoader.GagePanel_Instance;
            gage.HeadingPanelSize = gage.HeadingPanel.transform.localScale.x;
            gage.AltitudeDeviationSize = gage.AltitudeDeviationPanel.transform.localScale.x;
            gage.CourseDeviationSize = gage.CourseDeviationPanel.transform.localScale.x;
            UIConfigCommands.Instance.ConfigAltitudeDeviationPanel.IsEnabled = gage.AltitudeDeviationPanel.activeSelf;
            UIConfigCommands.Instance.ConfigCourseDeviationPanel.IsEnabled = gage.CourseDeviationPanel.activeSelf;
        }
    }
}
