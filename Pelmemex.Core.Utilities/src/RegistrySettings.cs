/*
 * Machine settings kept in the registry under HKEY_CURRENT_USER\SOFTWARE\Pelmemex\Velnoria.
 * DataDrive is the folder under which PelmemexDirectories builds the Data tree. It is read once;
 * without a DataDrive value it defaults to the writable Pelmemex folder in the user's local
 * application data.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Pelmemex.Core.Utilities
{
    public static class RegistrySettings
    {
        const string SettingsKey = @"SOFTWARE\Pelmemex\Velnoria";

        public static string DataDrive { get; } = ReadString("DataDrive",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pelmemex"));

        static string ReadString(string name, string defaultValue)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                var value = key?.GetValue(name) as string;
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
        }
    }
}
