/*
 * A Unity component that declares no fields or methods of its own.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class RunSelectScript : MonoBehaviour
    {
    }
}
