using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Overview colours of the strips by leg: leg one blue, leg two red, leg three black, an
    /// unknown leg grey. The "on" fill marks the end the camera is on, the "off" fill the other
    /// end. Refly strips keep their leg's border and line but take the refly fills.
    /// </summary>
    public static class StripColorsInOverview
    {
        public static Color32 legOneBorder = new Color32(0, 0, 255, 255);
        public static Color32 legOneLine = new Color32(0, 0, 255, 255);
        public static Color32 legOneFillOn = new Color32(0, 0, 255, 255);
        public static Color32 legOneFillOff = new Color32(255, 255, 255, 255);

        public static Color32 legTwoBorder = new Color32(255, 0, 0, 255);
        public static Color32 legTwoLine = new Color32(255, 0, 0, 255);
        public static Color32 legTwoFillOn = new Color32(255, 0, 0, 255);
        public static Color32 legTwoFillOff = new Color32(255, 255, 255, 255);

        public static Color32 legThreeBorder = new Color32(0, 0, 0, 255);
        public static Color32 legThreeLine = new Color32(0, 0, 0, 255);
        public static Color32 legThreeFillOn = new Color32(0, 0, 0, 255);
        public static Color32 legThreeFillOff = new Color32(255, 255, 255, 255);

        public static Color32 legInvalidBorder = new Color32(128, 128, 128, 255);
        public static Color32 legInvalidLine = new Color32(128, 128, 128, 255);
        public static Color32 legInvalidFillOn = new Color32(128, 128, 128, 255);
        public static Color32 legInvalidFillOff = new Color32(255, 255, 255, 255);

        public static Color32 reflyFillOn = new Color32(255, 128, 0, 255);
        public static Color32 reflyFillOff = new Color32(255, 220, 180, 255);
    }
}
