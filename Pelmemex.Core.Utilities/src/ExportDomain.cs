/*
 * Turns on two export options in the analysis tool by writing string flags under the current
 * user's Real-Time PCR Analysis key. Each method creates the key when it is missing, and the two
 * can be called in either order.
 */
#region Using Directives
using Microsoft.Win32;
#endregion

namespace Pelmemex.Core.Utilities
{
    public class ExportDomain
    {
        public static void EnableRTAnalysisSRInletExport()
        {
            try
            {

                RegistryKey rk = Registry.CurrentUser;
                using (RegistryKey subKey = rk.CreateSubKey(@"SOFTWARE\Pelmemex\Velnoria\VelnoRia Real-Time PCR Analysis"))
                {
                    // Enables the export of SR inlet-to-plate mappings. The value is the string True.
                    subKey.SetValue("ExportSRInletToPlateMappings", "True");
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }//EnableRTAnalysisSRInletExport

        public static void EnableRTAnalysisSRInfoExport()
        {
            try
            {

                RegistryKey rk = Registry.CurrentUser;
                using (RegistryKey subKey = rk.CreateSubKey(@"SOFTWARE\Pelmemex\Velnoria\VelnoRia Real-Time PCR Analysis"))
                {
                    // The value name is spelled ExportSRPlateInfor, exactly as the analysis tool reads
                    // it.
                    subKey.SetValue("ExportSRPlateInfor", "True");
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }//EnableRTAnalysisSRInfoExport

    }//end class

}//end namespace
