using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A screen resolution that the panel layouts are made for.
    /// </summary>
    public class PanelResolutionScript : MonoBehaviour
    {
        public int ScreenWidth;
        public int ScreenHeight;
    }
}
