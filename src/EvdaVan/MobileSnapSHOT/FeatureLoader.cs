/*
 * An empty Unity component, with no fields or behaviour of its own.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class FeatureLoader : MonoBehaviour
    {
    }
}
