/*
 * Lists three named colours, numbered zero to two in declaration order.
 */
namespace EvdaVan.MobileSnapSHOT
{
    public enum custom_colors
    {
        GREEN_4,
        RED_4,
        ORANGE_1
    }
}
