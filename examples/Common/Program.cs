/*
 * Runs the shared library in a fixed sequence: it loads the instrument configuration and prints
 * its model, temperature span and ramp-rate names; writes a two-block CSV to a temp folder and
 * reads one sample back; saves and reloads a parameter with a value range; and finally configures
 * the event log from an XML string that names ConsoleLogWriter as its writer and appends one entry
 * between Start and Stop.
 */
using System;
using System.IO;
using Logger;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.Examples.Common
{
    // The plainest log writer: the configuration below names it by type.
    public class ConsoleLogWriter : LogWriter
    {
        /// <summary>
        /// Prints each event as 24-hour time, level and name; the log configuration below names
        /// this type as its writer.
        /// </summary>
        public override void Write(LogEvent logEvent) { Console.WriteLine("log {0} [{1}] {2}", logEvent.Time.ToString("HH:mm:ss"), logEvent.Level, logEvent.Name); }
        public override void Write(LogHeader header) { Console.WriteLine("log header {0}", header.Name); }
    }

    static class Program
    {
        static void Main()
        {
            // the instrument configuration shipped beside the application
            var config = new ProtocolSystemConfiguration();
            config.LoadSystemConfiguration();
            Console.WriteLine("Model {0}: {1}..{2} C, ramp rates: {3}", config.ModelName, config.TemperatureMin, config.TemperatureMax,
                string.Join(", ", config.RampRates.ConvertAll(r => r.DisplayName)));

            // a block CSV written and read back
            string dir = Path.Combine(Path.GetTempPath(), "common-example");
            // File.WriteAllText fails on a missing folder, so the folder is created first;
            // CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(dir);
            string csvFile = Path.Combine(dir, "plate.csv");
            // A blank line splits the text into a two-line plate header and a well table, and the
            // quotes keep the comma inside "S2, x" within one field.
            File.WriteAllText(csvFile, "Plate Name,P1\nPlate Type,SBS96\n\nWell Location,Sample Name\nA1,S1\nA2,\"S2, x\"\n");
            var csv = new CSVReaderWriter();
            csv.ReadFile(csvFile, true);
            // Blocks[1] is the second, blank-line-separated block: the well table, whose first
            // line holds the column names.
            var wells = csv.Blocks[1];
            wells.NumberOfHeaders = 1;
            string name;
            wells.GetDataItem("Sample Name", 1, out name);
            Console.WriteLine("CSV: {0} blocks, second sample '{1}'", csv.Blocks.Length, name);

            // parameters with a range, saved and loaded
            var store = new ParameterCollection();
            store.Add(new Parameter("CtThreshold") { DataType = typeof(double), DefaultValue = 0.1, ValueRange = new Range(0.0, 10.0) });
            // 55.0 lies outside the 0.0 to 10.0 range, so the value printed after the save and
            // reload shows how the range is applied.
            store["CtThreshold"].Value = 55.0;
            string paramFile = Path.Combine(dir, "params.xml");
            store.SaveXmlToFile(paramFile);
            Console.WriteLine("CtThreshold (clamped, reloaded): {0}", ParameterCollection.ReadXmlFromFile(paramFile)["CtThreshold"].DoubleValue);

            // the event log, configured with the writer above
            Log.ActiveLog.LoadConfigurationFromString(
                "<LogConfiguration><Level>Information</Level><GenerateSourceInfo>false</GenerateSourceInfo>" +
                "<Writers><LogWriterConfiguration><WriterType>" + typeof(ConsoleLogWriter).AssemblyQualifiedName + "</WriterType><Configurations/>" +
                "<ActivationSections><LogActivationConfiguration><Name>None</Name></LogActivationConfiguration></ActivationSections>" +
                "<ThreadActivations><string>*</string></ThreadActivations></LogWriterConfiguration></Writers></LogConfiguration>");
            // The entry is appended only while the log is started, and its Information level
            // matches the Information level set in the configuration.
            Log.ActiveLog.Start();
            Log.Append(LogEventLevel.Information, "Run file " + Utilities.ComposeFileName("Run", "Error", "txt", Utilities.eTimeStamp.STAMP_DATE));
            Log.ActiveLog.Stop();
        }
    }
}
