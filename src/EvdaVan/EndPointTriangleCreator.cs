/*
 * Declares an empty MonoBehaviour component; it holds no fields or methods.
 */
using UnityEngine;

namespace EvdaVan
{
    namespace MobileSnapSHOT
    {
        public class EndPointTriangleCreator : MonoBehaviour
        {
        }
    }
}
