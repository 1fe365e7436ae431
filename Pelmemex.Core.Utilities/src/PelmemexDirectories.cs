/*
 * Builds the standard folder paths under RegistrySettings.DataDrive and makes sure they exist on
 * disk. The static constructor runs before the first read of any member, so touching any path
 * property creates the whole folder tree once per process. Each property rebuilds its string on
 * every read, and every path ends in a separator so a file name can be appended directly. For
 * example, a DataDrive of "D:\" gives "D:\Data\" for Data and "D:\Data\Logs\OldLogs\" for OldLogs.
 * The class also provides a cache purge and a recursive folder copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;

namespace Pelmemex.Core.Utilities
{
    [Export]
    public static class PelmemexDirectories
    {
        /// <summary>
        /// Each folder is checked and created in turn. A failure from CreateDirectory (bad drive,
        /// no access) escapes the static constructor, and the runtime then reports it as a
        /// TypeInitializationException on every later use of the class.
        /// </summary>
        static PelmemexDirectories()
        {
            if (!Directory.Exists(Data))
                Directory.CreateDirectory(Data);

            if (!Directory.Exists(Settings))
                Directory.CreateDirectory(Settings);

            // Monitor lies inside Telemetry. CreateDirectory also creates missing parent folders,
            // so Telemetry already exists by the time its own check further down runs, and that
            // check then does nothing.
            if (!Directory.Exists(Monitor))
                Directory.CreateDirectory(Monitor);

            if (!Directory.Exists(Cache))
                Directory.CreateDirectory(Cache);

            if (!Directory.Exists(Scripts))
                Directory.CreateDirectory(Scripts);

            if (!Directory.Exists(Workloads))
                Directory.CreateDirectory(Workloads);

            if (!Directory.Exists(User))
                Directory.CreateDirectory(User);

            // UserWorkloads depends on User, which is created just above. CreateDirectory would
            // also create User if it were missing.
            if (!Directory.Exists(UserWorkloads))
                Directory.CreateDirectory(UserWorkloads);

            if (!Directory.Exists(UserTemp))
                Directory.CreateDirectory(UserTemp);

            if (!Directory.Exists(Log))
                Directory.CreateDirectory(Log);

            if (!Directory.Exists(OldLogs))
                Directory.CreateDirectory(OldLogs);

            if (!Directory.Exists(ScriptLogs))
                Directory.CreateDirectory(ScriptLogs);

            if (!Directory.Exists(InstrumentLogs))
                Directory.CreateDirectory(InstrumentLogs);

            if (!Directory.Exists(SettingLogs))
                Directory.CreateDirectory(SettingLogs);

            if (!Directory.Exists(InstallLogs))
                Directory.CreateDirectory(InstallLogs);

            if (!Directory.Exists(HardwareExportLogs))
                Directory.CreateDirectory(HardwareExportLogs);

            if (!Directory.Exists(Runs))
                Directory.CreateDirectory(Runs);

            if (!Directory.Exists(Telemetry))
                Directory.CreateDirectory(Telemetry);

            if (!Directory.Exists(BarcodeImages))
                Directory.CreateDirectory(BarcodeImages);

            if (!Directory.Exists(NetworkExport))
                Directory.CreateDirectory(NetworkExport);
        }

        /// <summary>
        /// Data, Scripts, Settings, Cache, Log, Runs, Telemetry, BarcodeImages and NetworkExport
        /// each build their path straight from DataDrive instead of from Data, so they all begin
        /// with the same "\Data\" segment.
        /// </summary>
        public static string Data
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data") + Path.DirectorySeparatorChar; }
        }

        public static string Scripts
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Scripts") + Path.DirectorySeparatorChar; }
        }

        public static string Workloads
        {
            get { return Path.Combine(Data, "Workloads") + Path.DirectorySeparatorChar; }
        }

        public static string User
        {
            get { return Path.Combine(Data, "User") + Path.DirectorySeparatorChar; }
        }

        public static string UserWorkloads
        {
            get { return Path.Combine(User, "Workloads") + Path.DirectorySeparatorChar; }
        }
        
        public static string UserTemp
        {
            get { return Path.Combine(User, "Temp") + Path.DirectorySeparatorChar; }
        }

        public static string Settings
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Settings") + Path.DirectorySeparatorChar; }
        }

        public static string Monitor
        {
            get { return Path.Combine(Telemetry, "Monitor") + Path.DirectorySeparatorChar; }
        }

        public static string Cache
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Cache") + Path.DirectorySeparatorChar; }
        }

        public static string Log
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Logs") + Path.DirectorySeparatorChar; }
        }

        public static string OldLogs
        {
            get { return Path.Combine(Log, "OldLogs") + Path.DirectorySeparatorChar; }
        }

        public static string ScriptLogs
        {
            get { return Path.Combine(Log, "ScriptLogs") + Path.DirectorySeparatorChar; }
        }
        
        public static string InstrumentLogs
        {
            get { return Path.Combine(Log, "InstrumentLogs") + Path.DirectorySeparatorChar; }
        }

        public static string SettingLogs
        {
            get { return Path.Combine(Log, "SettingLogs") + Path.DirectorySeparatorChar; }
        }

        public static string InstallLogs
        {
            get { return Path.Combine(Log, "InstallLogs") + Path.DirectorySeparatorChar; }
        }

        public static string HardwareExportLogs
        {
            get { return Path.Combine(Log, "HardwareExportLogs") + Path.DirectorySeparatorChar; }
        }

        public static string Runs
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Runs") + Path.DirectorySeparatorChar; }
        }

        public static string Telemetry
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "Telemetry") + Path.DirectorySeparatorChar; }
        }

        public static string BarcodeImages
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "BarcodeImages") + Path.DirectorySeparatorChar; }
        }

        public static string NetworkExport
        {
            get { return Path.Combine(RegistrySettings.DataDrive, "Data", "NetworkExport") + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// Deletes only the files at the top level of Cache. Subfolders and their contents stay in
        /// place. If File.Delete throws, for example on a locked file, the loop stops and the
        /// remaining files are not deleted.
        /// </summary>
        public static void ClearCache()
        {
            if (Directory.Exists(Cache))
                foreach (string file in Directory.GetFiles(Cache))
                    File.Delete(file);
        }


        /// <summary>
        /// Copies every file in sourceDir into destinationDir. When recursive is true it does the
        /// same for every subfolder at any depth. It throws DirectoryNotFoundException when the
        /// source does not exist.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDir);

            // Check if the source directory exists
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);

            // Cache directories before we start copying
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destinationDir);

            // Get the files in the source directory and copy to the destination directory
            foreach (FileInfo file in dir.GetFiles())
            {
                string targetFilePath = Path.Combine(destinationDir, file.Name);
                // CopyTo without the overwrite flag throws IOException if the target file already
                // exists. Copying into a folder that already holds a file of the same name fails
                // part way, and the files copied before that point remain.
                file.CopyTo(targetFilePath);
            }

            // If recursive and copying subdirectories, recursively call this method
            if (recursive)
            {
                foreach (DirectoryInfo subDir in dirs)
                {
                    string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                    // Passes true so the recursion continues at every depth, and each subfolder's
                    // name is kept under the new destination.
                    CopyDirectory(subDir.FullName, newDestinationDir, true);
                }
            }
        }
    }
}
