/*
 * Error message identifiers; the only member, Cancelled_By_The_User, is also the default value 0.
 */
namespace Pelmemex.VelnoRia.Common
{
    public enum eErrorMsg
    {
        Cancelled_By_The_User = 0
    }
}
