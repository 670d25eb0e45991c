using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The default layout of one panel for a screen size class.
    /// </summary>
    [System.Serializable]
    public class ConfigPanelInfo
    {
        public string PanelName;
        public bool Enabled;
        public Vector3 Position;
        public float Scale = 1f;
        public Vector2 PixelOffset;
    }
}
