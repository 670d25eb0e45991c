using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A Unity component that declares no fields or methods of its own.
    /// </summary>
    public class SimulatorPanelScript : MonoBehaviour
    {
    }
}
