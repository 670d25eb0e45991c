/*
 * A Unity component that holds references to five gage panel objects and three size factors, plus
 * four static gage values shared by all instances.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The gage panels and the values they show.
    /// </summary>
    public class GagePanelScript : MonoBehaviour
    {
        public static float CourseDeviationValue;
        public static float CourseDeviationIncrement;
        public static float CrossCourseValue;
        public static float CrossCourseSelectedRunValue;
        public GameObject HeadingPanel;
        public GameObject CrossTrackPanel;
        public GameObject AltitudeDeviationPanel;
        public GameObject CourseDeviationPanel;
        public GameObject CrossCoursePanel;
        /// <summary>
        /// Default to 1; a value set in the Inspector replaces it.
        /// </summary>
        public float HeadingPanelSize = 1f;
        public float AltitudeDeviationSize = 1f;
        public float CourseDeviationSize = 1f;
    }
}
