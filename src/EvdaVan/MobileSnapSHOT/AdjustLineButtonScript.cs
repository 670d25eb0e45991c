using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The adjust line button; isAdjustLineExec is true while strip ends are being adjusted.
    /// </summary>
    public class AdjustLineButtonScript : MonoBehaviour
    {
        public static bool isAdjustLineExec;
    }
}
