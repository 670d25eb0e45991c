using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// On a ferry plan's 2D label in the list; the current plan's label takes CurrentColor.
    /// </summary>
    public class FerryLabelScript : MonoBehaviour
    {
        public Color CurrentColor = Color.red;

        public void SetCurrentColor()
        {
            this.gameObject.GetUILabelComponent().color = CurrentColor;
        }
    }
}
