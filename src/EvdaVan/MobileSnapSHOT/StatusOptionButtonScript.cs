using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The option menus of the status panel.
    /// </summary>
    public class StatusOptionButtonScript : MonoBehaviour
    {
        public static StatusOptionButtonScript Instance;
        /// <summary>
        /// True from the frame after an option menu opens, so the tap that opens a menu does not
        /// also close it.
        /// </summary>
        public static bool IsReset;
        public GameObject GagePanelOptionsMenu;
        public GameObject AirplaneSettingsMenu;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            IsReset = this.GagePanelOptionsMenu.activeSelf || this.AirplaneSettingsMenu.activeSelf;
        }

        public void EnableAirplaneSettingPanelMenu()
        {
            this.AirplaneSettingsMenu.SetActive(true);
        }

        public void CloseOptionsMenu()
        {
            this.GagePanelOptionsMenu.SetActive(false);
            this.AirplaneSettingsMenu.SetActive(false);
            IsReset = false;
        }
    }
}
