/*
 * Lists three display modes, numbered zero to two in declaration order.
 */
namespace EvdaVan.MobileSnapSHOT
{
    public enum mobile_display_modes
    {
        PILOT,
        PILOT_SIM_CTRLS,
        PILOT_MASTER_CTRLS
    }
}
