/*
 * Reads and writes per-user and per-machine registry values through static helpers, so no instance
 * is needed. The Set and Get helpers build a full key path from VelnoRiaKey or
 * VelnoRiaLocalMachineKey, which append ApplicationKey when it is set, so setting ApplicationKey
 * redirects all later reads and writes. Most failures are caught and turned into a false return,
 * and the exception message is kept in one shared ErrorString. The string fields below are value
 * names to pass as strValueName. SpecialFileProcess is answered as true by the per-user readers
 * without touching the registry.
 */
using System;
using Microsoft.Win32;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Summary description for RegistryAccess.
    /// </summary>
    public class RegistryAccess
    {
        /// <summary>
        /// Joining a RegistryKey with a string uses the key's name, so this becomes
        /// "HKEY_CURRENT_USER\SOFTWARE\Pelmemex". Registry.SetValue and Registry.GetValue need a
        /// full name like this that starts with the root hive.
        /// </summary>
        public static string PelmemexKey = Registry.CurrentUser + @"\SOFTWARE\Pelmemex";
        /// <summary>
        /// Same form under the machine hive, giving "HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex".
        /// </summary>
        public static string PelmemexLocalMachineKey = Registry.LocalMachine + @"\SOFTWARE\Pelmemex";
        /// <summary>
        /// Optional sub-key name under VelnoRia. When it is null or empty, values live directly in
        /// the VelnoRia key. Because it is static, it is shared by every caller in the process, so
        /// it should be set before the first read or write.
        /// </summary>
        public static string ApplicationKey;
        /// <summary>
        /// Recomputed on each access, so a change to ApplicationKey takes effect at once. For
        /// example, ApplicationKey "RT" gives "HKEY_CURRENT_USER\SOFTWARE\Pelmemex\VelnoRia\RT".
        /// </summary>
        public static string VelnoRiaKey
        {
            get
            {
                // The empty check keeps a trailing backslash out of the key name when no
                // application sub-key is set.
                if (string.IsNullOrEmpty(ApplicationKey))
                    return PelmemexKey + @"\VelnoRia";
                return PelmemexKey + @"\VelnoRia\" + ApplicationKey;
            }
        }
        /// <summary>
        /// Machine-wide counterpart of VelnoRiaKey, built the same way on PelmemexLocalMachineKey.
        /// </summary>
        public static string VelnoRiaLocalMachineKey
        {
            get
            {
                if (string.IsNullOrEmpty(ApplicationKey))
                    return PelmemexLocalMachineKey + @"\VelnoRia";
                return PelmemexLocalMachineKey + @"\VelnoRia\" + ApplicationKey;
            }
        }

        //keys: currently only for real time applicaiton
        public static string SystemConfigFileName = "SystemConfigFileName";
        public static string HDSystem = "HD";
        public static string SaveCalImages = "SaveCalImages";
        public static string MaxCalibrationTemperature = "MaxAutoExposureTemperature";
        public static string ForcePCRCompensation = "ForcePCRCompensation";
        public static string LastProjectPath = "LastProjectPath";

        // for data collection only
        public static string LastDataCollectionProjectPath = "LastDataCollectionProjectPath";
        public static string LastSamplePlatePath = "LastSamplePlatePath";
        public static string LastReagentPlatePath = "LastReagentPlatePath";
        public static string LastSampleMappingPath = "LastSampleMappingPath";
        public static string LastReagentMappingPath = "LastReagentMappingPath";
        public static string LastPlateMappingPath = "LastPlateMappingPath";
        public static string LastQCRulesPath = "LastQCRulesPath";
        /// <summary>
        /// Holds the same value name as LastProjectPath, so the export location and the project
        /// location read and write one shared registry value.
        /// </summary>
        public static string LastExportPath = "LastProjectPath";
        public static string LastProtocolPath = "LastProtocolPath";
        public static string LastUseBarcodeAsChipRunName = "UseBarcodeAsChipRunName";
        public static string ColorLookUpTableKey = "ColorLookUpTable";
        public static string ExportRnDData = "ExportRnDData";
        public static string SpecialFileProcess = "SpecialFileProcess";
        public static string ShowCompensationModel = "ShowCompensationModel";
        public static string LastCrashedProjectPath = "LastCrashedProjectPath";
        public static string LastCrashedChipRunFileName = "LastCrashedChipRunFileName";
        public static string LastLampFanFailure = "LastLampFanFailure";
        public static string GenotypingAssayDatabaseLocation = "GenotypingAssayDatabaseLocation";
        public static string GenotypingAdaptiveAssayDatabaseLocation = "GenotypingAdaptiveAssayDatabaseLocation";
        public static string GenotypingAdaptiveAssayDatabaseEnabled = "GenotypingAdaptiveAssayDatabaseEnabled";
        public static string GenotypingAdaptiveAssayDatabaseFilterBySystemID = "GenotypingAdaptiveAssayDatabaseFilterBySystemID";
        public static string GenotypingQCFileLocation = "GenotypingQCFileLocation";
        public static string GenotypingRobustVariationalBayes = "GenotypingRobustVariationalBayes";
        public static string ExportCommandDirectory = "ExportCommandDirectory";
        public static string UpdateCommandDirectory = "UpdateCommandDirectory";
        public static string UploadCommandDirectory = "UploadCommandDirectory";
        public static string LastOpticalChipCalibrationDB = "LastOpticalChipCalibrationDB";
        public static string LastOpticalSysCalibrationDB = "LastOpticalSysCalibrationDB";
        public static string LastOpticalSysExportDirectory = "LastOpticalSysExportDirectory";
        public static string FlexArrayUsageTrackingFileName = "FlexArrayUsageTrackingFileName";

        /// <summary> error messages </summary>
        private static string m_strErrorString;
        /// <summary> ErrorString </summary>
        public static string ErrorString
        {
            // Holds the message of the most recent caught failure from any method here. It is not
            // cleared on success, so it only means something right after a call has returned
            // false.
            get { return m_strErrorString; }
        }

        /// <summary>set a value to a specified key</summary>
        public static bool SetValue(string strValueName, object ObjValue)
        {
            try
            {
                // Registry.SetValue creates the key if it is missing and picks the value type from
                // the object. An int is stored as a DWORD, and a bool is stored as its text, so
                // SetValue(name, true) stores "True", which IsValueTrue accepts.
                Microsoft.Win32.Registry.SetValue(VelnoRiaKey, strValueName, ObjValue);
            }
            catch (Exception e)
            {
                // Any exception, such as a refused write, stops here, and the caller sees only
                // false.
                m_strErrorString = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetValue(string strValueName, out bool bReturned)
        {
            Object ObjValue = null;
            // SpecialFileProcess is answered as true without reading the registry, so anything
            // stored under that name is never used by this overload.
            if (strValueName == SpecialFileProcess)    // always return true
            {
                bReturned = true;
                return true;
            }

            try
            {
                // Returns null when the key path does not exist and also when the value name is
                // missing, because null is passed as the default. Both cases end in the false
                // return below.
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                bReturned = false;
                return false;
            }

            if (ObjValue == null)
            {
                bReturned = false;
                return false;
            }

            try
            {
                // Stored text such as "True" or "false" converts, and a DWORD converts to true
                // when it is nonzero. Text such as "1" cannot be parsed, so it lands in the catch
                // and the method returns false with bReturned false.
                bReturned = Convert.ToBoolean(ObjValue);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                bReturned = false;
                return false;
            }

            // True means a value was found and converted. On any false return bReturned is also
            // false, so a stored false cannot be told apart from a missing value by the out value
            // alone.
            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetValue(string strValueName, out string StrReturned)
        {
            Object ObjValue = null;

            if (strValueName == SpecialFileProcess)    // always return true
            {
                // Follows the bool overload's shortcut and returns the text "True", so an
                // upper-case comparison with "TRUE" succeeds.
                StrReturned = "True";
                return true;
            }

            try
            {
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                StrReturned = null;
                return false;
            }

            if (ObjValue == null)
            {
                StrReturned = null;
                return false;
            }

            // Any stored type is turned into text. A DWORD 1 becomes "1", and a multi-string array
            // becomes its type name rather than its items.
            StrReturned = Convert.ToString(ObjValue);
            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetValue(string strValueName, string subKey, out int iReturned)
        {
            Object ObjValue = null;
            try
            {
                // Reads from a child key of VelnoRiaKey. For example, subKey "Analysis" reads
                // "...\VelnoRia\Analysis", or "...\VelnoRia\<ApplicationKey>\Analysis" when an
                // application key is set.
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaKey + @"\" + subKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                iReturned = 0;
                return false;
            }

            if (ObjValue == null)
            {
                iReturned = 0;
                return false;
            }

            // This conversion is outside the try, so a value that is neither a number nor numeric
            // text throws to the caller instead of returning false.
            iReturned = Convert.ToInt32(ObjValue);
            return true;
        }

        /// <summary> delete a value </summary>
        public static void DeleteValue(string strValueName)
        {
            try
            {
                // The path is relative to HKEY_CURRENT_USER and is not taken from VelnoRiaKey, so
                // ApplicationKey is appended here without the empty check that the property makes.
                string packageName = @"SOFTWARE\Pelmemex\VelnoRia\" + ApplicationKey;
                //open the desired key, set writable param to true
                using (Microsoft.Win32.RegistryKey appNameKey = Registry.CurrentUser.OpenSubKey(packageName, true))
                {
                    // OpenSubKey returns null when the key does not exist, and
                    // RegistryKey.DeleteValue throws when the value is absent. Both failures reach
                    // the catch below.
                    appNameKey.DeleteValue(strValueName);
                }
            }
            catch
            {
                // Failures are only written to the console. ErrorString is not updated and nothing
                // is returned, so callers get no signal.
                Console.WriteLine("Can't delete registry value: " + VelnoRiaKey + @"\" + strValueName);
            }
        }

        /// <summary> determine if a key value is true </summary>
        public static bool IsValueTrue(string strValueName)
        {
            // Checked here too, so the shortcut holds before any registry read.
            if (strValueName == SpecialFileProcess)    // always return true
                return true;

            string strRead;
            // The comparison ignores case, so stored "True" or "true" pass, while a DWORD 1 reads
            // as "1" and gives false. A missing value gives false because && stops before strRead
            // is used.
            if (GetValue(strValueName, out strRead) && strRead.ToUpper() == "TRUE")
                return true;
            return false;
        }

        /// <summary> open a sub key </summary>
        public static RegistryKey GetSubKey(string szSubKeyName)
        {
            // CreateSubKey opens the key if it exists or creates it, and returns a writable
            // RegistryKey that the caller owns and should dispose. The name goes directly under
            // VelnoRia, so ApplicationKey is not applied.
            return Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Pelmemex\VelnoRia\" + szSubKeyName);
        }

        /// <summary>set a value to a specified key</summary>
        public static bool SetLocalMachineValue(string strValueName, object ObjValue)
        {
            try
            {
                // Writes under HKEY_LOCAL_MACHINE usually need elevated rights. When access is
                // refused, the exception is caught and false is returned.
                Microsoft.Win32.Registry.SetValue(VelnoRiaLocalMachineKey, strValueName, ObjValue);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetLocalMachineValue(string strValueName, out bool bReturned)
        {
            Object ObjValue = null;
            try
            {
                // Unlike the per-user readers, the machine-wide readers have no SpecialFileProcess
                // shortcut and always read the registry.
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaLocalMachineKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                bReturned = false;
                return false;
            }

            if (ObjValue == null)
            {
                bReturned = false;
                return false;
            }

            try
            {
                // Same conversion rules as the per-user bool reader: "True" or "False" text and
                // any DWORD succeed, while text that cannot be parsed returns false.
                bReturned = Convert.ToBoolean(ObjValue);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                bReturned = false;
                return false;
            }

            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetLocalMachineValue(string strValueName, out string StrReturned)
        {
            Object ObjValue = null;
            try
            {
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaLocalMachineKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                StrReturned = null;
                return false;
            }

            if (ObjValue == null)
            {
                StrReturned = null;
                return false;
            }

            StrReturned = Convert.ToString(ObjValue);
            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetLocalMachineValue(string strValueName, out int iReturned)
        {
            Object ObjValue = null;
            try
            {
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaLocalMachineKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                iReturned = 0;
                return false;
            }

            if (ObjValue == null)
            {
                iReturned = 0;
                return false;
            }

            // As in the per-user integer reader, a failed conversion is not caught and is thrown
            // to the caller.
            iReturned = Convert.ToInt32(ObjValue);
            return true;
        }

        /// <summary>get a value from a specified key</summary>
        public static bool GetLocalMachineValue(string strValueName, string subKey, out int iReturned)
        {
            Object ObjValue = null;
            try
            {
                // subKey is appended below VelnoRiaLocalMachineKey, so it also sits under
                // ApplicationKey when that is set.
                ObjValue = Microsoft.Win32.Registry.GetValue(VelnoRiaLocalMachineKey + @"\" + subKey, strValueName, null);
            }
            catch (Exception e)
            {
                m_strErrorString = e.Message;
                iReturned = 0;
                return false;
            }

            if (ObjValue == null)
            {
                iReturned = 0;
                return false;
            }

            iReturned = Convert.ToInt32(ObjValue);
            return true;
        }

        /// <summary> open a sub key </summary>
        public static RegistryKey GetLocalMachineSubKey(string szSubKeyName)
        {
            // Opens or creates the key under HKEY_LOCAL_MACHINE, which commonly fails without
            // administrative rights. No exception is caught here, so it reaches the caller. The
            // caller must dispose the returned key.
            return Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Pelmemex\VelnoRia\" + szSubKeyName);
        }

        /// <summary>Defintions for real time application</summary>
        public enum AnalysisParamterKeys
        {
            /// <summary>Defintions for real time application</summary>
            QualityThreshold,
            /// <summary>Defintions for real time application</summary>
            BaselineCorrection,
            /// <summary>Defintions for real time application</summary>
            CtThresholdMethod,
            /// <summary>Defintions for real time application</summary>
            PeakSensitivity,
            /// <summary>Defintions for real time application</summary>
            PeakRatioThreshold,
            /// <summary>Defintions for real time application</summary>
            CtRangeMinimum,
            /// <summary>Defintions for real time application</summary>
            CtRangeMaximum,
            /// <summary>Defintions for real time application</summary>
            EndPointQualityThreshold,
            /// <summary>Defintions for real time application</summary>
            EndPointIntensityThresholdMethod,
            /// <summary>Defintions for real time application</summary>
            NormalizationMethod,
            /// <summary>Defintions for real time application</summary>
            GenotypingClusteringMethod,
            /// <summary>Defintions for real time application</summary>
            ConfidenceThreshold,
            /// <summary>Defintions for real time application</summary>
            CNVThreshold,
            /// <summary>Defintions for real time application</summary>
            PassiveDyeUniformityCheck,
            /// <summary>Defintions for real time application</summary>
            CountLowForegroundPixelsInChamber,
            /// <summary>Defintions for real time application</summary>
            CountLowForegroundPixelsInChamberHistogramBuskets,
            /// <summary>Defintions for real time application</summary>
            CountLowForegroundPixelsInChamberFilename,
            /// <summary>Defintions for real time application</summary>
            MinimumRadius,
        };

        /// <summary>Defintions for real time application</summary>
        public enum DataExportKeys
        {
            /// <summary>Defintions for real time application</summary>
            ExportPathSelection,
            /// <summary>Defintions for real time application</summary>
            ExportUserPath,
            /// <summary>Defintions for real time application</summary>
            ExportComments,
            /// <summary>Defintions for real time application</summary>
            ExportMarkUserPassFail,
            /// <summary>Defintions for real time application</summary>
            ExportReagentReferenceCount,
            /// <summary>Defintions for real time application</summary>
            ExportFailForLowQuality,
            /// <summary>Defintions for real time application</summary>
            ExportSRPlateInfor,
            /// <summary>Defintions for real time application</summary>
            ExportAllAnalysisParameters,
            /// <summary>Defintions for real time application</summary>
            ExportHetRatio,
            /// <summary>Defintions for real time application</summary>
            ExportSRInletToPlateMappings
        };

        /// <summary>Genotyping additional annotation keys</summary>
        public enum GenotypingAnnotationKeys
        {
            /// <summary>Genotyping additional annotation keys</summary>
            GenotypingSampleIDEnabled
        };
    }
}
