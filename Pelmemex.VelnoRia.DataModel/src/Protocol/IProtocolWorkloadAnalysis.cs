/*
 * Contract for one analysis entry in a protocol workload. It names the chip run, chip definition,
 * plate definition and parameter store files, and holds the loaded objects for them, a report list
 * and an auto-export format.
 */
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    #region interface IProtocolWorkloadAnalysis
    public interface IProtocolWorkloadAnalysis
    {
        #region members
        string ChipRunFileName { get; set; }
        string AnalysisType { get; set; }
        ushort AnalysisApplicationType { get; set; }
        string ChipDefinitionFileName { get; set; }
        string ReagentPlateDefinitionFileName { get; set; }
        string SamplePlateDefinitionFileName { get; set; }
        string AnalysisParameterStoreFileName { get; set; }
        /// <summary>
        /// The list has only a getter, so callers add or remove reports through the same list
        /// instead of replacing it.
        /// </summary>
        List<ProtocolWorkloadReport> Reports { get; }
        string AutoExportAnalysisFormat { get; set; }
        ChipDefinitionFile ChipDefinitionFile { get; set; }
        DetectorContainer DetectorContainer { get; set; }
        SampleContainer SampleContainer { get; set; }
        IParameterStore AnalysisParameterStore { get; set; }
        #endregion
    }
    #endregion
}
