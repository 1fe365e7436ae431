// Example: logs a message, stores two health readings and trends them, and writes the integrity
// manifest of a small run folder, all under the data folder (RegistrySettings.DataDrive).
using System;
using System.IO;
using LiteDB;
using Pelmemex.Core.Utilities;

class Program
{
    static void Main()
    {
        Console.WriteLine("Data folder: " + PelmemexDirectories.Data);
        Logging.Log("Example started by {0}", Environment.UserName);

        HealthStatistics.AddRecord("ExampleScript", new BsonDocument { ["temp"] = 20.5 });
        HealthStatistics.AddRecord("ExampleScript", new BsonDocument { ["temp"] = 21.0 });
        var trend = HealthStatistics.CalculateTrendLine("ExampleScript", "temp");
        Console.WriteLine("Temperature trend: {0:F3} per run", trend.Slope);

        var run = Path.Combine(PelmemexDirectories.Runs, "ExampleRun");
        Directory.CreateDirectory(Path.Combine(run, "Data"));
        File.WriteAllText(Path.Combine(run, "ChipRun.bml"), "<ChipRun/>");
        File.WriteAllText(Path.Combine(run, "Result_all.csv"), "Well,Ct\nA1,21.4\n");
        File.WriteAllText(Path.Combine(run, "Data", "img1.tif"), "image");
        IntegrityCryto.EncryptFile(run, "Result_all.csv");
        IntegrityCryto.ChipRunIntegrity(run);
        Console.Write(File.ReadAllText(Path.Combine(run, "Integrity.dat")));
        Console.WriteLine("MD5 of ChipRun.bml: " + IntegrityCryto.GetMD5String(Path.Combine(run, "ChipRun.bml")));
    }
}
