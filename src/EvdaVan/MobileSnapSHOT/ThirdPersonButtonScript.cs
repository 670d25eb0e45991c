using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The track-up view's third person button; IsThirdPerson is true while the view is seen from
    /// behind the airplane.
    /// </summary>
    public class ThirdPersonButtonScript : MonoBehaviour
    {
        public static bool IsThirdPerson;
    }
}
