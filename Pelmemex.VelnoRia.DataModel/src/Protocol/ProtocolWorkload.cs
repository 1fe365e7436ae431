/*
 * Describes a protocol workload as plain objects: its metadata, file names, thermal protocols,
 * additional analyses and reports. These objects round-trip through JSON with Json.NET or through
 * XML with XmlSerializer. Properties marked with both ignore attributes hold loaded runtime
 * objects that neither format stores, so after FromJson, ReadFromFile or ReadFromStream they are
 * null until the caller fills them. ChipDefinitionFile is one such runtime object and loads its
 * own data from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public class ProtocolWorkloadReport
    {
        /// <summary>
        /// Left out of JSON only; XmlSerializer still writes and reads it.
        /// </summary>
        [JsonIgnore()]
        public int ReportID { get; set; }

        public string ReportName { get; set; }

        public string OpenFile { get; set; }

        public List<string> Commands { get; set; } = new List<string>();

    }

    [Serializable()]
    public class ProtocolWorkload : IProtocolWorkloadAnalysis
    {
        /// <summary>
        /// Null properties are written explicitly and the output is indented; the runtime-only
        /// properties are skipped.
        /// </summary>
        public string ToJson()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Include;

            return JsonConvert.SerializeObject(this, Formatting.Indented, settings);
        }

        /// <summary>
        /// Uses the same null handling as ToJson, so its output reads back here; the runtime-only
        /// properties come back null.
        /// </summary>
        public static ProtocolWorkload FromJson(string text)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Include;

            return JsonConvert.DeserializeObject<ProtocolWorkload>(text, settings);
        }

        /// <summary>
        /// A document that omits the version keeps this initial value of 1 after either read.
        /// </summary>
        public int WorkloadVersion { get; set; } = 1;

        public Guid PresetID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ApplicationType { get; set; }

        public string IFCBarcodePrefix { get; set; }

        public string ChipRunFileName { get; set; }

        public string AnalysisType { get; set; }

        public ushort AnalysisApplicationType { get; set; }

        public List<string> ProbeTypes { get; set; } = new List<string>();

        public List<string> Dyes { get; set; } = new List<string>();

        public string ChipDefinitionFileName { get; set; }

        public string ReagentPlateDefinitionFileName { get; set; }

        public string SamplePlateDefinitionFileName { get; set; }

        public string AnalysisParameterStoreFileName { get; set; }
       
        /// <summary>
        /// The private setter stops callers from swapping the list instance; entries are added to
        /// or removed from the existing list.
        /// </summary>
        public List<ProtocolWorkloadThermalProtocol> ThermalProtocolFiles { get; private set; } = new List<ProtocolWorkloadThermalProtocol>();

        /// <summary>
        /// A public field rather than a property, and still included by both serializers, which
        /// handle public fields.
        /// </summary>
        public List<ProtocolWorkloadAnalysis> AdditionalAnalysisTypes = new List<ProtocolWorkloadAnalysis>();

        public List<ProtocolWorkloadReport> Reports { get; private set; } = new List<ProtocolWorkloadReport>();

        public string AutoExportAnalysisFormat { get; set; }

        /// <summary>
        /// Runtime-only: set after loading and never written to JSON or XML.
        /// </summary>
        [JsonIgnore(), XmlIgnore()]
        public ChipDefinitionFile ChipDefinitionFile { get; set; }
        
        [JsonIgnore(), XmlIgnore()]
        public DetectorContainer DetectorContainer { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public SampleContainer SampleContainer { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public IParameterStore AnalysisParameterStore { get; set; }

        /// <summary>
        /// Writes XML to a writer the caller owns; the writer is neither flushed nor closed here.
        /// </summary>
        public void SaveToFileStream(StreamWriter sw)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProtocolWorkload));
            serializer.Serialize(sw, this);
        }

        /// <summary>
        /// The file is opened read-only and closed as soon as deserialization finishes or throws.
        /// </summary>
        public static ProtocolWorkload ReadFromFile(string filePath)
        {
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return ReadFromStream(file);
            }
        }

        public static ProtocolWorkload ReadFromStream(Stream strm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProtocolWorkload));
            ProtocolWorkload modelObj = (ProtocolWorkload)serializer.Deserialize(strm);
            return modelObj;
        }
    }

    [Serializable()]
    public class ProtocolWorkloadThermalProtocol 
    {
        /// <summary>
        /// Excluded from JSON but not from XML, so only the XML form carries the embedded template.
        /// </summary>
        [JsonIgnore()]
        public ProtocolModelTemplate ThermalProtocol { get; set; }

        public string FileName { get; set; }

        public bool ReadOnly { get; set; }

        public string Key { get; set; }


    }

    /// <summary>
    /// Repeats the analysis-related members of ProtocolWorkload so that an extra analysis can name
    /// its own files, reports and runtime objects.
    /// </summary>
    [Serializable()]
    public class ProtocolWorkloadAnalysis : IProtocolWorkloadAnalysis
    {
        public string AnalysisType { get; set; }

        public string ChipRunFileName { get; set; }

        public ushort AnalysisApplicationType { get; set; }

        public string ChipDefinitionFileName { get; set; }

        public string ReagentPlateDefinitionFileName { get; set; }

        public string SamplePlateDefinitionFileName { get; set; }

        public string AnalysisParameterStoreFileName { get; set; }
      
        public List<ProtocolWorkloadReport> Reports { get; private set; } = new List<ProtocolWorkloadReport>();

        public string AutoExportAnalysisFormat { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public ChipDefinitionFile ChipDefinitionFile { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public DetectorContainer DetectorContainer { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public SampleContainer SampleContainer { get; set; }

        [JsonIgnore(), XmlIgnore()]
        public IParameterStore AnalysisParameterStore { get; set; }
    }
    

    public class ChipDefinitionFile
    {
        public string FileName { get; set; }

        public string FullPath { get; private set; }

        public uint ApplicationTypes { get; private set; }

        public string ManufactureID { get; private set; }

        public string ChipType { get; private set; }

        public ChipDefinition ChipDefinitionObj { get; private set; }

        public byte[] FileContents { get; private set; }


        /// <summary>
        /// Returns null until LoadChipDefinition has succeeded.
        /// </summary>
        public override string ToString()
        {
            return ChipType;
        }
        /// <summary>
        /// If the definition fails to load, it returns false and leaves every property unchanged.
        /// On success it also reads the raw file bytes and copies the type, manufacturer and
        /// application flags from the parsed definition.
        /// </summary>
        public bool LoadChipDefinition (string path)
        {
            ChipDefinition cd = null;
            if (!VelnoRiaChip.LoadChipDefinition(path, ref cd))
            {
                return false;
            }
            FileContents = System.IO.File.ReadAllBytes(path);
            this.FileName = Path.GetFileName(path);
            this.FullPath = path;
            this.ApplicationTypes = cd.ApplicationTypes;
            this.ManufactureID = cd.ManufactureID;
            this.ChipType = cd.Type;
            this.ChipDefinitionObj = cd;
            return true;
        }
    }
}
