namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
    #region enum ScanOrder
    // Reader data is saved in the order of XY scan
    internal enum ScanOrder
    {
        // Row by Row scanning (From Top left to Bottom right)
        RowByRow_TL2BR = 0,
        
        // Row by Row scanning (From Bottom right to Top left)
        RowByRow_BR2TL,
    }
    #endregion
}
