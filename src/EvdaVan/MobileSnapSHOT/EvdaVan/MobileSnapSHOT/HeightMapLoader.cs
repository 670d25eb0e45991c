/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT.EvdaVan.MobileSnapSHOT
{
    public class HeightMapLoader : MonoBehaviour
    {
    }
}
