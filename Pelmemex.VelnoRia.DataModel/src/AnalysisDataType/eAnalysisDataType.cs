/*
 * Defines a serializable enum of analysis data types whose only member is BOOL2D.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    #region enum eAnalysisDataType
    [Serializable]
    public enum eAnalysisDataType
    {
        BOOL2D,
    }
    #endregion
}
