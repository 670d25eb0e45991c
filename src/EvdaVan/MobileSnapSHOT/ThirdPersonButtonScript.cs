using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The track-up view's third person button; IsThirdPerson is true while the view is seen from
    /// behind the airplane.
    /// </summary>
    public class ThirdPersonButtonScript : MonoBehaviour
    {
        public static bool IsThirdPerson;

        /// <summary>
        /// In the track-up view, switches between the view from above and from behind the
        /// airplane.
        /// </summary>
        private void OnClick()
        {
            if (!ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
            {
                return;
            }
            IsThirdPerson = !IsThirdPerson;
            if (IsThirdPerson)
            {
                ConfigurationFilesLoader.TrackupView_Instance.EnterThirdPerson();
            }
            else
            {
                ConfigurationFilesLoader.TrackupView_Instance.SetTrackupCamera(ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance());
            }
        }
    }
}
