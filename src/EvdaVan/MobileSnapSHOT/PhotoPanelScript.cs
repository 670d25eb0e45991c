/*
 * Scales the photo panel, or its options panel separately, by the same factor on all three axes.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class PhotoPanelScript : MonoBehaviour
    {
        public GameObject OptionsPanel;

        public void SetPanelScale(float scale)
        {
            this.transform.localScale = new Vector3(scale, scale, scale);
        }

        public void SetPanelOptionsScale(float scale)
        {
            this.OptionsPanel.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
