namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The view the camera controller shows: the top-down overview, the top-down track-up view of
    /// a run, or the third-person view behind the airplane.
    /// </summary>
    public enum camera_views
    {
        OVERVIEW,
        TRACKUP,
        TRACKUP_TP
    }
}
