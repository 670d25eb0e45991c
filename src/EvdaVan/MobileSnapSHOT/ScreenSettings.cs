/*
 * The three screen size classes that panel layouts are made for.
 */
namespace EvdaVan.MobileSnapSHOT
{
    public enum ScreenSettings
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}
