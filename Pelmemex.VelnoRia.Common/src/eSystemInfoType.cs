/*
 * Kinds of system information, numbered from SystemOnElapsedTime = 0 in declaration order.
 */
namespace Pelmemex.VelnoRia.Common
{
    public enum eSystemInfoType
    {
        SystemOnElapsedTime = 0,
        CCDTemperature,
        ThermoCyclerTemperature,
        LampOnTime
    }
}
