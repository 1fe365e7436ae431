using System;

namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
    /// <summary>
    /// Finds the optical uniformity calibration that applies to a run.
    /// </summary>
    public static class OpticalUniformityCorrection
    {
        /// <summary>
        /// The calibration of the instrument systemID for a run kept in directory; null when the run
        /// names no instrument (a new or template run).
        /// </summary>
        public static SystemCalibrationDB GetMySystemDB(string directory, string systemID)
        {
            if (string.IsNullOrEmpty(systemID))
            {
                return null;
            }
            return new SystemCalibrationDB(directory, systemID);
        }
    }
}
