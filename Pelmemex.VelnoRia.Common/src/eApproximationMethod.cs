/*
 * Two approximation methods; LINEAR_INTERPOLATION and TABLE are aliases with the same values 0 and
 * 1.
 */
namespace Pelmemex.VelnoRia.Common
{
    public enum eApproximationMethod
    {
        Linear = 0,
        NearestNeighbor,
        LINEAR_INTERPOLATION = Linear,
        TABLE = NearestNeighbor
    }
}
