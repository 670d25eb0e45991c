using System.Collections;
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
        /// Seconds the run select message shows before the run on the selected line starts.
        /// </summary>
        public float RunSelectionSeconds = 2f;

        /// <summary>
        /// Starts the countdown after a line was selected by dragging in run selection: the message
        /// shows, then run selection ends and the run on the line still selected starts.
        /// </summary>
        public void StartRunSelectionTimer()
        {
            StartCoroutine(RunSelectionTimer());
        }

        /// <summary>
        /// The button (NGUI click) picks the line selected on the map: run selection, whose
        /// countdown then starts its run (the demo airplane flies it). A drag meanwhile drops the
        /// line.
        /// </summary>
        private void OnClick()
        {
            if (!IsRunSelection && ConfigurationFilesLoader.SnapShotInteraction_Instance.HasSelectedLine && !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                IsRunSelection = true;
                StartRunSelectionTimer();
            }
        }

        private IEnumerator RunSelectionTimer()
        {
            RunSelectMessage.SetActive(true);
            yield return new WaitForSeconds(RunSelectionSeconds);
            RunSelectMessage.SetActive(false);
            IsRunSelection = false;
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.HasSelectedLine)
            {
                ConfigurationFilesLoader.SnapShotInteraction_Instance.StartRun();
            }
        }
    }
}
