using System;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
    /// <summary>
    /// The optical uniformity calibration of one instrument, as found for a run.
    /// </summary>
    [Serializable]
    public class SystemCalibrationDB
    {
        public string SystemID;

        /// <summary>Folder the calibration was looked up from.</summary>
        public string Location;

        public SystemCalibrationDB(string location, string systemID)
        {
            Location = location;
            SystemID = systemID;
        }
    }
}
