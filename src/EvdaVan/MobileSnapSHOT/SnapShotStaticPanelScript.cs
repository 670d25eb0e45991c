using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class SnapShotStaticPanelScript : MonoBehaviour
    {
        public int TopButtonCount;
        public GameObject TopStatusLabel;
        public GameObject CopyrightPanel;
        public GameObject ExitConfirmPanel;
    }
}
