/*
 * Holds one instrument run preset and moves it to and from XML with XmlSerializer. Plain settings,
 * the Probes list, the ordered PresetStep entries and the ScriptVariable entries are written as
 * elements. Members marked XmlIgnore, which are the workload paths and the enabled, embedded and
 * selected flags, live in memory only and come back with their defaults after a load.
 * ReadFromStream and ReadFromFile build a new Preset from XML and SaveToFile writes the current
 * one. All three log any failure and then rethrow it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Pelmemex.Core.Utilities;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    [Serializable]
    public class Preset
    {
        #region Public Property

        public String PresetName { get; set; }
        public String ApplicationType { get; set; }
        public String ApplicationProtocol { get; set; }
        public String Chemistry { get; set; }
        public String CyclingSpeed { get; set; }
        public String LoadingSpeed { get; set; }
        public String Description { get; set; }
        public PresetLicenseKey LicenseKey { get; set; }
        public String IFCBarcodePrefix { get; set; }
        public String IFCFormat { get; set; }
        public String IPBarcodePrefix { get; set; }
        public String IPColor { get; set; }
        public String ChipDefinitionFile { get; set; }
        public String Author { get; set; }

        /// <summary>
        /// Not written to XML directly; EstimatedLengthString below is the stored form under the
        /// same element name.
        /// </summary>
        [XmlIgnore]
        public TimeSpan EstmatedLength { get; set; }

        [System.ComponentModel.Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "EstmatedLength")]
        public string EstimatedLengthString
        {
            // Written as xs:duration text, so a 20-second length becomes PT20S.
            get => XmlConvert.ToString(EstmatedLength);
            // A missing or empty element reads as zero length; any other text must be a valid
            // xs:duration or XmlConvert throws.
            set => EstmatedLength = String.IsNullOrEmpty(value) ? new TimeSpan() : XmlConvert.ToTimeSpan(value);
        }

        [XmlIgnore]
        public string WorkloadFolderPath { get; set; }

        [XmlIgnore]
        public string WorkloadVelnoriaXFolderPath { get; set; }

        [XmlIgnore]
        public string WorkloadFilePath { get; set; }

        public int PresetVersion { get; set; } = 1;

        public List<String> Probes { get; set; } = new List<String>();
        public List<PresetStep> Steps { get; set; } = new List<PresetStep>();

        public List<ScriptVariable> ScriptVariables { get; set; } = new List<ScriptVariable>();

        /// <summary>
        /// Every construction draws a fresh Guid, including the one XmlSerializer does while
        /// loading; a file's ID element then replaces it, so a file without one gets a different ID
        /// on each load.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsCustom { get; set; } = false;

        [XmlIgnore]
        public bool IsEnabled { get; set; } = true;

        [XmlIgnore]
        public bool IsEmbedded { get; set; } = false;

        [XmlIgnore]
        public bool IsSelected { get; set; } = false;
        #endregion

        #region Ctors

        public Preset() { }
        public Preset(string name, string applicationType, List<string> probes)
        {
            // Replaces the Guid already drawn by the initializer. Probes keeps the caller's list
            // object, not a copy.
            ID = Guid.NewGuid();
            ApplicationType = applicationType;
            PresetName = name;
            Probes = probes;
        }

        #endregion


        #region Methods

        /// <summary>
        ///     Read a preset from a XML stream.
        /// </summary>
        /// <param name="fileStream">XML stream that contains the preset settings</param>
        public static Preset ReadFromStream(Stream fileStream)
        {
            // Reading starts at the stream's current position and the stream is left open; the
            // caller owns and disposes it.
            Preset result = null;

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(Preset));                 // prepare XML serializer
                result = (Preset)ser.Deserialize(fileStream);                          // load the XML into a preset.
            }
            catch (Exception ex)
            {
                // Failures are logged and thrown again, so callers get the exception and never a
                // null result from a failed read.
                Logging.Log(ex, LoggerCategory.Error);
                throw ex;
            }

            return result;
        }

        /// <summary>
        ///     Read a preset from a XML file.
        /// </summary>
        /// <param name="strXMLFile">XML file on disk that contains the preset settings</param>
        public static Preset ReadFromFile(string strXMLFile)
        {
            Preset result = null;

            try
            {
                // FileMode.Open needs the file to exist; a missing path raises
                // FileNotFoundException, which is logged and rethrown below.
                using (FileStream inputFile = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read))     // open the preset file
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Preset));                                 // prepare XML serializer
                    result = (Preset)ser.Deserialize(inputFile);                                            // load the XML into a preset.
                }
            }
            catch (Exception ex)
            {
                result = null;
                Logging.Log(ex, LoggerCategory.Error);
                throw ex;
            }

            return result;
        }

       
        /// <summary>
        ///     Save the current preset to an XML file on disk.
        /// </summary>
        /// <param name="strXMLFile">XML file on disk to write the preset to</param>
        public void SaveToFile(string strXMLFile)
        {
            try
            {
                // StreamWriter creates the file or overwrites an existing one, using UTF-8.
                using (TextWriter writer = new StreamWriter(strXMLFile))                       // open the preset file
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Preset));                  // prepare XML serializer
                    ser.Serialize(writer, this);                                            // save the current preset.
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex, LoggerCategory.Error);
                throw ex;
            }
        }

        #endregion
    }
}
