using System.Collections.Generic;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The panel layout for one screen size class (small, medium or large).
    /// </summary>
    public class PanelConfigScript : MonoBehaviour
    {
        public ConfigPanelInfoContainer PanelInfoContainer = new ConfigPanelInfoContainer();
    }

    [System.Serializable]
    public class ConfigPanelInfoContainer
    {
        public List<ConfigPanelInfo> DefaultConfigList = new List<ConfigPanelInfo>();

        public void SetupPanel(GameObject panel, Vector3 position, float scale, bool enabled)
        {
            panel.transform.localPosition = position;
            this.SetPanelScale(panel, scale);
            panel.SetActive(enabled);
        }

        public void SetPanelScale(GameObject panel, float scale)
        {
            panel.transform.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// Places the panel at the offset in UI pixels, keeping its depth.
        /// </summary>
        public void SetPanelPixelOffset(GameObject panel, Vector2 offset)
        {
            panel.transform.localPosition = new Vector3(offset.x, offset.y, panel.transform.localPosition.z);
        }
    }
}
