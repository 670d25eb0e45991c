using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class MessagePanelScript : MonoBehaviour
    {
        public GameObject OKMessageBox;
        public UILabel TitleLabel;
        public UILabel MessageLabel;

        /// <summary>
        /// Shows the OK message box with a new title and message.
        /// </summary>
        public void ResetOKMessageBox(string title, string message)
        {
            TitleLabel.text = title;
            MessageLabel.text = message;
            OKMessageBox.SetActive(true);
        }
    }
}
