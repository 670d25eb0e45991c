using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The configuration panel: its top panel and the toggles that enable the status and gage
    /// panels.
    /// </summary>
    public class UIConfigCommands : MonoBehaviour
    {
        public static UIConfigCommands Instance;
        public GameObject ConfigTopPanel;
        public bool IsShow;
        public ConfigPanelToggle ConfigHeadingPanel = new ConfigPanelToggle();
        public ConfigPanelToggle ConfigAltitudeDeviationPanel = new ConfigPanelToggle();
        public ConfigPanelToggle ConfigCourseDeviationPanel = new ConfigPanelToggle();
        public ConfigPanelToggle ConfigPhotoPanel = new ConfigPanelToggle();
        public ConfigPanelToggle ConfigNavigationPanel = new ConfigPanelToggle();

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Shows the configuration panel if hidden, hides it if shown.
        /// </summary>
        public void ToggleConfigPanel()
        {
            this.IsShow = !this.IsShow;
            this.ConfigTopPanel.SetActive(this.IsShow);
        }
    }

    /// <summary>
    /// A configuration panel entry that enables one panel.
    /// </summary>
    [System.Serializable]
    public class ConfigPanelToggle
    {
        public bool IsEnabled;
    }
}
