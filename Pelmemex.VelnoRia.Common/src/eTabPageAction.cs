/*
 * Serializable tab-page actions NEXT, BACK, CANCEL and BEGIN, numbered 0 through 3.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum eTabPageAction
    {
        NEXT = 0,
        BACK,
        CANCEL,
        BEGIN
    }
}
