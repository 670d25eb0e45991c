using System.Globalization;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Status values received from the server (the panel data that requestAllPanelData asks for),
    /// one value per packet; AirplaneHeading is in degrees.
    /// </summary>
    public static class DisplayStatusEntryUpdater
    {
        public static float AirplaneHeading;

        /// <summary>
        /// "heading|90", "tas|140", "bank|21" or "gps|true".
        /// </summary>
        public static void processUpdatePacket(string header, string data)
        {
            switch (header)
            {
                case "heading":
                    AirplaneHeading = float.Parse(data, CultureInfo.InvariantCulture);
                    break;
                case "tas":
                    ConfigurationFilesLoader.StatusPanel_Instance.TASValue = float.Parse(data, CultureInfo.InvariantCulture);
                    break;
                case "bank":
                    ConfigurationFilesLoader.StatusPanel_Instance.BankValue = float.Parse(data, CultureInfo.InvariantCulture);
                    break;
                case "gps":
                    ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive = bool.Parse(data);
                    break;
            }
        }
    }
}
