/*
 * Lists XML attribute names as a serializable enum numbered from SystemID = 0 in declaration
 * order, so inserting a member renumbers every member after it.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum PELMEMEX_XML_ATTRIBUTES
    {
        SystemID = 0,
        Company,
        Doc_Name,
        Purpose,
        Created_Date,
        Created_By,
        Modified_Date,
        Modified_By,
        File_Type,
        Version,
        Comment,
        SimulationON,
        AutoFocusON,
        UseGridAlgorithm
    }
}
