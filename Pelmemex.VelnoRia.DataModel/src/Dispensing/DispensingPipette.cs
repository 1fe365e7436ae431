using System;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
    #region public enum DispensingOrientation
    [Serializable]
    public enum DispensingOrientation
    {
        Rows, // filling sample/reagent row by row 
        Columns, // filling sample/reagent Column by Column 
        Horizontal = Rows,
        Vertical = Columns
    }
    #endregion

    #region public enum DispensingPipette
    [Serializable]
    public enum DispensingPipette
    {
        Tips16 = -1,   // 16 pipette tips nanofilling adapter
        Tips8 = 0,     // 8 pipette tips nanofilling adapter
        Tips6 = 1,     // 6 pipette tips nanofilling adapter
        Tips4 = 2,     // 4 pipette tips nanofilling adapter (Flexible Dilution)
        Tips3 = 3,     // 3 pipette tips nanofilling adapter
        Tips2 = 4,     // 2 pipette tips nanofilling adapter
        Tips1 = 5,     // 1 pipette tips nanofilling adapter
        Standard16 = Tips16, Standard8 = Tips8, Standard6 = Tips6, Standard4 = Tips4, Standard3 = Tips3, Standard2 = Tips2,
        Eight = Tips8, Six = Tips6, Four = Tips4, Three = Tips3, Two = Tips2, One = Tips1, Any = Tips16
    }
    #endregion
}
