using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class SnapShotPanelManagerScript : MonoBehaviour
    {
        /// <summary>
        /// The pop-up panels that a tap on the map closes.
        /// </summary>
        public GameObject[] Panels = new GameObject[0];

        public void CloseAllPanels()
        {
            foreach (GameObject panel in this.Panels)
            {
                panel.SetActive(false);
            }
        }
    }
}
