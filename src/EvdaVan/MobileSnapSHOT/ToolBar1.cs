using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The toolbar on "ToolBar".
    /// </summary>
    public class ToolBar1 : MonoBehaviour
    {
        /// <summary>
        /// Called once the configuration files are loaded. Nothing in the app reads what it would
        /// load, so there is nothing to do.
        /// </summary>
        public void LoadToolBar()
        {
        }
    }

    /// <summary>
    /// A toolbar button: whether it can be pressed and whether it is pressed in.
    /// </summary>
    [System.Serializable]
    public class ToolbarButton
    {
        public bool enabled = true;
        public bool toggled;
    }
}
