using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The status panel: navigation and photo status, track-up labels, flight values from the
    /// server and the end-of-run message.
    /// </summary>
    public class StatusPanelScript : MonoBehaviour
    {
        public GameObject NavigationStatusPanel;
        public GameObject PhotoStatusPanel;
        public UILabel TrackupLabel1;
        public UILabel TrackupLabel2;
        public float TASValue;
        public float BankValue;
        public Vector3 TurnRadiusCenterPoint1;
        public float AltitudeDeviationIncrement;
        public int PlanAltitudeValue;
        public int RunAltitudeValue;
        public string PlanAltitudeSourceText;
        public string PlanAltValueSourceText;
        public bool IsIntervalMsgActive;
        public bool IsIntervalMsgClose;
        public GameObject EndRunPanel;
        public UILabel EndOfRunLabel;
        public UISprite EndOfRunSprite;
        public string EndOfRunText1;
        public string EndOfRunText2;
        public Color EndOfRuntTextColor;
        public Color EndOfRunBGColor;

        /// <summary>
        /// A whole number with at least three digits: 7 gives "007", 1234 gives "1234".
        /// </summary>
        public static string Get3DigitNumberString(int number)
        {
            return number.ToString("000");
        }

        public void CloseEndOfRunPanel()
        {
            NGUITools.SetActiveChildren(this.EndRunPanel, false);
        }
    }
}
