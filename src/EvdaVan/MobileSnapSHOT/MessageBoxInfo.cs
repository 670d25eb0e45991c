/*
 * Holds the title and message text of a message box together.
 */
namespace EvdaVan.MobileSnapSHOT
{
    public struct MessageBoxInfo
    {
        public string Title;
        public string Message;
    }
}
