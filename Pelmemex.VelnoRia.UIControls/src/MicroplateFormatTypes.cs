/*
 * The plate layouts a widget can build. The second group are older names of the same layouts.
 */
namespace Pelmemex.VelnoRia.UIControls
{
    public enum MicroplateFormatTypes
    {
        Undefined = 0,
        SBS96,
        SBS384,
        SBS384Mod,
        SBS1536,
        VelnoRiaM48,
        VelnoRiaDID,
        VelnoRiaCustom,

        Unknown = Undefined,
        D96 = SBS96,
        DID96 = VelnoRiaDID,
        D48 = VelnoRiaM48,
        ChipFormat = VelnoRiaCustom
    }
}
