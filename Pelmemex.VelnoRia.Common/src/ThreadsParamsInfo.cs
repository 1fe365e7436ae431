/*
 * Carries one thread update whose type field tags its kind, alongside a string, a double and an
 * integer payload.
 */
namespace Pelmemex.VelnoRia.Common
{
    public struct ThreadsParamsInfo
    {
        public eThreadInfoType    type;
        public string   strVal;
        public double   dVal;
        public int      iVal;
    };   

    public enum eThreadInfoType
    {
        UpdateExposureTime = 0,
        UpdateProgressMessage,
        UpdatePrototypeInfo

    };
}
