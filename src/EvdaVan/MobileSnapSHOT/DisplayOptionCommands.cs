using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The display options menu; isPhotoTickEnabled is the "photo ticks" option.
    /// </summary>
    public class DisplayOptionCommands : MonoBehaviour
    {
        public static bool isPhotoTickEnabled = true;
    }
}
