/*
 * Exposes the tooltip panel through a static Instance, set to whichever component last ran Awake.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class ToolTipManager : MonoBehaviour
    {
        public static ToolTipManager Instance;
        public GameObject ToolTipPanel;

        private void Awake()
        {
            Instance = this;
        }
    }
}
