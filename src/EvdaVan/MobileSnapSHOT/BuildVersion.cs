namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A build version "major.minor.build"; combined orders versions as numbers.
    /// </summary>
    public class BuildVersion
    {
        public int combined;
        public string versionString;

        /// <summary>
        /// "1.4.2" gives combined 1004002: each part below 1000, missing parts count as 0.
        /// </summary>
        public static BuildVersion parseVersionString(string version)
        {
            string[] parts = version.Trim().Split('.');
            int combined = 0;
            for (int i = 0; i < 3; i++)
            {
                combined = (combined * 1000) + ((i < parts.Length) ? int.Parse(parts[i]) : 0);
            }
            return new BuildVersion { combined = combined, versionString = version };
        }
    }
}
