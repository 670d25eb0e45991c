namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The display configuration file.
    /// </summary>
    public class ConfDisp
    {
        /// <summary>
        /// Nothing in the app reads display configuration, so there is nothing to load.
        /// </summary>
        public void LoadFromFile()
        {
        }
    }
}
