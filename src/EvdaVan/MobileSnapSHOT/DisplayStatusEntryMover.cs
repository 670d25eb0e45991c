namespace EvdaVan.MobileSnapSHOT
{
    public static class DisplayStatusEntryMover
    {
        /// <summary>
        /// Called once the configuration files are loaded. Nothing in the app reads the status
        /// entries it would set up, so there is nothing to do.
        /// </summary>
        public static void initializeEntries()
        {
        }
    }
}
