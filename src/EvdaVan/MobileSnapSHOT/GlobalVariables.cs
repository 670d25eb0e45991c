/*
 * A single static flag, false until some code sets it, shared program-wide.
 */
namespace EvdaVan.MobileSnapSHOT
{
    public static class GlobalVariables
    {
        public static bool runInProgress;
    }
}
