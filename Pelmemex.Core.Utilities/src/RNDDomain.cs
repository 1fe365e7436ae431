/*
 * Turns on the analysis tool's RnD data export by writing ExportRnDData under the current user's
 * Real-Time PCR Analysis key, creating the key if it is missing.
 */
#region Using Directives
using Microsoft.Win32;
#endregion

namespace Pelmemex.Core.Utilities
{
    public class RNDDomain
    {
        public static void EnableRTAnalysisRNDExport()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                using (RegistryKey subKey = rk.CreateSubKey(@"SOFTWARE\Pelmemex\Velnoria\VelnoRia Real-Time PCR Analysis"))
                {
                    // The flag is stored as the string True, not as a number.
                    subKey.SetValue("ExportRnDData", "True");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }//EnableRTAnalysisRNDExport

    }//end class
}//end namespace
