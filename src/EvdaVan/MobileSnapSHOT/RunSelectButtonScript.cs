using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The run select button; IsRunSelection is true while the user selects a run by dragging.
    /// </summary>
    public class RunSelectButtonScript : MonoBehaviour
    {
        public static RunSelectButtonScript Instance;
        public bool IsRunSelection;
        public GameObject RunSelectMessage;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Starts the countdown after a line was selected by dragging in run selection.
        /// </summary>
        public void StartRunSelectionTimer()
        {
            throw new System.NotImplementedException(); // issue 7
        }
    }
}
