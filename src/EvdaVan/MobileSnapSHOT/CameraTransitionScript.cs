/*
 * Declares a scene component that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class CameraTransitionScript : MonoBehaviour
    {
    }
}
