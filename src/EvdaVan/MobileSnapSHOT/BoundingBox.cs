namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The bounding box configuration file.
    /// </summary>
    public class BoundingBox
    {
        /// <summary>
        /// Nothing in the app reads the bounding box file, so there is nothing to load.
        /// </summary>
        public void loadFromFile()
        {
        }
    }
}
