namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Status values received from the server; AirplaneHeading is in degrees.
    /// </summary>
    public static class DisplayStatusEntryUpdater
    {
        public static float AirplaneHeading;
    }
}
